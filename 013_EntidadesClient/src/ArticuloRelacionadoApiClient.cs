/*
 * HTTP implementation of the ArticuloRelacionado service. Both reads are GET requests deserialized
 * into GalvefenTablaDto. Add and delete are POST requests whose only outcome is success or an
 * exception. When no HttpClient is passed, the client falls back to HttpFactory.Instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ArticuloRelacionadoApiClient : IArticuloRelacionadoService
    {
        private readonly HttpClient _http;

        public ArticuloRelacionadoApiClient(HttpClient? http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(string codarticulo, int codempresa)
        {
            // GetFromJsonAsync throws on any non-success status. A JSON null body gives null,
            // which ToDtTipado in ArticuloRelacionado turns into an empty table.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/articulo-relacionado/obtener-todos?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodos2Async(string codarticulo, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/articulo-relacionado/obtener-todos-2?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync(ArticuloRelacionadoDto input)
        {
            // The whole DTO is serialized as the JSON body, and a non-success status throws.
            using var resp = await _http.PostAsJsonAsync("api/articulo-relacionado/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(string codarticulo, int codempresa)
        {
            // The delete sends its keys only in the query string, with an empty request body.
            using var resp = await _http.PostAsync(
                $"api/articulo-relacionado/eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
