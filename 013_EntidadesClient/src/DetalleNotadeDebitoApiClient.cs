/*
 * Implements IDetalleNotadeDebitoService over HTTP. Each method builds a relative URL under
 * api/detalle-notade-debito, passes the keys as query-string values, and reads or writes JSON.
 * Reads use GET and writes use POST, including delete. Only Top1Async maps 404 and 400 to null;
 * every other failing status, in any method, throws HttpRequestException.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DetalleNotadeDebitoApiClient : IDetalleNotadeDebitoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// With no client given, the shared HttpFactory.Instance is used. The relative URLs below
        /// only resolve if the client carries a BaseAddress.
        /// </summary>
        public DetalleNotadeDebitoApiClient(HttpClient? http = null) => _http = http ?? HttpFactory.Instance;

        public async Task<DetalleNotadeDebitoDto?> Top1Async(int registro, int codnotadedebito, int codempresa)
        {
            var url = $"api/detalle-notade-debito/top1?registro={registro}&codnotadedebito={codnotadedebito}&codempresa={codempresa}";
            var response = await _http.GetAsync(url).ConfigureAwait(false);
            // Not found and bad request both return null here, which the DetalleNotadeDebito
            // loaders treat as a miss and answer by resetting the instance. Any other failing
            // status throws at EnsureSuccessStatusCode.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound || response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<DetalleNotadeDebitoDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codnotadedebito, int codempresa)
        {
            var url = $"api/detalle-notade-debito/cant-reg?codnotadedebito={codnotadedebito}&codempresa={codempresa}";
            // GetFromJsonAsync throws on a non-success status, so a failed count surfaces as an
            // exception rather than 0.
            return await _http.GetFromJsonAsync<int>(url).ConfigureAwait(false);
        }

        public async Task<List<DetalleNotadeDebitoListaDto>> ObtenerTodosAsync(int codnotadedebito, int codempresa)
        {
            var url = $"api/detalle-notade-debito/obtener-todos?codnotadedebito={codnotadedebito}&codempresa={codempresa}";
            // A JSON null body deserializes to null, which the DetalleNotadeDebito table builders
            // replace with an empty list.
            return await _http.GetFromJsonAsync<List<DetalleNotadeDebitoListaDto>>(url).ConfigureAwait(false);
        }

        public async Task<List<DetalleNotadeDebitoParaBuscarDto>> ObtenerTodosParaBuscarAsync(int codnotadedebito, int codempresa)
        {
            var url = $"api/detalle-notade-debito/obtener-todos-para-buscar?codnotadedebito={codnotadedebito}&codempresa={codempresa}";
            return await _http.GetFromJsonAsync<List<DetalleNotadeDebitoParaBuscarDto>>(url).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int registro, int codnotadedebito, int codempresa)
        {
            var url = $"api/detalle-notade-debito/existe?registro={registro}&codnotadedebito={codnotadedebito}&codempresa={codempresa}";
            return await _http.GetFromJsonAsync<bool>(url).ConfigureAwait(false);
        }

        public async Task AgregarAsync(DetalleNotadeDebitoAgregarInputDto input)
        {
            var response = await _http.PostAsJsonAsync("api/detalle-notade-debito/agregar", input).ConfigureAwait(false);
            // A non-success response throws HttpRequestException. A successful response body is
            // not read.
            response.EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(DetalleNotadeDebitoModificarInputDto input)
        {
            var response = await _http.PostAsJsonAsync("api/detalle-notade-debito/modificar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codnotadedebito, int codempresa)
        {
            var url = $"api/detalle-notade-debito/eliminar?codnotadedebito={codnotadedebito}&codempresa={codempresa}";
            // Delete is a POST with no body; both keys travel in the query string.
            var response = await _http.PostAsync(url, null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }
    }
}
