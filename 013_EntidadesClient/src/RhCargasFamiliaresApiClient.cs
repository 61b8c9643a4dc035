/*
 * Implements IRhCargasFamiliaresService over HTTP: each method builds a relative URL under
 * api/rh-cargas-familiares, sends GET for reads and POST for writes and deletes, and deserializes
 * the JSON reply. String keys are URL-escaped with null treated as empty, while numeric keys are
 * inserted as they are. Only Top1Async turns some error statuses into a result; every other method
 * surfaces a non-success status as an exception.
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
    public class RhCargasFamiliaresApiClient : IRhCargasFamiliaresService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// A null argument falls back to HttpFactory.Instance; the relative URLs below resolve
        /// against that client's BaseAddress.
        /// </summary>
        public RhCargasFamiliaresApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<RhCargasFamiliaresDto> Top1Async(string codempleado, int numreg, int codempresa)
        {
            // EscapeDataString encodes reserved characters, so a code "A B&C" goes out as
            // A%20B%26C and cannot split the query string; a null code is sent as an empty value.
            var url = $"api/rh-cargas-familiares/top1?codempleado={Uri.EscapeDataString(codempleado ?? "")}&numreg={numreg}&codempresa={codempresa}";
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 404 or 400 yields null, which both loading paths treat as "keep the defaults". Any
            // other failure status throws from EnsureSuccessStatusCode.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhCargasFamiliaresDto>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(string codempleado, int numreg, int codempresa)
        {
            var url = $"api/rh-cargas-familiares/existe?codempleado={Uri.EscapeDataString(codempleado ?? "")}&numreg={numreg}&codempresa={codempresa}";
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so unlike
            // Top1Async a 404 here is an error rather than a result.
            return await _http.GetFromJsonAsync<bool>(url).ConfigureAwait(false);
        }

        public async Task<bool> ExisteCIAsync(string ci, int codempresa, string codempleadoExcluir)
        {
            // codempleadoExcluir is always sent, as an empty value when null, so the server
            // receives the parameter even when no employee is to be excluded.
            var url = $"api/rh-cargas-familiares/existe-ci?ci={Uri.EscapeDataString(ci ?? "")}&codempresa={codempresa}&codempleadoExcluir={Uri.EscapeDataString(codempleadoExcluir ?? "")}";
            return await _http.GetFromJsonAsync<bool>(url).ConfigureAwait(false);
        }

        public async Task<int> SiguienteNumregAsync(string codempleado, int codempresa)
        {
            var url = $"api/rh-cargas-familiares/siguiente-numreg?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}";
            return await _http.GetFromJsonAsync<int>(url).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerPorEmpleadoAsync(string codempleado, int codempresa)
        {
            var url = $"api/rh-cargas-familiares/obtener-por-empleado?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}";
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerActivosPorEmpleadoAsync(string codempleado, int codempresa)
        {
            var url = $"api/rh-cargas-familiares/obtener-activos-por-empleado?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}";
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<int> ContarActivosPorEmpleadoAsync(string codempleado, int codempresa)
        {
            var url = $"api/rh-cargas-familiares/contar-activos-por-empleado?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}";
            return await _http.GetFromJsonAsync<int>(url).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            // The company code is the only filter on this listing.
            var url = $"api/rh-cargas-familiares/obtener-todos?codempresa={codempresa}";
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        /// <summary>
        /// The DTO travels as the JSON body, and only the status of the response is checked; its
        /// content is not read.
        /// </summary>
        public async Task AgregarAsync(RhCargasFamiliaresDto input)
        {
            (await _http.PostAsJsonAsync("api/rh-cargas-familiares/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(RhCargasFamiliaresDto input)
        {
            (await _http.PostAsJsonAsync("api/rh-cargas-familiares/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(string codempleado, int numreg, int codempresa)
        {
            // The delete keys travel in the query string, and the POST carries no body.
            var url = $"api/rh-cargas-familiares/eliminar?codempleado={Uri.EscapeDataString(codempleado ?? "")}&numreg={numreg}&codempresa={codempresa}";
            (await _http.PostAsync(url, null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }
    }
}
