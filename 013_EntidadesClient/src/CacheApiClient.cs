/*
 * Posts a request for an HTTP API to refresh its cached payment combos for one company, returning
 * false on 404 and throwing on other failure statuses.
 */
using Entidades.Contracts;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CacheApiClient
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Passes HttpFactory.Instance to the other constructor, so a null instance throws
        /// ArgumentNullException.
        /// </summary>
        public CacheApiClient() : this(HttpFactory.Instance) { }
        public CacheApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }
        public async Task<bool> RefrescarCombosCobro(int codempresa)
        {
            // The relative URL works only if _http has a BaseAddress set.
            string url = $"api/cache/combos-cobro/refrescar?codempresa={codempresa}";
            using var res = await _http.PostAsync(url, null).ConfigureAwait(false);
            // Si la API no está actualizada (404): no rompe la sesión
            if (res.StatusCode == HttpStatusCode.NotFound) return false;
            // Any non-success status other than 404 throws HttpRequestException.
            res.EnsureSuccessStatusCode();
            return true;
        }
    }
}
