/*
 * Fetches one artículo-proveedor-4 record from the backend over HTTP, by claveAac and company
 * code, and returns null instead of throwing when the server answers 404 or 400.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Transporte remoto para artículo-proveedor-4.
    /// Solo expone <see cref="Top1"/>.
    /// </summary>
    public class ArticuloProv4ApiClient : IArticuloProv4Service
    {
        private readonly HttpClient _http;

        public ArticuloProv4ApiClient() : this(HttpFactory.Instance) { }

        public ArticuloProv4ApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// claveAac is escaped into the query string, and null is sent as an empty value. Any other
        /// non-success status throws from EnsureSuccessStatusCode, and a JSON null body also yields
        /// null.
        /// </summary>
        public async Task<ArticuloProv4Dto?> Top1(string claveAac, int codempresa)
        {
            using HttpResponseMessage resp = await _http.GetAsync(
                $"api/articulo-prov4/top1?claveAac={Uri.EscapeDataString(claveAac ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloProv4Dto>().ConfigureAwait(false);
        }
    }
}
