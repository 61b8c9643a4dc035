/*
 * Implements ITipodoccpasoService with GET requests to the api/tipodoccpaso routes through one
 * HttpClient, deserializing the JSON into a DTO, a list or a bool. Only Top1 maps 404 and 400 to
 * an empty result, returning null. ObtenerTodos and ExisteReg throw HttpRequestException for any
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
    public class TipodoccpasoApiClient : ITipodoccpasoService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Reuses the shared HttpFactory.Instance client. The other constructor rejects a null
        /// client.
        /// </summary>
        public TipodoccpasoApiClient() : this(HttpFactory.Instance) { }
        public TipodoccpasoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));
        public async Task<TipodoccpasoDto> Top1(string coddoc)
        {
            // A null code is escaped as an empty string, so the request is still sent as coddoc=.
            using var r = await _http.GetAsync($"api/tipodoccpaso/top1?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode(); return await r.Content.ReadFromJsonAsync<TipodoccpasoDto>().ConfigureAwait(false);
        }
        public async Task<List<TipodoccpasoDto>> ObtenerTodos()
        {
            using var r = await _http.GetAsync("api/tipodoccpaso/obtener-todos").ConfigureAwait(false);
            // No 404/400 check comes first, so those statuses throw. A JSON null body becomes an
            // empty list rather than null.
            r.EnsureSuccessStatusCode(); return await r.Content.ReadFromJsonAsync<List<TipodoccpasoDto>>().ConfigureAwait(false) ?? new List<TipodoccpasoDto>();
        }
        public async Task<bool> ExisteReg(string coddoc)
        {
            using var r = await _http.GetAsync($"api/tipodoccpaso/existe?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);
            // Any failure status throws before the bool body is read.
            r.EnsureSuccessStatusCode(); return await r.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }
}
