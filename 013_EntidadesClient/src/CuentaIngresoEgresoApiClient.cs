/*
 * Implements the account income/expense service contract by sending HTTP requests to the
 * "api/cuenta-ingreso-egreso" routes and reading the JSON replies. Reads go through three private
 * helpers, GetList, GetBool and GetTabla. They turn a 404 or 400 into an empty list, false or an
 * empty table, and any other failed status throws from EnsureSuccessStatusCode. Top1 follows the
 * same 404/400 rule but yields null. Count, last number, search, add, modify, delete and apply
 * payroll link throw on every failed status. The only state is the injected HttpClient, which all
 * calls share, so the relative URLs rely on its base address.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CuentaIngresoEgresoApiClient : ICuentaIngresoEgresoService
    {
        private readonly HttpClient _http;

        public CuentaIngresoEgresoApiClient() : this(HttpFactory.Instance) { }

        public CuentaIngresoEgresoApiClient(HttpClient http)
        {
            // A null client fails here at construction, so later calls never need to check _http.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // ── SELECT ────────────────────────────────────────────────────────────

        public async Task<CuentaIngresoEgresoDto> Top1(string codcuentaingresoegreso, int codempresa)
        {
            // A null code is sent as an empty value, and the code is percent-escaped so characters
            // such as '&' or spaces cannot break the query string.
            using var resp = await _http.GetAsync(
                $"api/cuenta-ingreso-egreso/top1?codcuentaingresoegreso={Uri.EscapeDataString(codcuentaingresoegreso ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // Callers get null instead of an exception for both not found and bad request; for
            // example, a 404 for an unknown code returns null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            // A success reply whose body is JSON null also yields null, so callers must handle
            // null from both paths.
            return await resp.Content.ReadFromJsonAsync<CuentaIngresoEgresoDto>().ConfigureAwait(false);
        }

        public Task<List<CuentaIngresoEgresoDto>> ObtenerTodos(int codempresa) =>
            GetList<CuentaIngresoEgresoDto>($"api/cuenta-ingreso-egreso/obtener-todos?codempresa={codempresa}");

        public Task<List<CuentaIngresoEgresoMovDto>> ObtenerTodosMovimientos(int codempresa) =>
            GetList<CuentaIngresoEgresoMovDto>($"api/cuenta-ingreso-egreso/movimientos?codempresa={codempresa}");

        public Task<List<CuentaIngresoEgresoMovDto>> ObtenerTodosMovimientosEmpleados(int codempresa) =>
            GetList<CuentaIngresoEgresoMovDto>($"api/cuenta-ingreso-egreso/movimientos-empleados?codempresa={codempresa}");

        public Task<List<CuentaIngresoEgresoNombreDto>> ObtenerTodosNombre(string nombre, int codempresa) =>
            GetList<CuentaIngresoEgresoNombreDto>(
                $"api/cuenta-ingreso-egreso/nombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// ExisteReg and both movement checks go through GetBool, so an unknown code answered with
        /// 404 reads as false rather than throwing.
        /// </summary>
        public async Task<bool> ExisteReg(string codcuentaingresoegreso, int codempresa) =>
            await GetBool(
                $"api/cuenta-ingreso-egreso/existe?codcuentaingresoegreso={Uri.EscapeDataString(codcuentaingresoegreso ?? "")}&codempresa={codempresa}")
            .ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosCja(string codcuentaingresoegreso, int codempresa) =>
            await GetBool(
                $"api/cuenta-ingreso-egreso/existen-movs-caja?codcuentaingresoegreso={Uri.EscapeDataString(codcuentaingresoegreso ?? "")}&codempresa={codempresa}")
            .ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosBco(string codcuentaingresoegreso, int codempresa) =>
            await GetBool(
                $"api/cuenta-ingreso-egreso/existen-movs-banco?codcuentaingresoegreso={Uri.EscapeDataString(codcuentaingresoegreso ?? "")}&codempresa={codempresa}")
            .ConfigureAwait(false);

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-ingreso-egreso/ult-num?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a JSON string, so "15" in quotes gives the text 15 and a bare
            // number fails to deserialize; a JSON null body becomes "0".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<List<CuentaIngresoEgresoBuscarDto>> Buscar(CuentaIngresoEgresoBuscarInputDto input)
        {
            // The search criteria travel as a JSON POST body. A null result body gives an empty
            // list, but unlike the GET list helpers a 404 throws here.
            using var resp = await _http.PostAsJsonAsync("api/cuenta-ingreso-egreso/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CuentaIngresoEgresoBuscarDto>>().ConfigureAwait(false)
                ?? new List<CuentaIngresoEgresoBuscarDto>();
        }

        /// <summary>
        /// The suggestions come back as a generic table DTO through GetTabla, so a 404 or 400 gives
        /// an empty table instead of an error.
        /// </summary>
        public Task<GalvefenTablaDto> SugerirVinculacionNomina(int codempresa) =>
            GetTabla($"api/cuenta-ingreso-egreso/sugerir-vinculacion-nomina?codempresa={codempresa}");

        // ── Helpers privados ──────────────────────────────────────────────────

        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Same not-found/bad-request rule as Top1, but the answer becomes false, so a missing
            // record and a negative check look alike to the caller.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return false;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        private async Task<GalvefenTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new GalvefenTablaDto();
            resp.EnsureSuccessStatusCode();
            // A JSON null body is replaced by a new empty table, so callers never receive null
            // from GetTabla.
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        /// <summary>
        /// Serves the four list reads: a 404 or 400 and a JSON null body each produce a new empty
        /// list, so callers never see null, while other failures throw HttpRequestException.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        // ── Métodos adicionales ───────────────────────────────────────────────

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-ingreso-egreso/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            // This call has no 404/400 tolerance: any failed status throws before the count is
            // read.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Agregar and Modificar post the same upsert DTO to different routes and only check the
        /// status; nothing in the reply body is read.
        /// </summary>
        public async Task Agregar(CuentaIngresoEgresoUpsertDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/cuenta-ingreso-egreso/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Modificar(CuentaIngresoEgresoUpsertDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/cuenta-ingreso-egreso/modificar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codcuentaingresoegreso, int codempresa)
        {
            // Deletion is a POST with no body; the key travels in the query string, escaped the
            // same way as in Top1.
            using var r = await _http.PostAsync(
                $"api/cuenta-ingreso-egreso/eliminar?codcuentaingresoegreso={Uri.EscapeDataString(codcuentaingresoegreso ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<CuentaIngresoEgresoAplicarNominaResultDto> AplicarVinculacionNomina(
            CuentaIngresoEgresoAplicarNominaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/cuenta-ingreso-egreso/aplicar-vinculacion-nomina", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null reply becomes a default result object, so every successful status gives
            // callers a non-null result.
            return await resp.Content.ReadFromJsonAsync<CuentaIngresoEgresoAplicarNominaResultDto>()
                .ConfigureAwait(false) ?? new CuentaIngresoEgresoAplicarNominaResultDto();
        }
    }
}
