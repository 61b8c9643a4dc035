/*
 * Implements the detail-cobro service contract by mapping each call to a GET or POST on a relative
 * api/detalle-cobro-documcc route of one HttpClient. Query strings are built inline: string values
 * pass through Uri.EscapeDataString, and null strings are sent as empty. Top1, Top1ByDoc and the
 * factura and caja queries treat 404 and 400 as "nothing found" and return null, an empty list or
 * an empty table DTO. Other failing status codes throw through EnsureSuccessStatusCode, except in
 * Agregar, which throws InvalidOperationException carrying the response body. Successful responses
 * are read as JSON into the contract DTOs or into bool and double.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para DetalleCobroDocumcc.
    /// </summary>
    public class DetalleCobroDocumccApiClient : IDetalleCobroDocumccService
    {
        /// <summary>
        /// All routes are relative, so this client needs a BaseAddress; without one, HttpClient
        /// rejects each request before sending it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Defaults to the client from HttpFactory.Instance.
        /// </summary>
        public DetalleCobroDocumccApiClient() : this(HttpFactory.Instance)
        {
        }

        public DetalleCobroDocumccApiClient(HttpClient http)
        {
            // A null client is rejected here, not on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleCobroDocumccDto> Top1(int registro, int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/detalle-cobro-documcc/top1?registro={registro}&codcobro={codcobro}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // Both 404 and 400 mean "no matching record", and callers then keep their defaults. A
            // 200 response whose JSON body is null also yields null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCobroDocumccDto>().ConfigureAwait(false);
        }

        /// <inheritdoc cref="Top1"/>
        public async Task<DetalleCobroDocumccDto> Top1ByDoc(string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/detalle-cobro-documcc/top1-by-doc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCobroDocumccDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the lookups, this call throws HttpRequestException on any non-success status,
        /// including 404. A null JSON body becomes an empty list.
        /// </summary>
        public async Task<List<DetalleCobroDocumccListaDto>> ObtenerTodos(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/detalle-cobro-documcc/obtener-todos?codcobro={codcobro}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleCobroDocumccListaDto>>().ConfigureAwait(false)
                   ?? new List<DetalleCobroDocumccListaDto>();
        }

        public async Task<List<DetalleCobroDocumccCobroFacturaDto>> ObtenerCodCobroporFactura(string tipodoc, int numero, int codempresa)
        {
            return await CobroFacturaList(
                    $"api/detalle-cobro-documcc/obtener-cod-cobro-por-factura?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<List<DetalleCobroDocumccCobroFacturaDto>> ObtenerCodCobroporFacturaSinAnular(string tipodoc, int numero, int codempresa)
        {
            return await CobroFacturaList(
                    $"api/detalle-cobro-documcc/obtener-cod-cobro-por-factura-sin-anular?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by both factura queries. A 404, a 400 or a null body all give an empty list, so
        /// the caller's DataTable simply has no rows.
        /// </summary>
        private async Task<List<DetalleCobroDocumccCobroFacturaDto>> CobroFacturaList(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<DetalleCobroDocumccCobroFacturaDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleCobroDocumccCobroFacturaDto>>().ConfigureAwait(false)
                   ?? new List<DetalleCobroDocumccCobroFacturaDto>();
        }

        public Task<DetalleCobroDocumccTablaDto> ObtenerCodCajaDesdeFactura(string tipodoc, string excluirTipo, int numero, int codempresa)
        {
            return GetTabla(
                $"api/detalle-cobro-documcc/obtener-cod-caja-desde-factura?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&excluirTipo={Uri.EscapeDataString(excluirTipo ?? "")}&numero={numero}&codempresa={codempresa}");
        }

        public Task<DetalleCobroDocumccTablaDto> ObtenerCodCajaDesdeFacturaBcoCaj(string tipodoc, string excluirTipo, int numero, int codempresa)
        {
            return GetTabla(
                $"api/detalle-cobro-documcc/obtener-cod-caja-desde-factura-bco-caj?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&excluirTipo={Uri.EscapeDataString(excluirTipo ?? "")}&numero={numero}&codempresa={codempresa}");
        }

        public Task<DetalleCobroDocumccTablaDto> ObtenerCodCajaDesdeFacturaDocumcc(string tipodoc, string excluirTipo, int numero, int codempresa)
        {
            return GetTabla(
                $"api/detalle-cobro-documcc/obtener-cod-caja-desde-factura-documcc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&excluirTipo={Uri.EscapeDataString(excluirTipo ?? "")}&numero={numero}&codempresa={codempresa}");
        }

        /// <summary>
        /// Shared by the three caja queries. A 404, a 400 or a null body give a new empty DTO
        /// instead of null, and the entity-side ToDt accepts that.
        /// </summary>
        private async Task<DetalleCobroDocumccTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new DetalleCobroDocumccTablaDto();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCobroDocumccTablaDto>().ConfigureAwait(false)
                   ?? new DetalleCobroDocumccTablaDto();
        }

        /// <summary>
        /// The body is read as a JSON boolean. Any failing status, 404 included, throws rather than
        /// meaning false.
        /// </summary>
        public async Task<bool> ExisteReg(string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/detalle-cobro-documcc/existe?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Failures throw InvalidOperationException whose message is the response body. When the
        /// body is empty, the message is "HTTP " plus the numeric status, for example "HTTP 409".
        /// </summary>
        public async Task Agregar(DetalleCobroDocumccDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cobro-documcc/agregar", input).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                var text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException(string.IsNullOrEmpty(text) ? $"HTTP {(int)resp.StatusCode}" : text);
            }
        }

        /// <summary>
        /// Both parameters travel in the query string, and the POST has no body. Any failing status
        /// throws HttpRequestException.
        /// </summary>
        public async Task ActualizaSaldoDocumento(int codempresa, int factura)
        {
            using var resp = await _http.PostAsync(
                    $"api/detalle-cobro-documcc/actualiza-saldo-documento?codempresa={codempresa}&factura={factura}",
                    null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Deletes by codcobro and codempresa through a body-less POST and throws on any failing
        /// status.
        /// </summary>
        public async Task Eliminar(int codcobro, int codempresa)
        {
            using var resp = await _http.PostAsync(
                    $"api/detalle-cobro-documcc/eliminar?codcobro={codcobro}&codempresa={codempresa}",
                    null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The total is read as a JSON number into a double. Any non-success status throws.
        /// </summary>
        public async Task<double> ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/detalle-cobro-documcc/obtener-abonos?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }
    }
}
