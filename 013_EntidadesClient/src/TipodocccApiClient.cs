/*
 * Implements ITipodocccService over HTTP: each method sends a GET to an api/tipodoccc route
 * through one HttpClient and deserializes the JSON body. Top1 returns a single DTO, or null when
 * the server answers 404 or 400. The two list methods share GetList, which turns those statuses
 * into an empty list. ExisteReg returns the server's bool and throws on any failure status.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>HTTP client for the tipodoccc endpoints.</summary>
    public class TipodocccApiClient : ITipodocccService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client. The other constructor lets a caller inject
        /// its own client.
        /// </summary>
        public TipodocccApiClient() : this(HttpFactory.Instance) { }

        public TipodocccApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<TipodocccDto> Top1(string coddoc)
        {
            // A null coddoc is sent as an empty coddoc= value. Other values are percent-escaped so
            // characters such as & or / cannot break the query.
            using var resp = await _http.GetAsync(
                $"api/tipodoccc/top1?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);

            // Not found and bad request both become null, so callers cannot tell the two apart.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipodocccDto>().ConfigureAwait(false);
        }

        public Task<List<TipodocccDto>> ObtenerTodos()
            => GetList<TipodocccDto>("api/tipodoccc/obtener-todos");

        /// <summary>
        /// Returns the same DTO type as ObtenerTodos but calls a different route, so the server
        /// decides which rows each returns.
        /// </summary>
        public Task<List<TipodocccDto>> ObtenerTodos2()
            => GetList<TipodocccDto>("api/tipodoccc/obtener-todos2");

        public async Task<bool> ExisteReg(string coddoc)
        {
            using var resp = await _http.GetAsync(
                $"api/tipodoccc/existe?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);
            // Unlike Top1 and GetList, a 404 or 400 here throws HttpRequestException.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            // A JSON null body also becomes an empty list, so the result is never null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
