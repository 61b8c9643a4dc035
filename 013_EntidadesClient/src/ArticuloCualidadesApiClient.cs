/*
 * Implements IArticuloCualidadesService with three HTTP calls against relative
 * api/articulo-cualidades paths on the supplied HttpClient: a GET lookup, and two JSON POSTs for
 * insert and update. Failures other than Top1's 404 and 400 throw HttpRequestException through
 * EnsureSuccessStatusCode.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente API para ArticuloCualidades.
    /// Endpoints: /api/articulo-cualidades
    /// </summary>
    public class ArticuloCualidadesApiClient : IArticuloCualidadesService
    {
        private readonly System.Net.Http.HttpClient _http;

        public ArticuloCualidadesApiClient() : this(HttpFactory.Instance) { }

        public ArticuloCualidadesApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ArticuloCualidadesDto> Top1(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-cualidades/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both come back as null, which the ArticuloCualidades loaders treat as
            // "no record", filling in the requested key.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloCualidadesDto>().ConfigureAwait(false);
        }

        public async Task Agregar(ArticuloCualidadesDto input)
        {
            // Insert and update differ only in their path. Both send the whole DTO as JSON and
            // return nothing beyond success or an exception.
            using var resp = await _http.PostAsJsonAsync("api/articulo-cualidades/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ArticuloCualidadesDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-cualidades/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
