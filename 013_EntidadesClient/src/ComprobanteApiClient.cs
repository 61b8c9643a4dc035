/*
 * Client side of the voucher (comprobante) service, which turns each IComprobanteService call into
 * a request against a REST API. Most methods send a GET or a bodiless or JSON POST on _http, throw
 * HttpRequestException on a non-success status through EnsureSuccessStatusCode, and read the JSON
 * reply. When that reply is a literal JSON null, they return a new empty DTO instead.
 * CrearDiarioManualPendiente, GuardarAsientoAtomico and EliminarAtomico go through
 * EnviarDurableAsync instead. It records each request in the DurableHttpOperationStore under an
 * operation id, reuses a stored confirmed reply, sends on _atomicHttp with that id as idempotency
 * key, and records the outcome. In those three calls, HTTP failures and transport errors come back
 * as error fields on the result rather than as exceptions. The last three public methods look up
 * or mark those store entries by the same key.
 */
using Entidades.Client.Outbox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ComprobanteApiClient : IComprobanteService
    {
        /// <summary>
        /// Client for all the plain query and command calls.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client used only by EnviarDurableAsync. The parameterless constructor gives it its own
        /// HttpFactory instance; the other constructors reuse the plain client.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Store shared by EnviarDurableAsync and the public durable helpers, so the key returned
        /// in a result can later be looked up or marked applied.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Web defaults give camelCase property names. The same options serialize the stored
        /// payloads and parse both stored and live responses, so both sides read the same shape.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions =
            new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Uses the shared HttpFactory clients and a new store object.
        /// </summary>
        public ComprobanteApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// One client serves both the plain and the durable paths.
        /// </summary>
        public ComprobanteApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        public ComprobanteApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException before
        /// anything is stored.
        /// </summary>
        public ComprobanteApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        public async Task<ComprobanteDto> Top1(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // The year goes out under the query name "ano"; every number is formatted by plain
            // interpolation.
            using var resp = await _http.GetAsync(
                $"api/comprobante/top1?numerocomprobante={numerocomprobante}&mes={mes}&ano={año}&ejercicio={ejercicio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            // The fallback only covers a body that is the JSON literal null; an empty or malformed
            // body makes ReadFromJsonAsync throw.
            return await resp.Content.ReadFromJsonAsync<ComprobanteDto>().ConfigureAwait(false) ?? new ComprobanteDto();
        }

        public async Task<ComprobanteDto> Top1ByNumero(int numerocomprobante, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/top1-by-numero?numerocomprobante={numerocomprobante}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ComprobanteDto>().ConfigureAwait(false) ?? new ComprobanteDto();
        }

        public async Task<ComprobanteDto> Top1ByOrigen(string origen, int nroorigen, int codempresa)
        {
            // A null origen is sent as an empty value. Escaping keeps characters such as '&', '='
            // or spaces from splitting the query string.
            using var resp = await _http.GetAsync(
                $"api/comprobante/top1-by-origen?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ComprobanteDto>().ConfigureAwait(false) ?? new ComprobanteDto();
        }

        public async Task<SelloTotalAsientoDto> SelloTotal(int numerocomprobante, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/sello-total?numerocomprobante={numerocomprobante}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<SelloTotalAsientoDto>().ConfigureAwait(false)
                   ?? new SelloTotalAsientoDto();
        }

        public async Task<ComprobanteEstadoEdicionDto> EstadoEdicion(int numerocomprobante, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/estado-edicion?numerocomprobante={numerocomprobante}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteEstadoEdicionDto>().ConfigureAwait(false)
                   ?? new ComprobanteEstadoEdicionDto();
        }

        public async Task<ProyeccionDiarioPendienteDto> ProyeccionDiarioPendiente(long pendienteId, int codempresa)
        {
            // The pending id is part of the path, while the company stays in the query string.
            using var resp = await _http.GetAsync(
                $"api/contabilizacion-pendiente/{pendienteId}/proyeccion-diario?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProyeccionDiarioPendienteDto>().ConfigureAwait(false)
                   ?? new ProyeccionDiarioPendienteDto();
        }

        public Task<DiarioManualPendienteResultDto> CrearDiarioManualPendiente(long pendienteId, DiarioManualPendienteInputDto input)
        {
            // A null input is replaced by an empty DTO, which then gets an operation id like any
            // other. The last delegate does nothing, so this result type never gets the operation
            // id written back; only the input's IdempotencyKey ends up holding it.
            return EnviarDurableAsync<DiarioManualPendienteInputDto, DiarioManualPendienteResultDto>(
                $"api/contabilizacion-pendiente/{pendienteId}/diario-manual",
                input ?? new DiarioManualPendienteInputDto(),
                x => x.IdempotencyKey,
                (x, id) => x.IdempotencyKey = id,
                x => x.Success,
                (x, id) => { });
        }

        public async Task<int> CantReg(int mes, int año, int ejercicio, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/comprobante/cant-reg?mes={mes}&ano={año}&ejercicio={ejercicio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            // The count is read as a bare JSON number; a null body throws here because int has no
            // fallback.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<ComprobanteTablaDto> ObtenerTodos(DateTime ini, DateTime fin, int codempresa)
        {
            // The round-trip "o" format carries fractional seconds and, for local times, an offset
            // with '+' and ':'. Unescaped, the '+' would reach the server as a space.
            using var resp = await _http
                .GetAsync($"api/comprobante/obtener-todos?ini={Uri.EscapeDataString(ini.ToString("o"))}"
                          + $"&fin={Uri.EscapeDataString(fin.ToString("o"))}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false)
                   ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> ObtenerPrimerFecha(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/comprobante/obtener-primer-fecha?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> IniciaComprobante(DateTime fecha, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/comprobante/inicia-comprobante?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<bool> ExisteReg(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/existe-reg?numerocomprobante={numerocomprobante}&mes={mes}&ano={año}&ejercicio={ejercicio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroComprobante(int mes, int año, int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/obtener-numero-comprobante?mes={mes}&ano={año}&ejercicio={ejercicio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<ComprobanteTablaDto> BuscarErrores(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/comprobante/buscar-errores?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> VerificaDescuadrePorMovimiento(int nroorigen, string origen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/verifica-descuadre-por-movimiento?nroorigen={nroorigen}&origen={Uri.EscapeDataString(origen ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> ListaDescuadre(string anio, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/comprobante/lista-descuadre?anio={Uri.EscapeDataString(anio ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> ObtenerDetalleDeDiario(int numerocomprobante, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/obtener-detalle-de-diario?numerocomprobante={numerocomprobante}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<List<ComprobanteTablaDto>> VisorDiario(int codempresa, int numerocomprobante, string fecha, string fuente)
        {
            var q = $"api/comprobante/visor-diario?codempresa={codempresa}&numerocomprobante={numerocomprobante}"
                    + $"&fecha={Uri.EscapeDataString(fecha ?? "")}&fuente={Uri.EscapeDataString(fuente ?? "")}";
            // The status is inspected before EnsureSuccessStatusCode, so these two cases reach the
            // caller as distinct exception types rather than a generic HttpRequestException.
            using var resp = await _http.GetAsync(q).ConfigureAwait(false);

            // 403 means the caller's profile may not see accounting journals.
            if (resp.StatusCode == System.Net.HttpStatusCode.Forbidden)
                throw new UnauthorizedAccessException("Su perfil no puede ver diarios contables.");
            // 404 is read as the server lacking this endpoint, not as an empty result.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
                throw new NotSupportedException("El servidor todavia no tiene el visor de diario: actualice la API.");

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ComprobanteTablaDto>>().ConfigureAwait(false)
                   ?? new List<ComprobanteTablaDto>();
        }

        public async Task Agregar(ComprobanteAgregarInputDto input)
        {
            // A null input is posted as an empty DTO rather than as a JSON null body.
            using var resp = await _http.PostAsJsonAsync("api/comprobante/agregar", input ?? new ComprobanteAgregarInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarOrigen(ComprobanteAgregarOrigenInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/comprobante/agregar-origen", input ?? new ComprobanteAgregarOrigenInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ComprobanteModificarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/comprobante/modificar", input ?? new ComprobanteModificarInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarProvision(ComprobanteModificarProvisionInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/comprobante/modificar-provision", input ?? new ComprobanteModificarProvisionInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public Task<AsientoAtomicoResultDto> GuardarAsientoAtomico(AsientoAtomicoInputDto input)
        {
            // Unlike CrearDiarioManualPendiente, the operation id is also copied into the result's
            // IdempotencyKey. The caller can pass it later to ConfirmarAplicacionDurable,
            // EstaAplicadoDurable or TryObtenerAsientoDurablePendiente.
            return EnviarDurableAsync<AsientoAtomicoInputDto, AsientoAtomicoResultDto>(
                "api/comprobante/guardar-asiento-atomico",
                input ?? new AsientoAtomicoInputDto(),
                x => x.IdempotencyKey,
                (x, id) => x.IdempotencyKey = id,
                x => x.Success,
                (x, id) => x.IdempotencyKey = id);
        }

        public async Task Eliminar(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            // A POST with no body: every argument travels in the query string, with the year again
            // named "ano".
            using var resp = await _http.PostAsync(
                $"api/comprobante/eliminar?numerocomprobante={numerocomprobante}&mes={mes}&ano={año}&ejercicio={ejercicio}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public Task<ComprobanteEliminarAtomicoResultDto> EliminarAtomico(ComprobanteEliminarAtomicoInputDto input)
        {
            // Same durable flow as GuardarAsientoAtomico; the result carries the operation id back
            // in its IdempotencyKey.
            return EnviarDurableAsync<ComprobanteEliminarAtomicoInputDto, ComprobanteEliminarAtomicoResultDto>(
                "api/comprobante/eliminar-atomico",
                input ?? new ComprobanteEliminarAtomicoInputDto(),
                x => x.IdempotencyKey,
                (x, id) => x.IdempotencyKey = id,
                x => x.Success,
                (x, id) => x.IdempotencyKey = id);
        }

        public async Task EliminarComprobanteMovimiento(int nroorigen, string origen, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/comprobante/eliminar-movimiento?nroorigen={nroorigen}&origen={Uri.EscapeDataString(origen ?? "")}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ExtirparComprobanteMovimiento(int nroorigen, string origen, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/comprobante/extirpar-movimiento?nroorigen={nroorigen}&origen={Uri.EscapeDataString(origen ?? "")}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task RestaurarComprobanteMovimiento(int nroorigen, string origen, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/comprobante/restaurar-movimiento?nroorigen={nroorigen}&origen={Uri.EscapeDataString(origen ?? "")}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarComprobanteContableMovimiento(int numerocomprobante, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/comprobante/eliminar-contable-movimiento?numerocomprobante={numerocomprobante}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task RestaurarComprobanteContableMovimiento(int numerocomprobante, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/comprobante/restaurar-contable-movimiento?numerocomprobante={numerocomprobante}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarTipo(string codtipo, int mes, int año, int ejercicio, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/comprobante/eliminar-tipo?codtipo={Uri.EscapeDataString(codtipo ?? "")}&mes={mes}&ano={año}&ejercicio={ejercicio}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<ComprobanteTablaDto> Reversar(int comprobanteAnterior, int nuevoComprobante, int codempresa, string comentario)
        {
            // The free-text comment is escaped so punctuation in it cannot break the query.
            using var resp = await _http.PostAsync(
                $"api/comprobante/reversar?comprobanteAnterior={comprobanteAnterior}&nuevoComprobante={nuevoComprobante}&codempresa={codempresa}&comentario={Uri.EscapeDataString(comentario ?? "")}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> Buscar(int codempresa, string termino, bool contiene, bool incluirOrigen)
        {
            // The booleans interpolate as "True"/"False", so the server must parse them
            // case-insensitively.
            using var resp = await _http.GetAsync(
                $"api/comprobante/buscar?codempresa={codempresa}&termino={Uri.EscapeDataString(termino ?? "")}&contiene={contiene}&incluirOrigen={incluirOrigen}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> ObtenerTodosDocumento(string origen, long nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/obtener-todos-documento?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> ObtenerUnico(string origen, long nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/obtener-unico?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<bool> TieneSoloDiariosDadosDeBaja(string origen, long nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/tiene-solo-diarios-dados-de-baja?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<ComprobanteTablaDto> ObtenerTodosCriterios(ComprobanteCriteriosFiltroDto filtro)
        {
            // Unlike the other calls, a null filter is rejected here instead of being replaced by
            // an empty DTO.
            if (filtro == null) throw new ArgumentNullException(nameof(filtro));
            using var resp = await _http.PostAsJsonAsync("api/comprobante/buscar-criterios", filtro)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public async Task<ComprobanteTablaDto> ObtenerDiariosRelacionados(string tipo, int codDoc, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/comprobante/diarios-relacionados?tipo={Uri.EscapeDataString(tipo ?? "")}&codDoc={codDoc}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComprobanteTablaDto>().ConfigureAwait(false) ?? new ComprobanteTablaDto();
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try
            {
                // Any exception from the store is swallowed, so false means either that nothing
                // was marked or that the store failed.
                return _durableOperations.MarkApplied(idempotencyKey);
            }
            catch
            {
                return false;
            }
        }

        public bool TryObtenerAsientoDurablePendiente(string idempotencyKey, out AsientoAtomicoInputDto input)
        {
            // A null key becomes empty and surrounding spaces are dropped before matching.
            var key = (idempotencyKey ?? "").Trim();
            // A new DurableHttpPostClient over the shared store is built per call to read pending
            // entries.
            var resumableClient = new DurableHttpPostClient(_durableOperations);
            // Only entries for the atomic-entry route are considered. Their stored payload has
            // IdempotencyKey set to the operation id (see the factory in EnviarDurableAsync), so
            // the key to pass is the id returned in the result. The comparison ignores case.
            return resumableClient.TryGetResumablePayload<AsientoAtomicoInputDto>(
                "api/comprobante/guardar-asiento-atomico",
                value => string.Equals(value?.IdempotencyKey, key, StringComparison.OrdinalIgnoreCase),
                out input);
        }

        public bool EstaAplicadoDurable(string idempotencyKey)
        {
            var key = (idempotencyKey ?? "").Trim();
            // Scans every stored entry and skips nulls. The id must match ignoring case, while the
            // state must equal Applied exactly. A key with no entry, or one still only Confirmed,
            // gives false.
            return _durableOperations.LoadAll().Any(item =>
                item != null &&
                string.Equals(item.OperationId, key, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(item.State, DurableHttpOperationStates.Applied, StringComparison.Ordinal));
        }

        /// <summary>
        /// Fills Error, Code and Retryable on the two atomic result types and leaves any other type
        /// untouched. An error the server already put in the parsed result wins, so nothing is
        /// overwritten when Error is set.
        /// </summary>
        private static void CompletarErrorDurable<TResult>(TResult result, string body, int status)
        {
            var asiento = result as AsientoAtomicoResultDto;
            var eliminar = result as ComprobanteEliminarAtomicoResultDto;
            var current = asiento != null ? asiento.Error : eliminar?.Error;
            if (!string.IsNullOrWhiteSpace(current))
                return;

            string message = null;
            string code = null;
            try
            {
                // A null body is parsed as "", which throws JsonException and lands in the catch
                // below.
                using var doc = JsonDocument.Parse(body ?? "");
                // A bare JSON string is taken whole as the message.
                if (doc.RootElement.ValueKind == JsonValueKind.String)
                    message = doc.RootElement.GetString();
                else if (doc.RootElement.ValueKind == JsonValueKind.Object)
                {
                    // The first non-blank string among these keys, in this order, becomes the
                    // message. Example: {"title":"Rechazado","detail":""} skips the blank detail
                    // and yields "Rechazado".
                    foreach (var key in new[] { "detail", "error", "message", "title" })
                    {
                        if (doc.RootElement.TryGetProperty(key, out var value) &&
                            value.ValueKind == JsonValueKind.String &&
                            !string.IsNullOrWhiteSpace(value.GetString()))
                        {
                            message = value.GetString();
                            break;
                        }
                    }
                    // The code is read independently of the message, and only when it is a JSON
                    // string.
                    if (doc.RootElement.TryGetProperty("code", out var codeValue) &&
                        codeValue.ValueKind == JsonValueKind.String)
                        code = codeValue.GetString();
                }
            }
            catch (JsonException)
            {
                // Status 0 marks a transport failure, where the body is the exception text, so
                // non-JSON text is used as is. For real HTTP statuses a non-JSON body such as an
                // HTML page is discarded.
                if (status == 0)
                    message = body;
            }
            // Example: a 502 with an empty body produces a message ending in "(HTTP 502).".
            if (string.IsNullOrWhiteSpace(message))
                message = "El servidor no devolvio el motivo del fallo (HTTP " + status + ").";
            if (asiento != null)
            {
                asiento.Error = message;
                // A server code already present in the parsed DTO is kept when the body supplies
                // none.
                asiento.Code = code ?? asiento.Code;
                // Only transport failures and 5xx count as retryable here; EnviarDurableAsync can
                // raise the flag afterwards for other statuses.
                asiento.Retryable = status == 0 || status >= 500;
            }
            if (eliminar != null)
            {
                eliminar.Error = message;
                eliminar.Code = code ?? eliminar.Code;
                eliminar.Retryable = status == 0 || status >= 500;
            }
        }

        /// <summary>
        /// Sends one idempotent POST through the operation store. It builds the payload, gets or
        /// creates the stored operation, reuses a confirmed stored reply, and otherwise sends the
        /// stored payload and records the outcome. The delegates let it read and write the key on
        /// the input, test the result's success flag, and write the key into the result. The input
        /// object is mutated: its key ends up as the operation id.
        /// </summary>
        private async Task<TResult> EnviarDurableAsync<TInput, TResult>(
            string route,
            TInput input,
            Func<TInput, string> readKey,
            Action<TInput, string> writeKey,
            Func<TResult, bool> isConfirmed,
            Action<TResult, string> writeResultKey)
            where TResult : class, new()
            where TInput : class
        {
            // The payload is serialized with the key blanked and then restored, so its hash
            // depends only on content and not on whatever key the caller brought.
            var requestedKey = readKey(input);
            writeKey(input, "");
            var payload = JsonSerializer.Serialize(input, DurableJsonOptions);
            writeKey(input, requestedKey);
            // The factory receives the operation id chosen by the store and returns the JSON to
            // keep for sending, with that id written into the key.
            var operation = _durableOperations.GetOrCreate(
                "POST",
                route,
                DurableHttpOperationStore.ComputePayloadHash(payload),
                requestedKey,
                operationId =>
                {
                    writeKey(input, operationId);
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // The factory may not run for an existing entry, so the input's key is set to the
            // operation id again here either way.
            writeKey(input, operation.OperationId);

            // A confirmed operation with a stored reply returns without a network call. If that
            // reply fails to parse or is not marked successful, the request is sent again.
            if (operation.State == DurableHttpOperationStates.Confirmed &&
                !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
            {
                try
                {
                    var cached = JsonSerializer.Deserialize<TResult>(operation.ConfirmedResponse, DurableJsonOptions);
                    if (cached != null && isConfirmed(cached))
                    {
                        writeResultKey(cached, operation.OperationId);
                        return cached;
                    }
                }
                catch (JsonException)
                {
                }
            }

            try
            {
                // The attempt is registered before sending, so a crash mid-request still leaves a
                // trace of it.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // Route and body come from the stored operation, not the current input, so a
                // resend repeats the exact recorded payload.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route);
                request.Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json");
                // The operation id is attached to the request as its idempotency key.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // The body is read for every status, because error replies carry the message and
                // code.
                var body = response.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : "";
                TResult parsed = null;
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try { parsed = JsonSerializer.Deserialize<TResult>(body, DurableJsonOptions); }
                    catch (JsonException) { }
                }

                // A 2xx alone is not success: the body must also parse and report success. A 200
                // with Success=false is therefore recorded as a failure.
                var success = response.IsSuccessStatusCode && parsed != null && isConfirmed(parsed);
                var statusCode = (int)response.StatusCode;
                // Server errors, 401, 408 (timeout), 425 and 429 (rate limit) count as retryable.
                var retryable = statusCode >= 500 ||
                                statusCode == 401 ||
                                statusCode == 408 ||
                                statusCode == 425 ||
                                statusCode == 429;
                // The server can add retryability through this header but cannot remove it.
                if (response.Headers.TryGetValues("X-Idempotency-Retryable", out var retryableValues))
                    retryable = retryable || retryableValues.Any(value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));
                // Every HTTP outcome is recorded before the result is built, including failures.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    body,
                    success,
                    retryable);

                // An empty or unparsable body still yields an object, so on this path the caller
                // gets a result to inspect.
                if (parsed == null)
                    parsed = new TResult();
                if (!success)
                    CompletarErrorDurable(parsed, body, statusCode);
                // CompletarErrorDurable decides Retryable only from status 0 or 5xx, and skips
                // everything when Error is already set. These lines make sure the wider rule above
                // still reaches the caller.
                if (!success && retryable && parsed is AsientoAtomicoResultDto asientoRetry)
                    asientoRetry.Retryable = true;
                if (!success && retryable && parsed is ComprobanteEliminarAtomicoResultDto eliminarRetry)
                    eliminarRetry.Retryable = true;
                writeResultKey(parsed, operation.OperationId);
                return parsed;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // The failure is recorded in the store so the operation can be inspected or resent
                // later.
                _durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                var pending = new TResult();
                // Status 0 makes the exception text the message and marks the result retryable.
                // For types other than the two atomic results nothing is filled, so a default
                // instance is returned.
                CompletarErrorDurable(pending, ex.Message, 0);
                writeResultKey(pending, operation.OperationId);
                return pending;
            }
        }
    }
}
