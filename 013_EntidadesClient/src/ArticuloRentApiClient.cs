/*
 * Fetches the single articulo-rent record for a company with a GET, returning null on 404 or 400.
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
    /// Transporte remoto para articulo-rent.
    /// Solo expone <see cref="Top1"/>; la entidad de uso es <see cref="ArticuloRent"/>.
    /// </summary>
    public class ArticuloRentApiClient : IArticuloRentService
    {
        private readonly HttpClient _http;

        public ArticuloRentApiClient() : this(HttpFactory.Instance) { }

        public ArticuloRentApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ArticuloRentDto?> Top1(int codempresa)
        {
            using HttpResponseMessage resp = await _http.GetAsync(
                $"api/articulo-rent/top1?codempresa={codempresa}").ConfigureAwait(false);

            // A 404 or 400 becomes null, so the entities leave their renta values at 0. Any other
            // failure status throws from EnsureSuccessStatusCode, and a JSON null body also
            // returns null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloRentDto>().ConfigureAwait(false);
        }
    }
}
