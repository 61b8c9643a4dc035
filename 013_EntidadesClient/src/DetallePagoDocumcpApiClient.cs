/*
 * Provides IDetallePagoDocumcpService over HTTP by mapping each method to a route under
 * "api/detalle-pago-documcp/" and deserializing the JSON reply. Queries use GET with arguments in
 * the query string, and writes use POST with either a JSON body (Agregar, Modificar) or query
 * parameters only (Eliminar). Single-record lookups turn 404 and 400 into null, while the rest let
 * EnsureSuccessStatusCode throw. Calls are independent and share only the injected HttpClient.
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
    public class DetallePagoDocumcpApiClient : IDetallePagoDocumcpService
    {
        /// <summary>
        /// Shared by all methods; each response is disposed per call through "using var", not the
        /// client itself.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Defaults to the shared HttpFactory.Instance client, so several instances send through
        /// the same connection pool.
        /// </summary>
        public DetallePagoDocumcpApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public DetallePagoDocumcpApiClient(HttpClient http)
        {
            // Rejects a null client immediately rather than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetallePagoDocumcpDto?> Top1(int registro, int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/top1?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // Both "not found" and "bad request" map to null, so a caller cannot tell a malformed
            // key from an absent row.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // The response is still undisposed here because the "using" scope ends only after the
            // body has been read.
            return await resp.Content.ReadFromJsonAsync<DetallePagoDocumcpDto>().ConfigureAwait(false);
        }

        public async Task<DetallePagoDocumcpDto?> Top1PorTipoDoc(string tipodoc, int codpago, int codempresa)
        {
            // tipodoc is URL-escaped, and null is sent as an empty string rather than omitted.
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/top1-por-tipodoc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetallePagoDocumcpDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/cant-reg?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // Any non-2xx status, including 404, throws HttpRequestException, so there is no zero
            // fallback for a missing payment.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetallePagoDocumcpListaDto>> ObtenerTodos(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/obtener-todos?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Falls back to an empty list when the server sends JSON null.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoDocumcpListaDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<List<DetallePagoDocumcpPlacaDto>> ObtenerTodosPlaca(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/obtener-todos-placa?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // This route deserializes into DetallePagoDocumcpPlacaDto rather than the list DTO
            // used by ObtenerTodos, so the two lists are not interchangeable.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoDocumcpPlacaDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<bool> ExisteReg(int registro, int codpago, int codempresa)
        {
            // All three keys are integers here and go into the query without escaping.
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/existe?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCompra(int numero, int codempresa)
        {
            // The existence check for purchases uses the "existe-compra" route with only the
            // document number and company.
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/existe-compra?numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetallePagoDocumcpDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/detalle-pago-documcp/agregar", input).ConfigureAwait(false);
            // A success status is the only confirmation of the insert; no created record or key is
            // returned.
            r.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetallePagoDocumcpDto input)
        {
            // Sends the full DTO as JSON, so the server receives every field, not only changed
            // ones.
            using var r = await _http.PostAsJsonAsync("api/detalle-pago-documcp/modificar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codpago, int codempresa)
        {
            // Passing null as content sends an empty POST body, so only the query string
            // identifies what to delete.
            using var r = await _http.PostAsync($"api/detalle-pago-documcp/eliminar?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<double> ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/obtener-abonos?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The total is parsed as a double, so a JSON null or non-numeric body throws instead
            // of returning zero.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<List<DetallePagoDocumcpCodPagoDto>> ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-documcp/obtener-codpago-por-factura?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&multiFactura={multiFactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Each entry is a DetallePagoDocumcpCodPagoDto rather than a bare int, and a JSON null
            // body becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoDocumcpCodPagoDto>>().ConfigureAwait(false) ?? new();
        }
    }
}
