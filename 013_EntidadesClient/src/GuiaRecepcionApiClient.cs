/*
 * HTTP implementation of the reception-guide service. Each method calls one relative route under
 * api/guia-recepcion, throws HttpRequestException on a non-success status through
 * EnsureSuccessStatusCode, and deserializes the JSON body. A null JSON body for the table or form
 * payload is replaced by an empty DTO instead of being returned as null.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class GuiaRecepcionApiClient : IGuiaRecepcionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared client from HttpFactory. Because every route is relative, the HttpClient
        /// must have a BaseAddress.
        /// </summary>
        public GuiaRecepcionApiClient() : this(HttpFactory.Instance) { }

        public GuiaRecepcionApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<GuiaRecepcionCargaFormDto> CargarParaForm(int codguia, int codempresa)
        {
            var url = $"api/guia-recepcion/cargar-para-form?codguia={codguia}&codempresa={codempresa}";
            // The using declaration disposes the response after its body has been read.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GuiaRecepcionCargaFormDto>().ConfigureAwait(false)
                   ?? new GuiaRecepcionCargaFormDto();
        }

        public async Task<int> Agregar(GuiaRecepcionAgregarInputDto input)
        {
            // Serializes input as the JSON body of the POST and reads the response body as a
            // single int.
            using var resp = await _http.PostAsJsonAsync("api/guia-recepcion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodos(int codempresa)
        {
            var url = $"api/guia-recepcion/obtener-todos?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                   ?? new GalvefenTablaDto();
        }

        public async Task<int> ObtenerUltimoNumero(int codempresa)
        {
            var url = $"api/guia-recepcion/ultimo-numero?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The int query values are placed in the URL directly, which needs no encoding.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }
}
