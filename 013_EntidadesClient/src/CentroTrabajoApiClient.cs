/*
 * Thin HTTP client for work centers: one JSON POST to save and two GETs. On the reads, a 404 or
 * 400 gives an empty list or null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class CentroTrabajoApiClient : ICentroTrabajoService
    {
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// A null or omitted client falls back to HttpFactory.Instance.
        /// </summary>
        public CentroTrabajoApiClient(System.Net.Http.HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<int> Guardar(CentroTrabajoDto dto)
        {
            var m = await _http.PostAsJsonAsync("api/centrotrabajo/guardar", dto).ConfigureAwait(false);
            m.EnsureSuccessStatusCode();
            // The server's JSON body is read as the int result.
            return await m.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<CentroTrabajoDto>> ObtenerTodos(int codempresa)
        {
            var m = await _http.GetAsync($"api/centrotrabajo/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 are treated as nothing found and give an empty list; other failures
            // throw.
            if (m.StatusCode == HttpStatusCode.NotFound || m.StatusCode == HttpStatusCode.BadRequest)
                return new List<CentroTrabajoDto>();
            m.EnsureSuccessStatusCode();
            return await m.Content.ReadFromJsonAsync<List<CentroTrabajoDto>>().ConfigureAwait(false)
                ?? new List<CentroTrabajoDto>();
        }

        public async Task<CentroTrabajoDto> ObtenerPorCodigo(int codempresa, string codcentrotrabajo)
        {
            // The code goes into the path escaped. A null code leaves an empty last segment, as in
            // "obtener/5/".
            var m = await _http.GetAsync($"api/centrotrabajo/obtener/{codempresa}/{Uri.EscapeDataString(codcentrotrabajo ?? "")}").ConfigureAwait(false);
            if (m.StatusCode == HttpStatusCode.NotFound || m.StatusCode == HttpStatusCode.BadRequest)
                return null;
            m.EnsureSuccessStatusCode();
            return await m.Content.ReadFromJsonAsync<CentroTrabajoDto>().ConfigureAwait(false);
        }
    }
}
