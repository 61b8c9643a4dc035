/*
 * Turns each call of the plan-account load service into an HTTP request on the
 * api/carga-plan-contable routes. The company code goes in the query string, and input DTOs go as
 * a JSON body. Table reads go through GetTabla, which returns an empty table on 404 or 400. Upsert
 * and ensure calls go through Post, which raises InvalidOperationException carrying the server's
 * error detail. The count, repair, enrich and load methods throw HttpRequestException on any
 * failure status, and all requests share one HttpClient.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del Api del Asistente de Carga del Plan Contable.
    /// </summary>
    public class CargaPlanContableApiClient : ICargaPlanContableService
    {
        /// <summary>
        /// This class never disposes the client. The relative paths below resolve against its
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared client from HttpFactory.Instance, so every instance built this way sends
        /// through the same connection pool and base address.
        /// </summary>
        public CargaPlanContableApiClient() : this(HttpFactory.Instance) { }

        public CargaPlanContableApiClient(HttpClient http)
        {
            // Rejecting null here makes a bad wiring fail at construction instead of at the first
            // request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// The int is written straight into the query, so codempresa 15 gives
        /// cuentas-hoja-lookup?codempresa=15. The nine methods below build their routes the same
        /// way.
        /// </summary>
        public Task<GalvefenTablaDto> CuentasHojaParaLookup(int codempresa)
            => GetTabla($"api/carga-plan-contable/cuentas-hoja-lookup?codempresa={codempresa}");

        public Task<GalvefenTablaDto> BancosParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/bancos?codempresa={codempresa}");

        public Task<GalvefenTablaDto> CajasParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/cajas?codempresa={codempresa}");

        public Task<GalvefenTablaDto> DocumentosParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/documentos?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ImpuestosParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/impuestos?codempresa={codempresa}");

        public Task<GalvefenTablaDto> TipoAjusteParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/tipo-ajuste?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ConceptosRetencionParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/conceptos-retencion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> TipoArticuloParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/tipo-articulo?codempresa={codempresa}");

        public Task<GalvefenTablaDto> CuentasGeneralesParaParametrizar(int codempresa)
            => GetTabla($"api/carga-plan-contable/cuentas-generales?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ResumenParametrizacion(int codempresa)
            => GetTabla($"api/carga-plan-contable/resumen?codempresa={codempresa}");

        /// <summary>
        /// Unlike GetTabla, a 404 here throws rather than yielding a default. The body must be a
        /// JSON number: with System.Text.Json a JSON null cannot become an int and throws
        /// JsonException.
        /// </summary>
        public async Task<int> ContarTipoPatVacios(int codempresa)
        {
            using (var resp = await _http
                .GetAsync($"api/carga-plan-contable/contar-tipo-pat-vacios?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                // Checked before reading, so an error page is never parsed as the count.
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<int> ContarMovimientosContables(int codempresa)
        {
            using (var resp = await _http
                .GetAsync($"api/carga-plan-contable/contar-movimientos-contables?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// On success no response body is read, so callers learn only that the write was accepted.
        /// The remaining upsert and ensure methods follow the same pattern.
        /// </summary>
        public Task UpsertBancoCuenta(CargaPlanUpsertBancoCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-banco-cuenta", input);

        public Task UpsertCajaCuenta(CargaPlanUpsertCajaCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-caja-cuenta", input);

        public Task UpsertDocumentoCuenta(CargaPlanUpsertDocumentoCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-documento-cuenta", input);

        public Task UpsertImpuestoCuenta(CargaPlanUpsertImpuestoCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-impuesto-cuenta", input);

        public Task UpsertTipoAjusteCuenta(CargaPlanUpsertTipoAjusteCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-tipo-ajuste-cuenta", input);

        public Task UpsertConceptoRetencionCuenta(CargaPlanUpsertConceptoRetencionCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-concepto-retencion-cuenta", input);

        public Task UpsertTipoArticuloCuenta(CargaPlanUpsertTipoArticuloCuentaInputDto input)
            => Post("api/carga-plan-contable/upsert-tipo-articulo-cuenta", input);

        public Task EnsureCuentasGenerales(CargaPlanEnsureCuentasGeneralesInputDto input)
            => Post("api/carga-plan-contable/ensure-cuentas-generales", input);

        public async Task<CargaPlanReparacionDto> RepararTipoPatVacios(int codempresa)
        {
            // Passing null content sends a POST with no body. The company travels only in the
            // query string.
            using (var resp = await _http
                .PostAsync($"api/carga-plan-contable/reparar-tipo-pat-vacios?codempresa={codempresa}", null)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A literal JSON null body falls back to a fresh DTO, so callers never receive
                // null.
                return await resp.Content.ReadFromJsonAsync<CargaPlanReparacionDto>().ConfigureAwait(false)
                       ?? new CargaPlanReparacionDto();
            }
        }

        public async Task<CargaPlanEnriquecerResultDto> EnriquecerConInferencia(CargaPlanEnriquecerInputDto input)
        {
            using (var resp = await _http
                .PostAsJsonAsync("api/carga-plan-contable/enriquecer-con-inferencia", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CargaPlanEnriquecerResultDto>().ConfigureAwait(false)
                       ?? new CargaPlanEnriquecerResultDto();
            }
        }

        /// <summary>
        /// CargarPlan and CargarPlanEnriquecido send the same input type and expect the same result
        /// type. They differ only in the route they call.
        /// </summary>
        public async Task<CargaPlanResultadoDto> CargarPlan(CargaPlanContableAtomicoInputDto input)
        {
            using (var resp = await _http
                .PostAsJsonAsync("api/carga-plan-contable/cargar-plan", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CargaPlanResultadoDto>().ConfigureAwait(false)
                       ?? new CargaPlanResultadoDto();
            }
        }

        public async Task<CargaPlanResultadoDto> CargarPlanEnriquecido(CargaPlanContableAtomicoInputDto input)
        {
            using (var resp = await _http
                .PostAsJsonAsync("api/carga-plan-contable/cargar-plan-enriquecido", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CargaPlanResultadoDto>().ConfigureAwait(false)
                       ?? new CargaPlanResultadoDto();
            }
        }

        private async Task<GalvefenTablaDto> GetTabla(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // Both 404 and 400 map to an empty table, so a caller sees the same result for a
                // rejected request as for an empty list. Other failures, such as 500, still reach
                // EnsureSuccessStatusCode and throw.
                if (resp.StatusCode == HttpStatusCode.NotFound ||
                    resp.StatusCode == HttpStatusCode.BadRequest)
                    return new GalvefenTablaDto();
                resp.EnsureSuccessStatusCode();
                // Also covers a JSON null body, so every route through GetTabla returns a non-null
                // table.
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        private async Task Post<T>(string url, T body)
        {
            // PostAsJsonAsync serializes body by the declared type T, so properties that exist
            // only on a derived runtime type are not sent.
            using (var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false))
            {
                // The error detail is read inside the using block because the response content is
                // disposed when the block exits. Any non-2xx status, including 404, becomes an
                // InvalidOperationException whose message is that detail.
                if (!resp.IsSuccessStatusCode)
                    throw new InvalidOperationException(
                        await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            }
        }
    }
}
