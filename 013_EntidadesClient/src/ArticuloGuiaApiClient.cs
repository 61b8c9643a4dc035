/*
 * Wraps a web API for the article guide master. Reads go by GET with the company code in the query
 * string, and insert, update and delete all go by POST. Each call throws on a non-success HTTP
 * status through EnsureSuccessStatusCode.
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
    /// <summary>
    /// Cliente web del maestro de Guía de artículos. Las escrituras van por POST.
    /// </summary>
    public class ArticuloGuiaApiClient : IArticuloGuiaService
    {
        private readonly HttpClient _http;

        public ArticuloGuiaApiClient() : this(HttpFactory.Instance) { }

        /// <summary>
        /// Constructor con HttpClient inyectable.
        /// </summary>
        public ArticuloGuiaApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<ArticuloGuiaDto>> ObtenerTodos(int codempresa)
        {
            string endpoint = $"api/articulo-guia/obtener-todos?codempresa={codempresa}";

            using (var resp = await _http.GetAsync(endpoint).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();

                var lista = await resp.Content.ReadFromJsonAsync<List<ArticuloGuiaDto>>()
                                 .ConfigureAwait(false);
                // A JSON null body comes back as an empty list, so callers never get null.
                return lista ?? new List<ArticuloGuiaDto>();
            }
        }

        /// <summary>
        /// The DTO is serialized as the JSON request body.
        /// </summary>
        public async Task Insertar(ArticuloGuiaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-guia/insertar", input)
                                 .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Actualizar(ArticuloGuiaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-guia/actualizar", input)
                                 .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(string codarticulo, string tipocuenta, int codempresa)
        {
            // Null codes become empty strings. Escaping keeps a code such as "A&B" from splitting
            // the query: it is sent as "A%26B".
            string endpoint =
                $"api/articulo-guia/eliminar" +
                $"?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}" +
                $"&tipocuenta={Uri.EscapeDataString(tipocuenta ?? "")}" +
                $"&codempresa={codempresa}";

            // The POST has no body because every parameter travels in the query string.
            using (var resp = await _http.PostAsync(endpoint, null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
