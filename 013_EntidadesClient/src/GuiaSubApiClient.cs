/*
 * HTTP implementation of the guia-sub service with two GET queries under api/guia-sub. Each query
 * throws on a non-success status and returns an empty list when the JSON body is null, so callers
 * get a list rather than null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class GuiaSubApiClient : IGuiaSubService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses HttpFactory's shared client, and the relative routes depend on that client's
        /// BaseAddress.
        /// </summary>
        public GuiaSubApiClient() : this(HttpFactory.Instance) { }

        public GuiaSubApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<List<GuiaSubListaDto>> ObtenerTodos(int codempresa)
        {
            var url = $"api/guia-sub/obtener-todos?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GuiaSubListaDto>>().ConfigureAwait(false)
                   ?? new List<GuiaSubListaDto>();
        }

        public async Task<List<GuiaSubSeleccionDto>> ObtenerTodosSeleccion(int codcotizacion, int codempresa)
        {
            // The quotation and company codes are ints, so they go into the query string without
            // encoding.
            var url = $"api/guia-sub/obtener-todos-seleccion?codcotizacion={codcotizacion}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GuiaSubSeleccionDto>>().ConfigureAwait(false)
                   ?? new List<GuiaSubSeleccionDto>();
        }
    }
}
