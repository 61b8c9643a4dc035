/*
 * Exposes the conciliation REST endpoints as an IConciliacionBancariaService, sending each call as
 * a GET or POST to a relative route and decoding the JSON reply. Queries and the audit post go
 * through _http. The other posts go through _atomicHttp, and all of them except GuardarAvanceAsync
 * pass through the durable client, which also takes the keys handed to ConfirmarAplicacionDurable.
 * Methods differ in how they treat failures: some map 404 (and 400) to null, some substitute empty
 * defaults for a null body, and some read the body before the status so a structured error result
 * still reaches the caller. Retired routes return faulted tasks.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class ConciliacionBancariaApiClient : IConciliacionBancariaService
    {
        /// <summary>
        /// Used for every GET and for the anulación audit POST.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// Used for the state-changing posts; the constructors that take one client set it to the
        /// same instance as _http.
        /// </summary>
        private readonly System.Net.Http.HttpClient _atomicHttp;
        /// <summary>
        /// Always handed _atomicHttp as its client, and also receives the keys passed to
        /// ConfirmarAplicacionDurable.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// The default wiring takes HttpFactory.Instance for reads, HttpFactory.LongInstance for
        /// the atomic posts, and a new durable client.
        /// </summary>
        public ConciliacionBancariaApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient())
        {
        }

        /// <summary>
        /// With one client, reads and atomic posts share it, so any timeout or base address set on
        /// it applies to both kinds of call.
        /// </summary>
        public ConciliacionBancariaApiClient(System.Net.Http.HttpClient http)
            : this(http, http, new DurableHttpPostClient())
        {
        }

        public ConciliacionBancariaApiClient(System.Net.Http.HttpClient http, DurableHttpPostClient durable)
            : this(http, http, durable)
        {
        }

        /// <summary>
        /// Fails fast on a null dependency so no method later hits a null reference on its first
        /// request.
        /// </summary>
        public ConciliacionBancariaApiClient(System.Net.Http.HttpClient http, System.Net.Http.HttpClient atomicHttp, DurableHttpPostClient durable)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? throw new ArgumentNullException(nameof(durable));
        }

        // ==================================================================
        // Consultas de estado
        // ==================================================================

        public async Task<ConciliacionBancariaDto> Top1(int codconciliacion, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/top1?codconciliacion={codconciliacion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // A 404 and a 400 both come back as null, so a rejected key pair and a missing row
                // look the same to the caller; any other non-success status throws from
                // EnsureSuccessStatusCode.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                {
                    return null;
                }
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ConciliacionBancariaDto>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteReg(int codconciliacion, int codempresa)
        {
            // Unlike Top1, a 404 here throws; only a success reply is decoded to a bool.
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/existe?codconciliacion={codconciliacion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/cant-reg?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<ConciliacionPeriodoConciliableDto> ObtenerPeriodoConciliableAsync(int codempresa, string codctabco, int anio, int mes)
        {
            // codctabco is escaped so a value such as "01 A&B" becomes "01%20A%26B" and cannot
            // split the query string; null is sent as an empty parameter.
            using (var resp = await _http.GetAsync(
                $"api/conciliacion-bancaria/periodo-conciliable?codempresa={codempresa}&codctabco={Uri.EscapeDataString(codctabco ?? "")}&anio={anio}&mes={mes}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<ConciliacionPeriodoConciliableDto>().ConfigureAwait(false);
                // A JSON null reply counts as permission to conciliate: the default DTO sets
                // PuedeConciliar to true, so an empty answer never blocks the period.
                return dto ?? new ConciliacionPeriodoConciliableDto { PuedeConciliar = true };
            }
        }

        // ==================================================================
        // Avance de conciliacion
        // ==================================================================

        public async Task<ConciliacionAvanceResultDto> GuardarAvanceAsync(ConciliacionAvanceInputDto input)
        {
            // A null input is replaced by an empty DTO so a body is always posted; this post goes
            // straight through _atomicHttp rather than through the durable client.
            using (var resp = await _atomicHttp.PostAsJsonAsync("api/conciliacion-bancaria/guardar-avance", input ?? new ConciliacionAvanceInputDto()).ConfigureAwait(false))
            {
                // The body is decoded before the status is checked, so a result DTO sent with an
                // error status is returned as-is, with its own Success and Mensaje.
                var dto = await resp.Content.ReadFromJsonAsync<ConciliacionAvanceResultDto>().ConfigureAwait(false);
                if (dto != null) return dto; // HTTP 422 lleva el motivo real en el cuerpo
                // Only a body that decodes to null gets here: an error status then throws, while a
                // success status yields a failed result carrying a message.
                resp.EnsureSuccessStatusCode();
                return new ConciliacionAvanceResultDto { Success = false, Mensaje = "El servidor no devolvio respuesta." };
            }
        }

        public async Task<ConciliacionTardiosResultDto> ObtenerMovimientosTardiosAsync(int codempresa, int codconciliacion)
        {
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/movimientos-tardios?codempresa={codempresa}&codconciliacion={codconciliacion}").ConfigureAwait(false))
            {
                // Same body-first handling as GuardarAvanceAsync: a decoded DTO wins over the
                // status code.
                var dto = await resp.Content.ReadFromJsonAsync<ConciliacionTardiosResultDto>().ConfigureAwait(false);
                if (dto != null) return dto;
                resp.EnsureSuccessStatusCode();
                return new ConciliacionTardiosResultDto { Success = false, Mensaje = "El servidor no devolvio respuesta." };
            }
        }

        public async Task<ConciliacionBancariaReporteFechasResultDto> ReporteConciliacionFechas(int codempresa, string codcuenta, int mes, int anio)
        {
            using (var resp = await _http.GetAsync(
                $"api/conciliacion-bancaria/reporte-conciliacion-fechas?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&mes={mes}&anio={anio}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A null body becomes an empty report DTO, so after a success status the caller
                // gets an object, not null.
                return await resp.Content.ReadFromJsonAsync<ConciliacionBancariaReporteFechasResultDto>().ConfigureAwait(false)
                       ?? new ConciliacionBancariaReporteFechasResultDto();
            }
        }

        public async Task<ConciliacionIdentidadCuentaUsaDto> ObtenerIdentidadCuentaUsaAsync(int codempresa, string codcuenta)
        {
            using (var resp = await _http.GetAsync(
                $"api/conciliacion-bancaria/identidad-cuenta-usa?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}")
                .ConfigureAwait(false))
            {
                // Only 404 maps to null here; a 400, which Top1 turns into null, throws instead.
                if (resp.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ConciliacionIdentidadCuentaUsaDto>().ConfigureAwait(false);
            }
        }

        public async Task<ConciliacionBancariaTablasResultDto> ObtenerHuerfanosConciliacion(int codempresa, string codcuenta, int mes, int anio)
        {
            using (var resp = await _http.GetAsync(
                $"api/conciliacion-bancaria/obtener-huerfanos?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&mes={mes}&anio={anio}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ConciliacionBancariaTablasResultDto>().ConfigureAwait(false)
                       ?? new ConciliacionBancariaTablasResultDto();
            }
        }

        public async Task<ConcSimpleResultDto> VincularAsientoAMovimiento(ConciliacionBancariaVincularInputDto input)
        {
            input = input ?? new ConciliacionBancariaVincularInputDto();
            // The durable client gets _atomicHttp, the route, the body and the statuses 400, 404,
            // 409 and 422; every durable call in this class passes that same list.
            var result = await _durable
                .PostForResultAsync<ConcSimpleResultDto>(_atomicHttp, "api/conciliacion-bancaria/vincular-asiento", input, new[] { 400, 404, 409, 422 })
                .ConfigureAwait(false);
            // The request's key is written onto the result so the caller holds the key that
            // ConfirmarAplicacionDurable accepts; any key the server sent back is overwritten.
            result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ConcSimpleResultDto> AnularAsiento(ConciliacionBancariaAnularInputDto input)
        {
            // Same pattern as VincularAsientoAMovimiento: a null input is replaced, and the key is
            // copied from the request onto the result.
            input = input ?? new ConciliacionBancariaAnularInputDto();
            var result = await _durable
                .PostForResultAsync<ConcSimpleResultDto>(_atomicHttp, "api/conciliacion-bancaria/anular-asiento", input, new[] { 400, 404, 409, 422 })
                .ConfigureAwait(false);
            result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        // ==================================================================
        // Transacciones pesadas (con recibo)
        // ==================================================================

        public async Task<ConciliacionGuardarResultDto> GuardarConciliacionAtomicoAsync(ConciliacionGuardarInputDto input)
        {
            // Uses the confirmed variant with an extra argument of 1; unlike the
            // ConcSimpleResultDto methods, the request's key is not copied onto the result.
            return await _durable.PostForConfirmedResultAsync<ConciliacionGuardarResultDto>(
                _atomicHttp,
                "api/conciliacion-bancaria/guardar-atomico",
                input ?? new ConciliacionGuardarInputDto(),
                1,
                new[] { 400, 404, 409, 422 }).ConfigureAwait(false);
        }

        public async Task<ConciliacionEstadoResultDto> RegistrarEvidenciaPdfAsync(ConciliacionEvidenciaPdfInputDto input)
        {
            // Same confirmed post as GuardarConciliacionAtomicoAsync, but it returns an estado
            // result.
            return await _durable.PostForConfirmedResultAsync<ConciliacionEstadoResultDto>(
                _atomicHttp,
                "api/conciliacion-bancaria/registrar-evidencia-pdf",
                input ?? new ConciliacionEvidenciaPdfInputDto(),
                1,
                new[] { 400, 404, 409, 422 }).ConfigureAwait(false);
        }

        public async Task<ConciliacionEvidenciaPdfDto> ObtenerEvidenciaPdfVigenteAsync(int codempresa, int codconciliacion)
        {
            using (var resp = await _http.GetAsync(
                $"api/conciliacion-bancaria/evidencia-pdf-vigente?codempresa={codempresa}&codconciliacion={codconciliacion}")
                .ConfigureAwait(false))
            {
                // A 404 comes back as null, which callers can read as no current PDF evidence;
                // other error statuses throw.
                if (resp.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ConciliacionEvidenciaPdfDto>().ConfigureAwait(false);
            }
        }

        public async Task<ConciliacionEstadoResultDto> CambiarEstadoAsync(ConciliacionEstadoInputDto input)
        {
            // A plain durable post that, unlike the ConcSimpleResultDto methods, does not copy the
            // idempotency key back onto the result.
            return await _durable.PostForResultAsync<ConciliacionEstadoResultDto>(
                _atomicHttp,
                "api/conciliacion-bancaria/cambiar-estado",
                input ?? new ConciliacionEstadoInputDto(),
                new[] { 400, 404, 409, 422 }).ConfigureAwait(false);
        }

        public async Task<ConcSimpleResultDto> CorregirFechasFilaAtomicoAsync(ConcFechasFilaInputDto input)
        {
            // The null input is replaced so that the key copy below never dereferences null.
            input = input ?? new ConcFechasFilaInputDto();
            var result = await _durable
                .PostForResultAsync<ConcSimpleResultDto>(_atomicHttp, "api/conciliacion-bancaria/corregir-fechas-fila-atomico", input, new[] { 400, 404, 409, 422 })
                .ConfigureAwait(false);
            result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Passes the key straight to the durable client and returns its answer; no HTTP
            // request is made here.
            return _durable.MarkApplied(idempotencyKey);
        }

        public async Task<string> ObtenerCuentaActivo(string codcuenta, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/cuenta-activo?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null becomes an empty string, so after a success status callers never get
                // null.
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
            }
        }


        /// <summary>
        /// Still implements the interface member but always fails: the expression body returns a
        /// faulted task, so the NotSupportedException surfaces when the task is awaited, not at the
        /// call.
        /// </summary>
        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirFechaMovimientoBanco(int codmovimiento, DateTime fecha, int codempresa) => RutaLegacySinRecibo(nameof(CorregirFechaMovimientoBanco));

        /// <summary>
        /// Uses the generic helper because this member must return Task&lt;int&gt;.
        /// </summary>
        [Obsolete("Ruta sin recibo atomico deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task<int> CorregirFechaMovimientoCaja(string origen, int nroorigen, DateTime fecha, int codempresa) => RutaLegacySinRecibo<int>(nameof(CorregirFechaMovimientoCaja));

        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirFechaCobro(int codcobro, DateTime fecha, int codempresa) => RutaLegacySinRecibo(nameof(CorregirFechaCobro));

        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirFechaPago(int codpago, DateTime fecha, int codempresa) => RutaLegacySinRecibo(nameof(CorregirFechaPago));

        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirFechaDeposito(int codpago, DateTime fecha, int codempresa) => RutaLegacySinRecibo(nameof(CorregirFechaDeposito));

        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirFechaDocumcp(int numero, DateTime fecha, int codempresa) => RutaLegacySinRecibo(nameof(CorregirFechaDocumcp));

        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirFechaComprobante(ConciliacionBancariaCorregirFechaComprobanteInputDto input) => RutaLegacySinRecibo(nameof(CorregirFechaComprobante));

        [Obsolete("Ruta sin recibo deshabilitada. Use CorregirFechasFilaAtomicoAsync.")]
        public Task CorregirCuentaComprobante(ConciliacionBancariaCorregirCuentaComprobanteInputDto input) => RutaLegacySinRecibo(nameof(CorregirCuentaComprobante));

        // ==================================================================
        // Listados
        // ==================================================================

        public async Task<List<ConciliacionBancariaListaDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/obtener-todos?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A null body becomes an empty list so callers can enumerate without a null check.
                return await resp.Content.ReadFromJsonAsync<List<ConciliacionBancariaListaDto>>().ConfigureAwait(false)
                       ?? new List<ConciliacionBancariaListaDto>();
            }
        }

        public async Task<List<ConciliacionBancariaListaDto>> ObtenerTodosCta(int codempresa, string codctabco)
        {
            using (var resp = await _http.GetAsync($"api/conciliacion-bancaria/obtener-todos-cta?codempresa={codempresa}&codctabco={Uri.EscapeDataString(codctabco ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<ConciliacionBancariaListaDto>>().ConfigureAwait(false)
                       ?? new List<ConciliacionBancariaListaDto>();
            }
        }

        // ==================================================================
        // CRUD riesgoso
        // ==================================================================

        [Obsolete("Ruta sin recibo deshabilitada. Use GuardarConciliacionAtomicoAsync.")]
        public Task Agregar(ConciliacionBancariaDto input) => RutaLegacySinRecibo(nameof(Agregar));

        [Obsolete("Ruta sin recibo deshabilitada. Use GuardarConciliacionAtomicoAsync.")]
        public Task Modificar(ConciliacionBancariaDto input) => RutaLegacySinRecibo(nameof(Modificar));

        [Obsolete("Ruta sin recibo deshabilitada. Use el flujo formal de reapertura/guardado atomico.")]
        public Task Eliminar(int codconciliacion, int codempresa) => RutaLegacySinRecibo(nameof(Eliminar));

        /// <summary>
        /// Task.FromException builds an already-faulted task instead of throwing, so a caller that
        /// never awaits or inspects the task never sees the error.
        /// </summary>
        private static Task RutaLegacySinRecibo(string operacion)
        {
            return Task.FromException(new NotSupportedException(
                $"{operacion} fue retirada porque no devuelve un recibo atomico recuperable."));
        }

        /// <summary>
        /// Same as the non-generic helper, typed to match the members that return a value.
        /// </summary>
        private static Task<T> RutaLegacySinRecibo<T>(string operacion)
        {
            return Task.FromException<T>(new NotSupportedException(
                $"{operacion} fue retirada porque no devuelve un recibo atomico recuperable."));
        }
        // ==================================================================
        // Detector de desincronizacion
        // ==================================================================

        public async Task<ConciliacionDesincronizacionResultDto> ObtenerDesincronizacionAsync(int codempresa, string codcuenta, int anio, int mes)
        {
            // The codcuenta parameter is sent under the query name codctabco.
            string q = $"api/conciliacion-bancaria/desincronizacion?codempresa={codempresa}" +
                       $"&codctabco={Uri.EscapeDataString(codcuenta ?? "")}&anio={anio}&mes={mes}";
            using (var resp = await _http.GetAsync(q).ConfigureAwait(false))
            {
                // Body-first again: a DTO with Success false that arrives with an error status is
                // returned without throwing.
                var dto = await resp.Content.ReadFromJsonAsync<ConciliacionDesincronizacionResultDto>().ConfigureAwait(false);
                if (dto != null) return dto; // error funcional (exception legacy)
                resp.EnsureSuccessStatusCode();
                return new ConciliacionDesincronizacionResultDto { Success = false, Mensaje = "El detector no devolvio respuesta." };
            }
        }

        public async Task<AuditarAnulacionConciliadoResultDto> AuditarAnulacionConciliadoAsync(AuditarAnulacionConciliadoInputDto input)
        {
            // Posts through _http rather than _atomicHttp or the durable client, and sends input
            // as given, including null.
            using (var resp = await _http.PostAsJsonAsync("api/conciliacion-bancaria/auditar-anulacion-conciliado", input).ConfigureAwait(false))
            {
                // As in the detector above, a decoded result is returned whatever the status; the
                // status is only checked when the body decodes to null.
                var dto = await resp.Content.ReadFromJsonAsync<AuditarAnulacionConciliadoResultDto>().ConfigureAwait(false);
                if (dto != null) return dto; // error funcional (exception legacy)
                resp.EnsureSuccessStatusCode();
                return new AuditarAnulacionConciliadoResultDto { Success = false, Mensaje = "La auditoria no devolvio respuesta." };
            }
        }
    }
}
