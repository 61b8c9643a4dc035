/*
 * Fetches the articulo-rent-grupo record for a group and company with a GET, returning null on 404
 * or 400.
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
    /// Transporte remoto para articulo-rent-grupo.
    /// Solo expone <see cref="Top1"/>; la entidad de uso es <see cref="ArticuloRent_Grupo"/>.
    /// </summary>
    public class ArticuloRent_GrupoApiClient : IArticuloRent_GrupoService
    {
        private readonly HttpClient _http;

        public ArticuloRent_GrupoApiClient() : this(HttpFactory.Instance) { }

        public ArticuloRent_GrupoApiClient(HttpClient http)
        {
            // A null client is rejected here, whereas ArticuloRelacionadoApiClient falls back to
            // the shared instance.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// codgrupo is escaped into the query (null is sent as empty, "A B" as "A%20B"). Other
        /// non-success statuses throw, and a JSON null body yields null.
        /// </summary>
        public async Task<ArticuloRent_GrupoDto?> Top1(string codgrupo, int codempresa)
        {
            using HttpResponseMessage resp = await _http.GetAsync(
                $"api/articulo-rent-grupo/top1?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloRent_GrupoDto>().ConfigureAwait(false);
        }
    }
}
