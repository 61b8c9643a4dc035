/*
 * Wraps the rh-movimientos HTTP endpoints behind IRhMovimientosService, turning each call into a
 * relative URL with its keys in the query string. Reads go straight to _http and deserialize JSON.
 * Every write goes through one DurableHttpPostClient built from the operation store given at
 * construction. Plain writes post on the ordinary client. The all-or-nothing save, batch and
 * state-change operations post on a second client through the confirmed-result path, with the same
 * codes 400, 409 and 422 each time. ConfirmarAplicacionDurable passes an idempotency key back to
 * that same post wrapper.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del módulo Recursos Humanos → Movimientos contra Entidades.API.
    /// GETs usan HttpClient.GetFromJsonAsync<T> (System.Net.Http.Json, .NET Framework 4.8).
    /// </summary>
    public class RhMovimientosApiClient : IRhMovimientosService
    {
        /// <summary>
        /// Client for reads and for the non-atomic posts; never null once construction finishes.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client used only by the confirmed-result posts. It is the same instance as _http
        /// whenever a caller passes a client to either of the first two constructors.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Single post wrapper for every write in this class, so all writes are recorded in the one
        /// store passed in, or in a fresh DurableHttpOperationStore when the parameterless
        /// constructor is used.
        /// </summary>
        private readonly DurableHttpPostClient _post;
        /// <summary>
        /// The batch route is an internal constant visible to the whole assembly, while every other
        /// route is an inline literal.
        /// </summary>
        internal const string RutaLoteAtomico = "api/rh-movimientos/guardar-lote-atomico";

        /// <summary>
        /// With no client, reads use HttpFactory.Instance and atomic posts use
        /// HttpFactory.LongInstance; with a client, both channels share it. Each instance built
        /// here gets its own new operation store.
        /// </summary>
        public RhMovimientosApiClient(HttpClient http = null)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Same client fallback as the parameterless constructor, but keeps the caller's operation
        /// store so several clients can record into one store.
        /// </summary>
        public RhMovimientosApiClient(HttpClient http, DurableHttpOperationStore operations)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, operations)
        {
        }

        /// <summary>
        /// This constructor has no fallbacks: a null client for either channel throws
        /// ArgumentNullException. The operations argument is handed to DurableHttpPostClient
        /// unchecked.
        /// </summary>
        public RhMovimientosApiClient(
            HttpClient http,
            HttpClient atomicHttp,
            DurableHttpOperationStore operations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _post = new DurableHttpPostClient(operations);
        }

        public async Task<RhMovimientosDto> Top1Async(int codmovimiento, int codempresa)
        {
            var resp = await _http.GetAsync(
                $"api/rh-movimientos/top1?codmovimiento={codmovimiento}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both yield null here. Any other non-success status throws in
            // EnsureSuccessStatusCode before the body is read.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhMovimientosDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            // GetFromJsonAsync throws on any non-success status, so unlike Top1Async a 404 here
            // surfaces as an exception rather than 0.
            return await _http.GetFromJsonAsync<int>(
                $"api/rh-movimientos/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>(
                $"api/rh-movimientos/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-movimientos/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<RhMovimientosPosicionDto> ObtenerPosicionAsync(int codmovimiento, int codempresa, int registrospagina)
        {
            return await _http.GetFromJsonAsync<RhMovimientosPosicionDto>(
                $"api/rh-movimientos/obtener-posicion?codmovimiento={codmovimiento}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codmovimiento, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>(
                $"api/rh-movimientos/existe?codmovimiento={codmovimiento}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExistePagoRolEmpleadoExactoAsync(int codRol, string codempleado, double valorEsperado, int codempresa)
        {
            // codempleado is escaped and a null becomes empty, e.g. "A B" is sent as "A%20B".
            // valorEsperado uses the invariant culture, so 1234.5 is sent as "1234.5" and never as
            // "1234,5" under a comma-decimal culture.
            return await _http.GetFromJsonAsync<bool>(
                $"api/rh-movimientos/existe-pago-rol-exacto?codRol={codRol}" +
                $"&codempleado={Uri.EscapeDataString(codempleado ?? "")}" +
                $"&valorEsperado={valorEsperado.ToString(CultureInfo.InvariantCulture)}" +
                $"&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarAsync(RhMovimientosAgregarInputDto input)
        {
            // Posts the input DTO as the body through the durable wrapper on the ordinary client;
            // no result is read back.
            await _post.PostAsync(_http, "api/rh-movimientos/agregar", input)
                .ConfigureAwait(false);
        }

        public async Task ModificarAsync(RhMovimientosAgregarInputDto input)
        {
            await _post.PostAsync(_http, "api/rh-movimientos/modificar", input)
                .ConfigureAwait(false);
        }

        public async Task AnularMOvAsync(int anulado, int codmovi, int codempresa)
        {
            // This overload passes only the URL, with all three values in the query string.
            await _post.PostAsync(
                _http,
                $"api/rh-movimientos/anular-mov?anulado={anulado}&codmovi={codmovi}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codmovimiento, int codempresa)
        {
            await _post.PostAsync(
                    _http,
                    $"api/rh-movimientos/eliminar?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Anulación con la misma eliminación lógica que GuardarAtomico, pero usando
        /// la misma conexión larga y el timeout operativo que Locales/Cobros/Pagos.
        /// </summary>
        public async Task AnularMovimientoAsync(int codmovimiento, int codempresa)
        {
            // Picks the client per call with HttpFactory.GuardadoPara(_http) instead of using
            // _atomicHttp. It posts with plain PostAsync rather than the confirmed-result path.
            await _post.PostAsync(
                    HttpFactory.GuardadoPara(_http),
                    $"api/rh-movimientos/anular-movimiento?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Reactiva un movimiento anulado y reconstruye sus efectos financieros en API.
        /// </summary>
        public async Task<RhMovimientosActivarResultDto> ActivarMovimientoAsync(int codmovimiento, int codempresa)
        {
            // The generic overload returns the deserialized activation result, yet still posts on
            // the ordinary client and not on _atomicHttp.
            return await _post.PostAsync<RhMovimientosActivarResultDto>(
                    _http,
                    $"api/rh-movimientos/activar-movimiento?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda un movimiento RRHH atómicamente en API (cabecera + líneas +
        /// comisiones/incentivos + finanzas/cuotas), con compensación automática y
        /// rollback dentro de la misma conexión si falla cualquier paso.
        /// </summary>
        public async Task<RhMovimientosGuardarAtomicoResultDto> GuardarAtomicoAsync(RhMovimientosGuardarAtomicoInputDto input)
        {
            // A null input is replaced by an empty DTO, so a body is always posted. The 1 and the
            // codes 400, 409 and 422 go unchanged to the confirmed-result post, the same values
            // every atomic operation here uses.
            return await _post.PostForConfirmedResultAsync<RhMovimientosGuardarAtomicoResultDto>(
                    _atomicHttp,
                    "api/rh-movimientos/guardar-atomico",
                    input ?? new RhMovimientosGuardarAtomicoInputDto(),
                    1,
                    new[] { 400, 409, 422 })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda atómicamente un lote de pagos RRHH: varias órdenes independientes
        /// bajo un único BEGIN...COMMIT. Si cualquier orden falla, ninguna queda creada.
        /// </summary>
        public async Task<RhMovimientosGuardarLoteAtomicoResultDto> GuardarLoteAtomicoAsync(RhMovimientosGuardarLoteAtomicoInputDto input)
        {
            // Same call shape as GuardarAtomicoAsync; only the route constant and the DTO types
            // differ.
            return await _post.PostForConfirmedResultAsync<RhMovimientosGuardarLoteAtomicoResultDto>(
                    _atomicHttp,
                    RutaLoteAtomico,
                    input ?? new RhMovimientosGuardarLoteAtomicoInputDto(),
                    1,
                    new[] { 400, 409, 422 })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Anula en API: cuotas, acumulado de descuento relacionado e historial,
        /// saldo acreditado por NC/reversión, movimiento padre y movimiento
        /// financiero, con rollback completo.
        /// </summary>
        public Task<RhMovimientoEstadoAtomicoResultDto> AnularAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input)
        {
            return EjecutarEstadoAtomicoAsync("api/rh-movimientos/anular-atomico", input);
        }

        /// <summary>
        /// Activa en API: reactiva padre, SP financiero y cuotas con su descuento y
        /// mantiene el acumulado del descuento en una única transacción.
        /// </summary>
        public Task<RhMovimientoEstadoAtomicoResultDto> ActivarAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input)
        {
            return EjecutarEstadoAtomicoAsync("api/rh-movimientos/activar-atomico", input);
        }

        /// <summary>
        /// Revierte en API: movimiento padre, acumulado de descuento, SP financiero,
        /// cuotas y NC de saldo cuando corresponda, con rollback completo.
        /// </summary>
        public Task<RhMovimientoEstadoAtomicoResultDto> RevertirPagoRolAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input)
        {
            return EjecutarEstadoAtomicoAsync("api/rh-movimientos/revertir-pago-rol-atomico", input);
        }

        /// <summary>
        /// Shared by the anular, activar and revertir operations, which differ only in route. All
        /// three use the same input and result DTO types and the same empty-DTO substitution for
        /// null.
        /// </summary>
        private async Task<RhMovimientoEstadoAtomicoResultDto> EjecutarEstadoAtomicoAsync(
            string route,
            RhMovimientoEstadoAtomicoInputDto input)
        {
            return await _post.PostForConfirmedResultAsync<RhMovimientoEstadoAtomicoResultDto>(
                    _atomicHttp,
                    route,
                    input ?? new RhMovimientoEstadoAtomicoInputDto(),
                    1,
                    new[] { 400, 409, 422 })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to the post wrapper's MarkApplied, so it acts on the operation store this
        /// instance was built with, and returns whatever MarkApplied reports for that key.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            return _post.MarkApplied(idempotencyKey);
        }

    }
}
