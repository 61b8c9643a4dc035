/*
 * Forwards operations on auxiliary advance rows to an HTTP API. Adding posts the DTO as JSON,
 * fetching reads a JSON list by company and advance code, and deleting posts to a query-string
 * URL. Each call turns any non-success status into an exception through EnsureSuccessStatusCode.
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
    public class AdelantoAuxApiClient : IAdelantoAuxService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Reuses the shared HttpFactory.Instance client, so the relative paths below resolve
        /// against that client's base address.
        /// </summary>
        public AdelantoAuxApiClient() : this(HttpFactory.Instance) { }

        public AdelantoAuxApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task Agregar(AdelantoAuxAgregarDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/adelanto-aux/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task<List<AdelantoAuxFilaDto>> ObtenerUnAdelanto(int codempresa, int codadelanto)
        {
            using (var resp = await _http.GetAsync($"api/adelanto-aux/obtener-un-adelanto?codempresa={codempresa}&codadelanto={codadelanto}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body yields an empty list rather than null, so callers can iterate
                // without a null check.
                return await resp.Content.ReadFromJsonAsync<List<AdelantoAuxFilaDto>>().ConfigureAwait(false)
                       ?? new List<AdelantoAuxFilaDto>();
            }
        }

        public async Task Eliminar(int codempresa, int codadelanto)
        {
            // The null content means the POST carries no body; both keys travel only in the query
            // string.
            using (var resp = await _http.PostAsync($"api/adelanto-aux/eliminar?codempresa={codempresa}&codadelanto={codadelanto}", null)
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
