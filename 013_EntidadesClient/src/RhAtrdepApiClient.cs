/*
 * Wraps the api/rh-atrdep REST endpoints as an implementation of IRhAtrdepService, turning each
 * method into one HTTP request on a shared HttpClient. Reads send GET with the record keys in the
 * query string and decode the JSON body. Writes send POST and throw on any non-success status,
 * while Top1Async alone maps 404 and 400 to null. Every await uses ConfigureAwait(false), so a
 * continuation does not resume on the caller's synchronization context and a caller that blocks on
 * the result does not deadlock on a single-threaded context.
 */
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para el API REST de GALVEFEN Relación en Dependencia (RhAtrdep).
    /// Acepta un HttpClient inyectado o usa HttpFactory.Instance.
    /// </summary>
    public class RhAtrdepApiClient : IRhAtrdepService
    {
        /// <summary>
        /// Every request path is relative, so this client must carry a base address.
        /// GenerarDesdeRolAsync is the one method that passes it through HttpFactory.GuardadoPara
        /// before sending.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Passing null, or no argument, makes the instance use HttpFactory.Instance.
        /// </summary>
        public RhAtrdepApiClient(System.Net.Http.HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        /// <summary>
        /// Returns null for a 404 or 400 reply, and any other failure status throws
        /// HttpRequestException from EnsureSuccessStatusCode. A null codempleado is sent as an
        /// empty value, and other text is percent-escaped, so "A 1" becomes "A%201".
        /// </summary>
        public async Task<RhAtrdepDto> Top1Async(string codempleado, int anio, int codempresa)
        {
            var resp = await _http.GetAsync(
                $"api/rh-atrdep/top1?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhAtrdepDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, so unlike Top1Async, a 404 here
        /// surfaces as an exception rather than as false.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codempleado, int anio, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>(
                $"api/rh-atrdep/existe?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerPorAnioAsync(int anio, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-atrdep/obtener-por-anio?anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> AniosDisponiblesAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-atrdep/anios-disponibles?codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<int> ContarRegistrosAsync(int anio, int codempresa)
        {
            return await _http.GetFromJsonAsync<int>(
                $"api/rh-atrdep/contar-registros?anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync(RhAtrdepDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-atrdep/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(RhAtrdepDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-atrdep/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The key travels in the query string with no request body, and a failure status throws.
        /// </summary>
        public async Task EliminarAsync(string codempleado, int anio, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/rh-atrdep/eliminar?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPorAnioAsync(int anio, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/rh-atrdep/eliminar-por-anio?anio={anio}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Sends through the client returned by HttpFactory.GuardadoPara instead of _http, and
        /// reads the generated table from the body only after the status check passes.
        /// </summary>
        public async Task<GalvefenTablaDto> GenerarDesdeRolAsync(int anio, int codempresa, string usuario)
        {
            var resp = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/rh-atrdep/generar-desde-rol?anio={anio}&codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Takes codempresa before anio, the reverse of the other methods. The query uses named
        /// keys, so the order inside the string does not matter to the endpoint.
        /// </summary>
        public async Task<RhAtrdepXmlResultDto> GenerarXmlAsync(int codempresa, int anio)
        {
            return await _http.GetFromJsonAsync<RhAtrdepXmlResultDto>(
                $"api/rh-atrdep/generar-xml?codempresa={codempresa}&anio={anio}")
                .ConfigureAwait(false);
        }
    }
}
