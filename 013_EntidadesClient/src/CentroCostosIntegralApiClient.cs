/*
 * Wraps the "api/cci" HTTP endpoints for cost centers, their rules, per-company modes,
 * distributions and periods behind ICentroCostosIntegralService. Reads are GET requests whose
 * query strings are built from the arguments. Writes POST a JSON body and pass a GUID key to
 * IdempotencyKeyHelper.Apply, storing that key back on the input DTO. Each response is disposed
 * after use and non-success codes throw through EnsureSuccessStatusCode, except a few lookups that
 * turn a 404 into false or null. The distribution and period writes share PostEscritura, while the
 * cost-center, rule and mode writes repeat the same steps inline.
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
    public sealed class CentroCostosIntegralApiClient : ICentroCostosIntegralService
    {
        /// <summary>
        /// Shared client for every call. Paths such as "api/cci/centros" are relative, so they
        /// resolve against this client's BaseAddress.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Falls back to the shared HttpFactory.Instance client.
        /// </summary>
        public CentroCostosIntegralApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public CentroCostosIntegralApiClient(System.Net.Http.HttpClient http)
        {
            // A null client is rejected here at construction rather than failing on the first
            // request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<bool> Disponible()
        {
            using (var response = await _http.GetAsync("api/cci/disponible").ConfigureAwait(false))
            {
                // A 404 is reported as false instead of throwing; any other failure still throws
                // on the next line.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return false;
                }

                response.EnsureSuccessStatusCode();
                // The body is read as a JSON boolean, so a 200 with "true" yields true.
                return await response.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<List<CentroCostosIntegralDto>> ObtenerTodos(int codempresa, bool soloactivos)
        {
            // bool.ToString gives "True" or "False", and lowering it sends soloactivos=false. A
            // codempresa of 7 is sent as codempresa=7.
            using (var response = await _http.GetAsync(
                $"api/cci/centros?codempresa={codempresa}&soloactivos={soloactivos.ToString().ToLowerInvariant()}").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so callers always get a list back on
                // success.
                return await response.Content.ReadFromJsonAsync<List<CentroCostosIntegralDto>>().ConfigureAwait(false)
                    ?? new List<CentroCostosIntegralDto>();
            }
        }

        /// <summary>
        /// Returns null both on a 404 and when a 200 body is JSON null.
        /// </summary>
        public async Task<CentroCostosIntegralDto> Top1(int idcci, int codempresa)
        {
            using (var response = await _http.GetAsync($"api/cci/centro?idcci={idcci}&codempresa={codempresa}").ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CentroCostosIntegralDto>().ConfigureAwait(false);
            }
        }

        public async Task<CentroCostosIntegralDto> Top1Codigo(string codcentrocostos, int codempresa)
        {
            // The code is escaped so characters such as '&' or spaces cannot split the query:
            // "A&B" is sent as "A%26B". A null code is sent as an empty value.
            using (var response = await _http.GetAsync(
                $"api/cci/centro-por-codigo?codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CentroCostosIntegralDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Null input throws before any request is made.
        /// </summary>
        public async Task<CentroCostosIntegralDto> Guardar(CentroCostosIntegralWriteDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            // Guid.TryParse fails on null, empty or non-GUID text, so such a key is replaced. A
            // valid GUID already on the DTO is kept, so resending the same object carries the same
            // key.
            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                // The new key is written onto the caller's DTO, not just the request, so the
                // caller can see it and reuse it.
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/cci/centro/guardar"))
            {
                // Content is built after the key is fixed, so the serialized DTO holds the final
                // key value.
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    // Any non-2xx status throws HttpRequestException. Otherwise the server's JSON
                    // is returned as-is, which may be null.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadFromJsonAsync<CentroCostosIntegralDto>().ConfigureAwait(false);
                }
            }
        }

        public async Task<CentroCostosIntegralDto> Inactivar(CciCentroInactivarDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/cci/centro/inactivar"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadFromJsonAsync<CentroCostosIntegralDto>().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// No null check and no idempotency key here: the input goes straight out as JSON through
        /// PostAsJsonAsync.
        /// </summary>
        public async Task<CciResolverResultDto> Resolver(CciResolverInputDto input)
        {
            using (var response = await _http.PostAsJsonAsync("api/cci/resolver", input).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CciResolverResultDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same direct post as Resolver, with no key handling.
        /// </summary>
        public async Task<CciAuditoriaDto> Auditar(CciAuditoriaInputDto input)
        {
            using (var response = await _http.PostAsJsonAsync("api/cci/auditar", input).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CciAuditoriaDto>().ConfigureAwait(false);
            }
        }

        public async Task<CciReglaCatalogosDto> ObtenerCatalogosReglas()
        {
            using (var response = await _http.GetAsync("api/cci/reglas/catalogos").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // A null body becomes a new catalogs object rather than null.
                return await response.Content.ReadFromJsonAsync<CciReglaCatalogosDto>().ConfigureAwait(false)
                    ?? new CciReglaCatalogosDto();
            }
        }

        /// <summary>
        /// Uses the same lowercase boolean query form as ObtenerTodos, e.g. incluirInactivas=true.
        /// </summary>
        public async Task<List<CciReglaDto>> ObtenerReglas(int codempresa, bool incluirInactivas)
        {
            using (var response = await _http.GetAsync(
                $"api/cci/reglas?codempresa={codempresa}&incluirInactivas={incluirInactivas.ToString().ToLowerInvariant()}")
                .ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<List<CciReglaDto>>().ConfigureAwait(false)
                    ?? new List<CciReglaDto>();
            }
        }

        /// <summary>
        /// Same key handling as Guardar. Null input throws, and an invalid key is replaced and
        /// written back to the DTO before the POST is sent.
        /// </summary>
        public async Task<CciReglaDto> GuardarRegla(CciReglaWriteDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/cci/reglas/guardar"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadFromJsonAsync<CciReglaDto>().ConfigureAwait(false);
                }
            }
        }

        public async Task<CciReglaDto> InactivarRegla(CciReglaInactivarDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/cci/reglas/inactivar"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadFromJsonAsync<CciReglaDto>().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// A null body yields an empty modes object.
        /// </summary>
        public async Task<CciModosEmpresaDto> ObtenerModos(int codempresa)
        {
            using (var response = await _http.GetAsync($"api/cci/modos?codempresa={codempresa}").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CciModosEmpresaDto>().ConfigureAwait(false)
                    ?? new CciModosEmpresaDto();
            }
        }

        /// <summary>
        /// Follows the same null check, key replacement and POST steps as the other inline writes.
        /// </summary>
        public async Task<CciModoOrigenDto> GuardarModo(CciModoOrigenWriteDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/cci/modos/guardar"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadFromJsonAsync<CciModoOrigenDto>().ConfigureAwait(false);
                }
            }
        }

        public async Task<List<CciDistribucionCandidatoDto>> ObtenerCandidatosDistribucion(int codempresa, DateTime desde, DateTime hasta)
        {
            // FormattableString.Invariant formats the numbers and the "yyyy-MM-dd" dates with the
            // invariant culture. The query is therefore the same whatever the machine's culture,
            // and the time of day is dropped.
            var url = FormattableString.Invariant($"api/cci/distribuciones/candidatos?codempresa={codempresa}&desde={desde:yyyy-MM-dd}&hasta={hasta:yyyy-MM-dd}");
            using (var response = await _http.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<List<CciDistribucionCandidatoDto>>().ConfigureAwait(false)
                    ?? new List<CciDistribucionCandidatoDto>();
            }
        }

        public async Task<List<CciDistribucionDto>> ObtenerDistribuciones(int codempresa)
        {
            using (var response = await _http.GetAsync($"api/cci/distribuciones?codempresa={codempresa}").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<List<CciDistribucionDto>>().ConfigureAwait(false)
                    ?? new List<CciDistribucionDto>();
            }
        }

        /// <summary>
        /// Passes its key through two lambdas so that PostEscritura can read and replace it on this
        /// DTO type.
        /// </summary>
        public Task<CciDistribucionDto> GuardarDistribucion(CciDistribucionGuardarDto input)
        {
            return PostEscritura<CciDistribucionGuardarDto, CciDistribucionDto>(
                "api/cci/distribuciones/guardar", input, () => input.IdempotencyKey, v => input.IdempotencyKey = v);
        }

        public Task<CciDistribucionDto> AplicarDistribucion(CciDistribucionAccionDto input)
        {
            return PostEscritura<CciDistribucionAccionDto, CciDistribucionDto>(
                "api/cci/distribuciones/aplicar", input, () => input.IdempotencyKey, v => input.IdempotencyKey = v);
        }

        public Task<CciDistribucionDto> ReversarDistribucion(CciDistribucionAccionDto input)
        {
            return PostEscritura<CciDistribucionAccionDto, CciDistribucionDto>(
                "api/cci/distribuciones/reversar", input, () => input.IdempotencyKey, v => input.IdempotencyKey = v);
        }

        /// <summary>
        /// Shared write path for the distribution and period actions. It checks the input, ensures
        /// a GUID key, posts the JSON with the key applied, requires success and deserializes
        /// TResult.
        /// </summary>
        private async Task<TResult> PostEscritura<TInput, TResult>(string url, TInput input, Func<string> getKey, Action<string> setKey)
        {
            // This check runs before getKey. The lambdas dereference input and would otherwise
            // throw NullReferenceException.
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            var key = getKey();
            if (!Guid.TryParse(key, out _))
            {
                key = IdempotencyKeyHelper.NewKey();
                // setKey writes the generated key back onto the caller's DTO, matching what the
                // inline write methods do.
                setKey(key);
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, key);
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    // TResult comes back null when the body is JSON null; unlike the list reads,
                    // there is no empty fallback here.
                    return await response.Content.ReadFromJsonAsync<TResult>().ConfigureAwait(false);
                }
            }
        }

        public async Task<List<CciPeriodoDto>> ObtenerPeriodosCci(int codempresa, int anio)
        {
            using (var response = await _http.GetAsync($"api/cci/periodos?codempresa={codempresa}&anio={anio}").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<List<CciPeriodoDto>>().ConfigureAwait(false)
                    ?? new List<CciPeriodoDto>();
            }
        }

        /// <summary>
        /// A null body yields an empty report object.
        /// </summary>
        public async Task<CciReportePeriodoDto> ObtenerReportePeriodoCci(int codempresa, int anio, int mes)
        {
            using (var response = await _http.GetAsync($"api/cci/periodos/reporte?codempresa={codempresa}&anio={anio}&mes={mes}").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CciReportePeriodoDto>().ConfigureAwait(false)
                    ?? new CciReportePeriodoDto();
            }
        }

        /// <summary>
        /// Open, close and reopen differ only in URL. All three go through PostPeriodo and return
        /// the period.
        /// </summary>
        public Task<CciPeriodoDto> AbrirPeriodoCci(CciPeriodoAccionDto input)
        {
            return PostPeriodo("api/cci/periodos/abrir", input);
        }

        public Task<CciPeriodoDto> CerrarPeriodoCci(CciPeriodoAccionDto input)
        {
            return PostPeriodo("api/cci/periodos/cerrar", input);
        }

        public Task<CciPeriodoDto> ReabrirPeriodoCci(CciPeriodoAccionDto input)
        {
            return PostPeriodo("api/cci/periodos/reabrir", input);
        }

        /// <summary>
        /// Calls PostEscritura directly because the review endpoint returns a CciCierreDto rather
        /// than a period.
        /// </summary>
        public Task<CciCierreDto> RevisarPeriodoCci(CciPeriodoAccionDto input)
        {
            return PostEscritura<CciPeriodoAccionDto, CciCierreDto>(
                "api/cci/periodos/revisar", input, () => input.IdempotencyKey, v => input.IdempotencyKey = v);
        }

        /// <summary>
        /// Fixes the result type to CciPeriodoDto for the three period-state actions.
        /// </summary>
        private Task<CciPeriodoDto> PostPeriodo(string url, CciPeriodoAccionDto input)
        {
            return PostEscritura<CciPeriodoAccionDto, CciPeriodoDto>(
                url, input, () => input.IdempotencyKey, v => input.IdempotencyKey = v);
        }
    }
}
