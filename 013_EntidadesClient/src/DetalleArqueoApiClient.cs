/*
 * Implements IDetalleArqueoService over HTTP with routes under api/detalle-arqueo. Lists and a
 * bool are read with GET, and inserts and deletions are sent with POST. Each response is disposed
 * after use, and any non-2xx status throws HttpRequestException. Unlike the detalle-ajuste client,
 * a 404 or 400 here is not turned into an empty result.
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
    public class DetalleArqueoApiClient : IDetalleArqueoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor takes HttpFactory.Instance. An explicit null passed to the
        /// other constructor throws ArgumentNullException.
        /// </summary>
        public DetalleArqueoApiClient() : this(HttpFactory.Instance) { }
        public DetalleArqueoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<DetalleArqueoDenominacionDto>> ObtenerTodosInicial(int codarqueo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-arqueo/obtener-todos-inicial?codarqueo={codarqueo}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body holding the JSON literal null becomes an empty list, so DetalleArqueo.ToDt
            // always gets a list from this method and from ObtenerTodosFinal.
            return await resp.Content.ReadFromJsonAsync<List<DetalleArqueoDenominacionDto>>().ConfigureAwait(false)
                   ?? new List<DetalleArqueoDenominacionDto>();
        }

        public async Task<List<DetalleArqueoDenominacionDto>> ObtenerTodosFinal(int codarqueo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-arqueo/obtener-todos-final?codarqueo={codarqueo}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleArqueoDenominacionDto>>().ConfigureAwait(false)
                   ?? new List<DetalleArqueoDenominacionDto>();
        }

        public async Task<bool> ExisteCierr(int codarqueo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-arqueo/existe-cierr?codarqueo={codarqueo}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON true or false. A literal null or any other token makes
            // deserialization throw JsonException.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleArqueoDto input)
        {
            // The DTO is posted as JSON, and only the status is checked.
            using var r = await _http.PostAsJsonAsync("api/detalle-arqueo/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task EliminarInicial(int codarqueo, int codempresa)
        {
            // Each deletion sends its keys in the query string and posts no body.
            using var r = await _http.PostAsync(
                $"api/detalle-arqueo/eliminar-inicial?codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task EliminarFinal(int codarqueo, int codempresa)
        {
            using var r = await _http.PostAsync(
                $"api/detalle-arqueo/eliminar-final?codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }
    }
}
