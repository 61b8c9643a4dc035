/*
 * Implements the management-analysis service contract over HTTP, turning each call into a request
 * against routes under api/analisis-gerencial on the injected HttpClient. Every path is relative,
 * so that client must already carry a base address. Existence checks, the recalculation POST and
 * the list queries throw on any non-success status. The scalar queries share the Str helper, which
 * maps 400 and 404 to the string "0". String dates are URL-escaped before they go into the query,
 * and company codes are inserted as plain integers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementa IAnalisisGerencialService llamando a la API.
    /// </summary>
    public class AnalisisGerencialApiClient : IAnalisisGerencialService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the shared HttpFactory.Instance client; the other
        /// accepts a caller-supplied client and rejects null.
        /// </summary>
        public AnalisisGerencialApiClient() : this(HttpFactory.Instance) { }
        public AnalisisGerencialApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<bool> ExisteReg(int mes, int anio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/analisis-gerencial/existe?mes={mes}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task AnalisisGeren(int codempresa)
        {
            // Posts with no body: the company code travels only in the query string, and only the
            // status code is checked.
            using var resp = await _http.PostAsync($"api/analisis-gerencial/analisis-geren?codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public Task<string> ObtenerValorInvCero(int codempresa) => Str($"api/analisis-gerencial/valor-inv-cero?codempresa={codempresa}");
        public Task<string> ObtenerValorInvIVA(int codempresa) => Str($"api/analisis-gerencial/valor-inv-iva?codempresa={codempresa}");
        /// <summary>
        /// A null fecha becomes an empty parameter value instead of reaching EscapeDataString as
        /// null; for example a null fecha with codempresa 3 requests
        /// saldo-cxc?fecha=&amp;codempresa=3.
        /// </summary>
        public Task<string> ObtenerSaldoCxC(string fecha, int codempresa) => Str($"api/analisis-gerencial/saldo-cxc?fecha={Uri.EscapeDataString(fecha ?? "")}&codempresa={codempresa}");
        public Task<string> ObtenerSaldoCxP(string fecha, int codempresa) => Str($"api/analisis-gerencial/saldo-cxp?fecha={Uri.EscapeDataString(fecha ?? "")}&codempresa={codempresa}");
        public Task<string> ObtenerUndVendidas(string fechaini, string fechafin, int codempresa) => Str($"api/analisis-gerencial/und-vendidas?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");
        public Task<string> ObtenerVentas(string fechaini, string fechafin, int codempresa) => Str($"api/analisis-gerencial/ventas?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");
        public Task<string> ObtenerCompras(string fechaini, string fechafin, int codempresa) => Str($"api/analisis-gerencial/compras?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");
        public Task<string> ObtenerCostodeVentas(string fechaini, string fechafin, int codempresa) => Str($"api/analisis-gerencial/costo-de-ventas?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");

        public async Task<List<AnalisisGerencialFilaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/analisis-gerencial/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list, so a successful response never gives callers
            // null.
            return await resp.Content.ReadFromJsonAsync<List<AnalisisGerencialFilaDto>>().ConfigureAwait(false) ?? new List<AnalisisGerencialFilaDto>();
        }

        public async Task<List<AnalisisGerencialTipoDto>> Tipo()
        {
            using var resp = await _http.GetAsync("api/analisis-gerencial/tipo").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<AnalisisGerencialTipoDto>>().ConfigureAwait(false) ?? new List<AnalisisGerencialTipoDto>();
        }

        // Ante 400/404 devuelve "0".
        private async Task<string> Str(string path)
        {
            using var resp = await _http.GetAsync(path).ConfigureAwait(false);
            // Checked before EnsureSuccessStatusCode so these two statuses become a zero value;
            // any other failure, such as 500, still throws HttpRequestException.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return "0";
            resp.EnsureSuccessStatusCode();
            // The body is read as a JSON string, so the server must send a quoted value such as
            // "125.40"; a JSON null also becomes "0".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }
    }
}
