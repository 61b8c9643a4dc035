/*
 * Wraps an HTTP API under "api/detalle-pago-documcp2/" behind IDetallePagoDocumcp2Service, so
 * callers get typed results instead of raw responses. Each method builds a query string from its
 * arguments, sends one GET or POST through the shared HttpClient and reads the JSON body into the
 * return type. The two Top1 lookups return null on 404 or 400. Every other method throws on any
 * non-success status. No state is kept between calls apart from the client itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetallePagoDocumcp2ApiClient : IDetallePagoDocumcp2Service
    {
        /// <summary>
        /// Every request goes through this one client, so its BaseAddress and default headers apply
        /// to all routes below.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Lets callers construct the service without wiring, reusing the shared
        /// HttpFactory.Instance client rather than creating a new one per object.
        /// </summary>
        public DetallePagoDocumcp2ApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public DetallePagoDocumcp2ApiClient(HttpClient http)
        {
            // Failing here keeps later calls from hitting a null reference deep inside an await.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetallePagoDocumcp2Dto?> Top1ByRegistro(int registro, int codpago, int codempresa)
        {
            // The URL is relative, so it only resolves if the HttpClient has a BaseAddress;
            // without one GetAsync throws InvalidOperationException.
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/top1-by-registro?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // A missing row or rejected key combination is treated as "no result" rather than an
            // error, so callers must check for null.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // A body of JSON null also yields null, so null does not always mean 404 or 400.
            return await resp.Content.ReadFromJsonAsync<DetallePagoDocumcp2Dto>().ConfigureAwait(false);
        }

        public async Task<DetallePagoDocumcp2Dto?> Top1ByTipodoc(string tipodoc, int codpago, int codempresa)
        {
            // EscapeDataString keeps spaces and '&' in tipodoc from breaking the query, e.g. "FC
            // 01" is sent as "FC%2001". A null tipodoc is sent as an empty value.
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/top1-by-tipodoc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetallePagoDocumcp2Dto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/cant-reg?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // Unlike the Top1 methods, a 404 here surfaces as HttpRequestException instead of a
            // default count.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetallePagoDocumcp2ListaDto>> ObtenerTodos(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/obtener-todos?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoDocumcp2ListaDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<List<DetallePagoDocumcp2ListaDto>> ObtenerTodosPlaca(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/obtener-todos-placa?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoDocumcp2ListaDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<bool> ExisteReg(int registro, string codpago, int codempresa)
        {
            // Here codpago is a string, so it is escaped like tipodoc, and null becomes an empty
            // parameter.
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/existe?registro={registro}&codpago={Uri.EscapeDataString(codpago ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCompra(int numero, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/existe-reg-compra?numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetallePagoDocumcp2Dto input)
        {
            // The DTO is serialized as the JSON request body. Nothing is read back, so a success
            // status is the only confirmation.
            using var r = await _http.PostAsJsonAsync("api/detalle-pago-documcp2/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codpago, int codempresa)
        {
            // The POST carries no body; the rows to delete are identified only by codpago and
            // codempresa in the query.
            using var r = await _http.PostAsync($"api/detalle-pago-documcp2/eliminar?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<double> ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/obtener-abonos?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The sum of payments arrives as a bare JSON number and is read as a double, so
            // fractional amounts keep binary floating-point rounding.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<List<int>> ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp2/obtener-codpago-por-factura?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&multiFactura={multiFactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Returns plain payment codes, with an empty list when the body is JSON null.
            return await resp.Content.ReadFromJsonAsync<List<int>>().ConfigureAwait(false) ?? new();
        }
    }
}
