/*
 * Implements IOrdenCompraRemisionVinculoService by sending each call as a JSON POST to a route
 * under api/orden-compra-remision-vinculo on one HttpClient. Every method follows the same steps:
 * replace a null input with an empty DTO, post it, throw on a non-success status, and deserialize
 * the body when a result is expected. Table results fall back to an empty DTO when the body
 * deserializes to null.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación por HTTP (Entidades.Client) de IOrdenCompraRemisionVinculoService.
    /// </summary>
    public class OrdenCompraRemisionVinculoApiClient : IOrdenCompraRemisionVinculoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses HttpFactory.Instance. The relative route strings below resolve only against that
        /// client's BaseAddress.
        /// </summary>
        public OrdenCompraRemisionVinculoApiClient() : this(HttpFactory.Instance) { }

        public OrdenCompraRemisionVinculoApiClient(HttpClient http)
        {
            // A null client is rejected here, so the methods never need to check _http.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task VincularOrden(VincularOrdenInputDto input)
        {
            // A null input still sends an empty DTO rather than a JSON null body.
            // EnsureSuccessStatusCode throws HttpRequestException for any non-2xx status, and the
            // using declaration disposes the response when the method ends.
            using var resp = await _http.PostAsJsonAsync("api/orden-compra-remision-vinculo/vincular", input ?? new VincularOrdenInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task DesvincularPorOrden(DesvincularPorOrdenInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden-compra-remision-vinculo/desvincular", input ?? new DesvincularPorOrdenInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<OrdenCompraRemisionVinculoTablaDto> ListarPorOrden(ListarPorOrdenInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden-compra-remision-vinculo/listar-por-orden", input ?? new ListarPorOrdenInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null deserializes to null and is replaced with an empty table DTO, so
            // callers always get an object back.
            return await resp.Content.ReadFromJsonAsync<OrdenCompraRemisionVinculoTablaDto>().ConfigureAwait(false) ?? new OrdenCompraRemisionVinculoTablaDto();
        }

        public async Task<int> ObtenerCodordenVinculada(CodordenVinculadaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden-compra-remision-vinculo/codorden-vinculada", input ?? new CodordenVinculadaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<OrdenCompraRemisionVinculoTablaDto> ObtenerInfoParaDescripcionOC(InfoDescripcionOCInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden-compra-remision-vinculo/info-descripcion-oc", input ?? new InfoDescripcionOCInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenCompraRemisionVinculoTablaDto>().ConfigureAwait(false) ?? new OrdenCompraRemisionVinculoTablaDto();
        }

        public async Task<OrdenCompraRemisionVinculoTablaDto> ListarDisponibilidad(ListarDisponibilidadRemisionInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden-compra-remision-vinculo/listar-disponibilidad", input ?? new ListarDisponibilidadRemisionInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenCompraRemisionVinculoTablaDto>().ConfigureAwait(false) ?? new OrdenCompraRemisionVinculoTablaDto();
        }
    }
}
