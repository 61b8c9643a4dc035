/*
 * Implements ITabuladorRislrService over HTTP by sending GET requests to relative paths under
 * api/tabulador-rislr and reading each JSON body into the return type. One HttpClient, injected or
 * taken from HttpFactory.Instance, serves every call, so its base address must resolve these
 * relative URLs. Failing status codes throw through EnsureSuccessStatusCode, except in Top1, where
 * 404 and 400 mean that no record exists.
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
    // ═══════════════════════════════════════════════════════════════════
    //  Cliente HTTP centralizado para /api/tabulador-rislr/*
    // ═══════════════════════════════════════════════════════════════════
    public class TabuladorRislrApiClient : ITabuladorRislrService
    {
        private readonly HttpClient _http;

        public TabuladorRislrApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client is refused at construction, so later calls cannot fail on a null
        /// reference.
        /// </summary>
        public TabuladorRislrApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<TabuladorRislrDto> Top1(string codtabulador)
        {
            // A null code is sent as an empty value. Escaping keeps spaces and reserved characters
            // inside the query value; for example, "A B&C" becomes "A%20B%26C".
            using (var resp = await _http.GetAsync(
                "api/tabulador-rislr/top1?codtabulador=" + Uri.EscapeDataString(codtabulador ?? "")).ConfigureAwait(false))
            {
                // Not-found and bad-request answers yield null, which the callers treat as no
                // record; any other failing status throws below.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<TabuladorRislrDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg()
        {
            using (var resp = await _http.GetAsync("api/tabulador-rislr/cant-reg").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<List<TabuladorRislrCboDto>> ObtenerTodos()
        {
            using (var resp = await _http.GetAsync("api/tabulador-rislr/obtener-todos").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so callers can enumerate the result
                // without checking for null.
                return await resp.Content.ReadFromJsonAsync<List<TabuladorRislrCboDto>>().ConfigureAwait(false)
                       ?? new List<TabuladorRislrCboDto>();
            }
        }

        public async Task<bool> ExisteReg(string codtabulador)
        {
            using (var resp = await _http.GetAsync(
                "api/tabulador-rislr/existe?codtabulador=" + Uri.EscapeDataString(codtabulador ?? "")).ConfigureAwait(false))
            {
                // The body is read as a bare JSON true or false.
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }
    }
}
