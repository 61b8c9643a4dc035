/*
 * Implements IFeService as a thin HTTP client over the api/fe routes. Each method sends one GET or
 * POST through the single HttpClient held in _http, and read methods then deserialize the JSON
 * body. Inputs travel either as a JSON body, when a DTO is passed to PostAsJsonAsync, or as
 * query-string parameters, with strings escaped and nulls sent as empty values. Any non-success
 * status surfaces as an HttpRequestException from EnsureSuccessStatusCode. A body that
 * deserializes to null is replaced by an empty list, an empty DTO or "0". The class keeps no state
 * besides the HttpClient, so the methods need no particular call order.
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
    public class FeApiClient : IFeService
    {
        /// <summary>
        /// Comes either from the caller or from HttpFactory.Instance. Every path below is relative,
        /// so it resolves against this client's BaseAddress.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Chains to the constructor below, so the null check also guards the instance taken from
        /// HttpFactory.Instance.
        /// </summary>
        public FeApiClient() : this(HttpFactory.Instance) { }

        public FeApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<List<FeOperacionDto>> ObtenerOperacion()
        {
            // The using disposes the response and its content stream when the method returns,
            // which is after the body has been read.
            using var resp = await _http.GetAsync("api/fe/obtener-operacion").ConfigureAwait(false);
            // Throws HttpRequestException for any non-2xx status before the body is read, so an
            // error body is never deserialized as data.
            resp.EnsureSuccessStatusCode();
            // ReadFromJsonAsync yields null when the body is the JSON literal null. The ?? turns
            // that into an empty list, so callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<FeOperacionDto>>().ConfigureAwait(false) ?? new List<FeOperacionDto>();
        }

        public async Task<List<FeCboOperacionDto>> CboObtenerOperacion()
        {
            using var resp = await _http.GetAsync("api/fe/cbo-obtener-operacion").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FeCboOperacionDto>>().ConfigureAwait(false) ?? new List<FeCboOperacionDto>();
        }

        public async Task<List<FePendienteDto>> ObtenerPendientesSP(FePendientesSPDto input)
        {
            // The input DTO is serialized as the JSON request body instead of going into the query
            // string.
            using var resp = await _http.PostAsJsonAsync("api/fe/obtener-pendientes-sp", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FePendienteDto>>().ConfigureAwait(false) ?? new List<FePendienteDto>();
        }

        public async Task<GalvefenTablaDto> ObtenerPendientesSqlString(FePendientesSqlStringDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/obtener-pendientes-sqlstring", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Unlike the list methods, the fallback here is a newly constructed GalvefenTablaDto
            // rather than an empty collection.
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        public async Task<List<FeTipoOpDto>> ObtenTipoOperacion(string pIdDoc, string psNoDoc, int codempresa)
        {
            // Uri.EscapeDataString escapes each string value, so "A 1&B" travels as "A%201%26B"
            // and cannot split into extra parameters. A null string becomes an empty value, and
            // codempresa is written as a plain number.
            using var resp = await _http.GetAsync(
                $"api/fe/obten-tipo-operacion?pIdDoc={Uri.EscapeDataString(pIdDoc ?? "")}&psNoDoc={Uri.EscapeDataString(psNoDoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FeTipoOpDto>>().ConfigureAwait(false) ?? new List<FeTipoOpDto>();
        }

        public async Task<List<FeDatosDto>> ObtenerDatos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/fe/obtener-datos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FeDatosDto>>().ConfigureAwait(false) ?? new List<FeDatosDto>();
        }

        public async Task<List<int>> ObtenerEmpresasFacturacion()
        {
            using var resp = await _http.GetAsync("api/fe/obtener-empresas-facturacion").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<int>>().ConfigureAwait(false) ?? new List<int>();
        }

        public async Task<List<FePendienteWorkerDto>> ObtenerPendientesWorker(int codempresa, int lookbackDays)
        {
            // Both integers go into the query string without range checks on this side.
            using var resp = await _http.GetAsync($"api/fe/obtener-pendientes-worker?codempresa={codempresa}&lookbackDays={lookbackDays}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FePendienteWorkerDto>>().ConfigureAwait(false) ?? new List<FePendienteWorkerDto>();
        }

        public async Task<List<FePendienteWorkerDto>> ObtenerPendientesWorker_hoy(int codempresa, int lookbackDays)
        {
            // Same shape and result type as ObtenerPendientesWorker; only the route differs.
            using var resp = await _http.GetAsync($"api/fe/obtener-pendientes-worker-hoy?codempresa={codempresa}&lookbackDays={lookbackDays}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FePendienteWorkerDto>>().ConfigureAwait(false) ?? new List<FePendienteWorkerDto>();
        }

        public async Task UpFirmaClave(FeUpFirmaClaveInputDto input)
        {
            // Write-only call: success is signalled only by the absence of an exception, and any
            // response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/fe/up-firma-clave", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Agregar(FeAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ObtenerEstadoDoc(string clave)
        {
            using var resp = await _http.GetAsync($"api/fe/obtener-estado-doc?clave={Uri.EscapeDataString(clave ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a JSON string. A JSON null maps to "0", so callers never receive
            // null from this method.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task ActualizarEstadoEnvio(string clave, int resultado)
        {
            // The clave and resultado values go in the query string, and the POST carries no body
            // because the content is null.
            using var resp = await _http.PostAsync($"api/fe/actualizar-estado-envio?clave={Uri.EscapeDataString(clave ?? "")}&resultado={resultado}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarEstado(FeActualizarClaveInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/actualizar-estado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarFechaAu(FeActualizarClaveInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/actualizar-fecha-au", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarFechaAu_Estado(FeActualizarFechaEstadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/actualizar-fecha-au-estado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task MarcarSftpAutorizadoSubido(string clave)
        {
            using var resp = await _http.PostAsync($"api/fe/marcar-sftp-autorizado-subido?clave={Uri.EscapeDataString(clave ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarLog(FeAgregarLogInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/agregar-log", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Insertar(FeInsertarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/fe/insertar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarDatosTrib(int codempresa)
        {
            // Only codempresa in the query string identifies the target of this call, and the
            // request has no body.
            using var resp = await _http.PostAsync($"api/fe/eliminar-datos-trib?codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<FeInfoDto>> ObtenerInfo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/fe/obtener-info?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FeInfoDto>>().ConfigureAwait(false) ?? new List<FeInfoDto>();
        }
    }
}
