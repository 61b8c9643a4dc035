/*
 * Implements IRhRolGeneralService over HTTP, mapping each method to one route under
 * api/rh-rol-general relative to the HttpClient's base address. The two single-record lookups
 * treat 404 and 400 as not found and return null. Other failures throw, either from
 * EnsureSuccessStatusCode or from GetFromJsonAsync. Writes post the DTO as JSON, and deletion
 * passes its keys only in the query string.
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
    public class RhRolGeneralApiClient : IRhRolGeneralService
    {
        private readonly HttpClient _http;
        public RhRolGeneralApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<RhRolGeneralDto> Top1ByIdAsync(int id)
        {
            var resp = await _http.GetAsync($"api/rh-rol-general/top1-by-id?id={id}").ConfigureAwait(false);
            // 400 is treated like 404, so a rejected request looks to callers the same as a
            // missing record. RhRolGeneral then throws for an id lookup or builds a new record for
            // a key lookup.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhRolGeneralDto>().ConfigureAwait(false);
        }

        public async Task<RhRolGeneralDto> Top1ByClaveAsync(string codigo, string codempleado, int codempresa)
        {
            // Null strings are sent as empty values, and each value is percent-escaped so
            // characters such as & or spaces in codigo cannot break the query.
            var resp = await _http.GetAsync($"api/rh-rol-general/top1-by-clave?codigo={Uri.EscapeDataString((codigo ?? ""))}&codempleado={Uri.EscapeDataString((codempleado ?? ""))}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhRolGeneralDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the Top1 lookups, these GET helpers throw HttpRequestException on any non-success
        /// status, including 404.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) => await _http.GetFromJsonAsync<int>($"api/rh-rol-general/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa) => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-rol-general/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExisteRegAsync(int id) => await _http.GetFromJsonAsync<bool>($"api/rh-rol-general/existe?id={id}").ConfigureAwait(false);
        public async Task AgregarAsync(RhRolGeneralDto input)
        { (await _http.PostAsJsonAsync("api/rh-rol-general/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode(); }
        public async Task ModificarAsync(RhRolGeneralDto input)
        { (await _http.PostAsJsonAsync("api/rh-rol-general/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode(); }
        /// <summary>
        /// Posting null content sends an empty body, so id and codempresa travel only in the query
        /// string.
        /// </summary>
        public async Task EliminarAsync(int id, int codempresa)
        { (await _http.PostAsync($"api/rh-rol-general/eliminar?id={id}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode(); }
        public async Task<GalvefenTablaDto> ObtenerRolAsync(int rol, int codempresa) => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-rol-general/obtener-rol?rol={rol}&codempresa={codempresa}").ConfigureAwait(false);
    }
}
