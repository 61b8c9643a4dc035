/*
 * Implements ITipodocccasoService with GET requests to the api/tipodocccaso routes through one
 * HttpClient, deserializing the JSON into a DTO, a list or a bool. Only Top1 treats 404 and 400 as
 * an empty result, returning null. ObtenerTodos and ExisteReg throw HttpRequestException on any
 * non-success status.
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
    public class TipodocccasoApiClient : ITipodocccasoService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// The parameterless form reuses the shared HttpFactory.Instance client, and the second
        /// form rejects a null client.
        /// </summary>
        public TipodocccasoApiClient() : this(HttpFactory.Instance) { }
        public TipodocccasoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));
        public async Task<TipodocccasoDto> Top1(string coddoc)
        {
            // A null code becomes an empty escaped value, so the request is still sent as coddoc=.
            using var r = await _http.GetAsync($"api/tipodocccaso/top1?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode(); return await r.Content.ReadFromJsonAsync<TipodocccasoDto>().ConfigureAwait(false);
        }
        public async Task<List<TipodocccasoDto>> ObtenerTodos()
        {
            using var r = await _http.GetAsync("api/tipodocccaso/obtener-todos").ConfigureAwait(false);
            // No 404/400 check comes before EnsureSuccessStatusCode, so those statuses throw. A
            // JSON null body still becomes an empty list.
            r.EnsureSuccessStatusCode(); return await r.Content.ReadFromJsonAsync<List<TipodocccasoDto>>().ConfigureAwait(false) ?? new List<TipodocccasoDto>();
        }
        public async Task<bool> ExisteReg(string coddoc)
        {
            using var r = await _http.GetAsync($"api/tipodocccaso/existe?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);
            // Returns the bool the server serializes. Any failure status throws before the body is
            // read.
            r.EnsureSuccessStatusCode(); return await r.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }
}
