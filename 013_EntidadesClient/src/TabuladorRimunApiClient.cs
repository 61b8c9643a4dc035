/*
 * Maps each ITabuladorRimunService call onto one request under api/tabulador-rimun, using the
 * HttpClient given to the constructor or HttpFactory.Instance. Every method calls
 * EnsureSuccessStatusCode before reading, so any error status, 404 included, surfaces as
 * HttpRequestException. Each response is disposed by its using declaration. Top1, ObtenerTodos and
 * Buscar replace a JSON null body with an empty DTO or an empty list.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación de <see cref="ITabuladorRimunService"/> como cliente HTTP contra
    /// <c>api/tabulador-rimun/*</c>. Base URL y handler del
    /// <see cref="HttpFactory"/> estático (mismo esquema que TablaApiClient).
    /// </summary>
    public class TabuladorRimunApiClient : ITabuladorRimunService
    {
        private readonly HttpClient _http;

        public TabuladorRimunApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public TabuladorRimunApiClient(HttpClient http)
        {
            // Null is rejected here; only the parameterless constructor supplies the default
            // client.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<TabuladorRimunDto> Top1(string codtabulador)
        {
            // Codes are URL-escaped, so a code with a space, such as A B, is sent as A%20B; null
            // goes out as an empty value.
            using var resp = await _http
                .GetAsync($"api/tabulador-rimun/top1?codtabulador={Uri.EscapeDataString(codtabulador ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<TabuladorRimunDto>().ConfigureAwait(false);
            // Never returns null: a JSON null body becomes a DTO with three empty strings.
            return dto ?? new TabuladorRimunDto { codtabulador = "", descripcion = "", codtipopersona = "" };
        }

        public async Task<int> CantReg()
        {
            using var resp = await _http.GetAsync("api/tabulador-rimun/cant-reg").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number, with no wrapping object.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<TabuladorRimunGridDto>> ObtenerTodos()
        {
            using var resp = await _http.GetAsync("api/tabulador-rimun/obtener-todos").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TabuladorRimunGridDto>>().ConfigureAwait(false)
                ?? new List<TabuladorRimunGridDto>();
        }

        public async Task<bool> ExisteReg(string codtabulador)
        {
            using var resp = await _http
                .GetAsync($"api/tabulador-rimun/existe?codtabulador={Uri.EscapeDataString(codtabulador ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON true or false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(TabuladorRimunDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tabulador-rimun/agregar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(TabuladorRimunDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tabulador-rimun/modificar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codtabulador)
        {
            // The code travels in the query string and the POST carries no body.
            using var resp = await _http
                .PostAsync($"api/tabulador-rimun/eliminar?codtabulador={Uri.EscapeDataString(codtabulador ?? "")}",
                           content: null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<TabuladorRimunGridDto>> Buscar(TabuladorRimunBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tabulador-rimun/buscar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TabuladorRimunGridDto>>().ConfigureAwait(false)
                ?? new List<TabuladorRimunGridDto>();
        }
    }
}
