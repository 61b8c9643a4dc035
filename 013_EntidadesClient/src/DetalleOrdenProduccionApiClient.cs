/*
 * Implements the detail-order service contract over HTTP. Each method issues a single request to a
 * route under api/detalle-orden-produccion, resolved against the HttpClient's BaseAddress. Reads
 * use GET with query-string parameters; inserts and updates POST the DTO as JSON, and deletion
 * POSTs with parameters only in the query. Non-success statuses throw HttpRequestException through
 * EnsureSuccessStatusCode, except in Top1, which maps 404 and 400 to null.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleOrdenProduccionApiClient : IDetalleOrdenProduccionService
    {
        /// <summary>
        /// Supplied from outside and never disposed by this class.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the injecting constructor with HttpFactory.Instance.
        /// </summary>
        public DetalleOrdenProduccionApiClient() : this(HttpFactory.Instance) { }

        public DetalleOrdenProduccionApiClient(HttpClient http)
        {
            // Rejects a null client at construction instead of failing on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleOrdenProduccionDto> Top1(int registro, int codordenproduccion, int codempresa)
        {
            // using var disposes the response, and its content, once the method returns.
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/top1?registro={registro}&codordenproduccion={codordenproduccion}&codempresa={codempresa}").ConfigureAwait(false);
            // Must run before EnsureSuccessStatusCode, which would throw on both statuses.
            // Returning null here is what lets DetalleOrdenProduccion keep its defaults when the
            // line does not exist.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleOrdenProduccionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codordenproduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/cant-reg?codordenproduccion={codordenproduccion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<System.Collections.Generic.List<DetalleOrdenProduccionListaDto>> ObtenerTodos(int codordenproduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/obtener-todos?codordenproduccion={codordenproduccion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A literal JSON null body deserializes to null; coalescing it to an empty list lets
            // callers loop without a null check.
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleOrdenProduccionListaDto>>().ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<DetalleOrdenProduccionListaDto>();
        }

        public async Task<System.Collections.Generic.List<DetalleOrdenProduccionBuscarDto>> ObtenerTodosParaBuscar(int codordenproduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/obtener-buscar?codordenproduccion={codordenproduccion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleOrdenProduccionBuscarDto>>().ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<DetalleOrdenProduccionBuscarDto>();
        }

        public async Task<bool> ExisteReg(int registro, string codordenproduccion, int codempresa)
        {
            // Strings are escaped with Uri.EscapeDataString, for example "OP 7/1" becomes
            // "OP%207%2F1". A null value is sent as an empty parameter rather than being left out.
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/existe?registro={registro}&codordenproduccion={Uri.EscapeDataString(codordenproduccion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleOrdenProduccionDto input)
        {
            // Serializes the DTO with PostAsJsonAsync and only checks the status; no response body
            // is read.
            using var resp = await _http.PostAsJsonAsync("api/detalle-orden-produccion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>> ObtenerFormulaOPPorOP(string codarticulo, int codOP, int codempresa, string almacen)
        {
            // Both string parameters are escaped, and null is sent as an empty value; the integers
            // are interpolated directly.
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/formula-op-por-op?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codOP={codOP}&codempresa={codempresa}&almacen={Uri.EscapeDataString(almacen ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>>().ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>();
        }

        public async Task<System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>> ObtenerFormulaOP(string codarticulo, int codempresa, string almacen)
        {
            using var resp = await _http.GetAsync($"api/detalle-orden-produccion/formula-op?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&almacen={Uri.EscapeDataString(almacen ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>>().ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>();
        }

        public async Task Modificar(DetalleOrdenProduccionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-orden-produccion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codordenproduccion, int codempresa)
        {
            // A null content means a POST with no body; all parameters travel in the query string.
            using var resp = await _http.PostAsync($"api/detalle-orden-produccion/eliminar?codordenproduccion={codordenproduccion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
