/*
 * HTTP implementation of IDenominacionService, where each method calls one relative route under
 * api/denominacion. Keys travel in the query string for lookups and deletion, and as a JSON body
 * for add, modify and search. Codes are URI-escaped, and a null code is sent as an empty value.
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
    public class DenominacionApiClient : IDenominacionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Without an argument it uses the shared HttpFactory.Instance; the relative routes depend
        /// on that client's BaseAddress.
        /// </summary>
        public DenominacionApiClient(HttpClient http = null)
            => _http = http ?? HttpFactory.Instance;

        public async Task<DenominacionDto> Top1Async(string coddenominacion, int codempresa)
        {
            var r = await _http.GetAsync(
                    $"api/denominacion/top1?coddenominacion={Uri.EscapeDataString(coddenominacion ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // Not found and bad request both mean no record and return null; any other failure
            // status throws HttpRequestException.
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<DenominacionDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, so unlike Top1Async these reads do not
        /// turn an error into a default value.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/denominacion/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/denominacion/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string coddenominacion, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                    $"api/denominacion/existe?coddenominacion={Uri.EscapeDataString(coddenominacion ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

        public async Task AgregarAsync(DenominacionDto input)
            => (await _http.PostAsJsonAsync("api/denominacion/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task ModificarAsync(DenominacionDto input)
            => (await _http.PostAsJsonAsync("api/denominacion/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task EliminarAsync(string coddenominacion, int codempresa)
            => (await _http.PostAsync(
                    $"api/denominacion/eliminar?coddenominacion={Uri.EscapeDataString(coddenominacion ?? "")}&codempresa={codempresa}",
                    null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task<List<DenominacionBuscarDto>> Buscar(DenominacionBuscarInputDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/denominacion/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list, so callers can iterate the result without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<DenominacionBuscarDto>>().ConfigureAwait(false) ?? new List<DenominacionBuscarDto>();
        }
    }
}
