/*
 * Implements IPoolCifService as a thin HTTP client over api/poolcif, covering pools, drivers,
 * adjustment destinations, periods, plans, payroll import and reconciliation. The methods follow
 * two patterns. Writes send JSON or query parameters and, on a non-success status, throw
 * InvalidOperationException whose message comes from ApiErrorHelper.LeerDetalleAsync; on success
 * they deserialize the returned number, flag or DTO. List reads treat 404 and 400 as an empty
 * result, rethrow other failures through EnsureSuccessStatusCode and replace a JSON null with an
 * empty list, so they never return null.
 */
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de la API de Pool CIF + Driver CIF.
    /// Patrón: HTTP directo -> APIREST.
    /// </summary>
    public class PoolCifApiClient : IPoolCifService
    {
        private readonly System.Net.Http.HttpClient _http;

        public PoolCifApiClient(System.Net.Http.HttpClient http = null)
        {
            // A null or omitted argument falls back to HttpFactory.Instance instead of throwing,
            // so new PoolCifApiClient() works.
            _http = http ?? HttpFactory.Instance;
        }

        // === Pools ===

        public async Task<int> GuardarPool(PcifPoolDto dto)
        {
            var resp = await _http.PostAsJsonAsync("api/poolcif/guardar-pool", dto).ConfigureAwait(false);
            // Failure is raised as InvalidOperationException carrying the server's detail text,
            // not as HttpRequestException. Code calling both clients must catch both types.
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            // The success body must be a bare JSON integer, which is returned as the int result.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PcifPoolDto>> ObtenerPools(int codempresa)
        {
            var resp = await _http
                .GetAsync($"api/poolcif/obtener-pools?codempresa={codempresa}")
                .ConfigureAwait(false);
            // 404 and 400 both return an empty list with no exception. A codempresa the server
            // rejects with 400 therefore looks the same as one with no pools.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifPoolDto>();
            // Only statuses other than success, 404 and 400 reach this throw, for example a 500.
            resp.EnsureSuccessStatusCode();
            // A JSON null body is replaced with an empty list, which keeps the never-null result
            // for callers.
            return await resp.Content.ReadFromJsonAsync<List<PcifPoolDto>>().ConfigureAwait(false)
                   ?? new List<PcifPoolDto>();
        }

        public async Task<List<PcifPoolDto>> ObtenerVersionesPool(int codempresa, int poolid)
        {
            // Same empty-on-404/400 rule, with the request narrowed by both codempresa and poolid.
            var resp = await _http
                .GetAsync($"api/poolcif/versiones-pool?codempresa={codempresa}&poolid={poolid}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifPoolDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifPoolDto>>().ConfigureAwait(false)
                   ?? new List<PcifPoolDto>();
        }

        // === Drivers ===

        public async Task<int> GuardarDriver(PcifDriverDto dto)
        {
            var resp = await _http.PostAsJsonAsync("api/poolcif/guardar-driver", dto).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PcifDriverDto>> ObtenerDrivers(int codempresa)
        {
            var resp = await _http
                .GetAsync($"api/poolcif/drivers?codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifDriverDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifDriverDto>>().ConfigureAwait(false)
                   ?? new List<PcifDriverDto>();
        }

        public async Task<int> GuardarDestinosAjuste(int codempresa, List<PcifDestinoAjusteDto> destinos)
        {
            // A null destinos argument is posted as an empty JSON array [], so the server always
            // receives a list rather than a null body.
            var resp = await _http
                .PostAsJsonAsync($"api/poolcif/guardar-destinos-ajuste?codempresa={codempresa}",
                    destinos ?? new List<PcifDestinoAjusteDto>())
                .ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PcifDestinoAjusteDto>> ObtenerDestinosAjuste(int codempresa)
        {
            var resp = await _http
                .GetAsync($"api/poolcif/destinos-ajuste?codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifDestinoAjusteDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifDestinoAjusteDto>>().ConfigureAwait(false)
                   ?? new List<PcifDestinoAjusteDto>();
        }

        // === Periodos ===

        public async Task<int> GuardarPeriodo(PcifPeriodoDto dto)
        {
            var resp = await _http.PostAsJsonAsync("api/poolcif/guardar-periodo", dto).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PcifPeriodoDto>> ObtenerPeriodos(int codempresa, int anio, int mes)
        {
            // anio and mes are passed unchecked. An out-of-range month is left to the server, and
            // if it answers 400 the caller simply gets an empty list.
            var resp = await _http
                .GetAsync($"api/poolcif/periodos?codempresa={codempresa}&anio={anio}&mes={mes}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifPeriodoDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifPeriodoDto>>().ConfigureAwait(false)
                   ?? new List<PcifPeriodoDto>();
        }

        // === Plan / Aprobar / Liquidar v2 ===

        public async Task<long> GuardarPlanBorrador(PcifPlanInputDto dto)
        {
            // Plan versions use long identifiers, unlike the int results of the pool, driver and
            // period saves.
            var resp = await _http.PostAsJsonAsync("api/poolcif/guardar-plan-borrador", dto).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            return await resp.Content.ReadFromJsonAsync<long>().ConfigureAwait(false);
        }

        public async Task<List<PcifPlanDto>> ObtenerPlanes(int codempresa, int anio, int mes)
        {
            var resp = await _http
                .GetAsync($"api/poolcif/planes?codempresa={codempresa}&anio={anio}&mes={mes}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifPlanDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifPlanDto>>().ConfigureAwait(false)
                   ?? new List<PcifPlanDto>();
        }

        public async Task<bool> AprobarPlan(int codempresa, long planversionid, string usuario)
        {
            // Only usuario is escaped because it is the only free-text value. A null user is sent
            // as an empty usuario= parameter.
            var url = $"api/poolcif/aprobar-plan?codempresa={codempresa}&planversionid={planversionid}"
                      + "&usuario=" + System.Uri.EscapeDataString(usuario ?? "");
            // Null content sends the POST with no body, because every input is already in the
            // query string.
            var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            // A non-success status has already thrown, so a false result here comes from the
            // server's answer, not from a transport failure.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<PcifPlanDetalleDto>> ObtenerConciliacion(int codempresa, long planversionid)
        {
            var resp = await _http
                .GetAsync($"api/poolcif/conciliacion?codempresa={codempresa}&planversionid={planversionid}")
                .ConfigureAwait(false);
            // If the server answers 404 for a planversionid, the caller sees an empty
            // reconciliation rather than an error.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifPlanDetalleDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifPlanDetalleDto>>().ConfigureAwait(false)
                   ?? new List<PcifPlanDetalleDto>();
        }

        public async Task<PcifLiquidacionDto> LiquidarPlan(int codempresa, int anio, int mes, string usuario)
        {
            var url = $"api/poolcif/liquidar-plan?codempresa={codempresa}&anio={anio}&mes={mes}"
                      + "&usuario=" + System.Uri.EscapeDataString(usuario ?? "");
            var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            // This can return null if the server answers success with a JSON null body, because
            // unlike the list reads there is no fallback here.
            return await resp.Content.ReadFromJsonAsync<PcifLiquidacionDto>().ConfigureAwait(false);
        }

        public async Task<PcifNominaPeriodoDto> ImportarNomina(int codempresa, int anio, int mes, string usuario)
        {
            var url = $"api/poolcif/importar-nomina?codempresa={codempresa}&anio={anio}&mes={mes}"
                      + "&usuario=" + System.Uri.EscapeDataString(usuario ?? "");
            // Unlike every other request in this class, this one goes through the HttpClient
            // returned by HttpFactory.GuardadoPara(_http) rather than through _http itself.
            var resp = await HttpFactory.GuardadoPara(_http).PostAsync(url, null).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new System.InvalidOperationException(
                    await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            return await resp.Content.ReadFromJsonAsync<PcifNominaPeriodoDto>().ConfigureAwait(false);
        }

        public async Task<List<PcifNominaConciliacionDto>> ObtenerConciliacionNomina(int codempresa, int anio, int mes)
        {
            var resp = await _http
                .GetAsync($"api/poolcif/conciliacion-nomina?codempresa={codempresa}&anio={anio}&mes={mes}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<PcifNominaConciliacionDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PcifNominaConciliacionDto>>().ConfigureAwait(false)
                   ?? new List<PcifNominaConciliacionDto>();
        }
    }
}
