/*
 * Reads the configuration DTO for one company with a GET on api/galvefen/configuracion and writes
 * it with a PUT on the same route. Both calls pass the response to Verificar. On a failure status
 * it throws InvalidOperationException carrying the server's body text, which gives more than the
 * bare status that EnsureSuccessStatusCode reports.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class GalvefenConfiguracionApiClient
    {
        private readonly HttpClient _http;

        public GalvefenConfiguracionApiClient() : this(HttpFactory.Instance) { }

        public GalvefenConfiguracionApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenConfiguracionDto> Obtener(int codempresa)
        {
            using var response = await _http.GetAsync("api/galvefen/configuracion?codempresa=" + codempresa).ConfigureAwait(false);
            await Verificar(response).ConfigureAwait(false);
            // Unlike the table clients, a JSON null body is treated as an error here rather than
            // replaced with an empty DTO.
            return await response.Content.ReadFromJsonAsync<GalvefenConfiguracionDto>().ConfigureAwait(false)
                ?? throw new System.InvalidOperationException("El servidor no devolvio la configuracion GALVEFEN.");
        }

        public async Task Guardar(GalvefenConfiguracionDto input)
        {
            using var response = await _http.PutAsJsonAsync("api/galvefen/configuracion", input).ConfigureAwait(false);
            await Verificar(response).ConfigureAwait(false);
        }

        private static async Task Verificar(HttpResponseMessage response)
        {
            // The whole response body is appended to the message unchanged, so whatever error text
            // the server sends reaches the caller.
            if (!response.IsSuccessStatusCode)
            {
                var detalle = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new System.InvalidOperationException("No se pudo acceder a la configuracion GALVEFEN: " + detalle);
            }
        }
    }
}
