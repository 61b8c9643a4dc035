/*
 * Implements IMovimientoCajaService over HTTP against the api/movimiento-caja routes. Most methods
 * send one GET or POST, throw on a non-2xx status through EnsureSuccessStatusCode, and swap in an
 * empty DTO when the body is JSON null. The three atomic writes (guardar, anular, activar) take a
 * durable path instead. PrepareDurableOperation stores or fetches an operation record and writes
 * its id into the body's IdempotencyKey. EnviarDurableAsync then returns a cached confirmed answer
 * or posts the stored payload with that key and records how the response was classified.
 * ReanudarOperacionesPendientes replays the stored atomic operations of one company later, and the
 * atomic methods turn failures into result DTOs instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP contra /api/movimiento-caja.
    /// </summary>
    public class MovimientoCajaApiClient : IMovimientoCajaService
    {
        /// <summary>
        /// Web defaults (camelCase names, case-insensitive reads) are used both to serialize
        /// persisted payloads and to read them back and parse responses, so a replayed snapshot
        /// deserializes the same way it was written.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new(JsonSerializerDefaults.Web);
        /// <summary>
        /// Route value carried by child attachment records in the store; AdjuntosHijosPreparados
        /// counts only records with this route.
        /// </summary>
        private const string RutaHijoAdjuntoMovimientoCaja = "local/movimiento-caja/adjunto";
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by EnviarDurableAsync for the atomic posts; the default constructor supplies
        /// HttpFactory.LongInstance here, while the other constructors may pass the same client as
        /// _http.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Built over the same store as _durableOperations, so AgregarMov2 and the atomic methods
        /// write their records into one place.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Uses the shared factory clients and a fresh DurableHttpOperationStore.
        /// </summary>
        public MovimientoCajaApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// One client serves both plain calls and atomic posts.
        /// </summary>
        public MovimientoCajaApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        public MovimientoCajaApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException before any
        /// field is used.
        /// </summary>
        public MovimientoCajaApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
            _durable = new DurableHttpPostClient(_durableOperations);
        }

        /// <summary>
        /// A non-2xx status throws HttpRequestException; a body that reads as JSON null becomes an
        /// empty DTO, so callers never get null.
        /// </summary>
        public async Task<MovimientoCajaDto> Top1(int codmovimiento, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/top1?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaDto();
        }

        /// <summary>
        /// Reads a bare int, so there is no empty-DTO fallback as in the DTO reads.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-caja/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<MovimientoCajaTablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-caja/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task<MovimientoCajaTablaDto> ObtenerTodosPorCaja(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            // A null codcaja is sent as an empty value. Dates use the round-trip "o" format and
            // are escaped, so the ':' and the '+' of an offset reach the server intact instead of
            // '+' being read as a space.
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/obtener-todos-por-caja?codcaja={Uri.EscapeDataString(codcaja ?? "")}&inicio={Uri.EscapeDataString(inicio.ToString("o"))}&fin={Uri.EscapeDataString(fin.ToString("o"))}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task<MovimientoCajaTablaDto> ObtenerUnMovimiento(int codmovimiento, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/obtener-un-movimiento?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task<MovimientoCajaTablaDto> ObtenerTodosNoVinculados(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/obtener-todos-no-vinculados?codcaja={Uri.EscapeDataString(codcaja ?? "")}&inicio={Uri.EscapeDataString(inicio.ToString("o"))}&fin={Uri.EscapeDataString(fin.ToString("o"))}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        /// <summary>
        /// fecha is sent as the caller's string, not reformatted.
        /// </summary>
        public async Task<MovimientoCajaTablaDto> IngresoNoJustificado(string fecha, string sucursal, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/ingreso-no-justificado?fecha={Uri.EscapeDataString(fecha ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-caja/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task AnularMovimientoCaja(int codmovimiento, int codempresa)
        {
            // Unlike the other plain writes, which call _http directly, this post goes through the
            // client returned by HttpFactory.GuardadoPara for _http. The null content sends an
            // empty body.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/movimiento-caja/anular?codmovimiento={codmovimiento}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>Reactiva un movimiento anulado (simétrico de <see cref="AnularMovimientoCaja"/>).</summary>
        public async Task<MovimientoCajaActivarResultadoDto> ActivarMovimientoCaja(int codmovimiento, int codempresa)
        {
            // The reactivation result is read from the body; JSON null yields an empty result DTO.
            using var resp = await _http.PostAsync(
                $"api/movimiento-caja/activar?codmovimiento={codmovimiento}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaActivarResultadoDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaActivarResultadoDto();
        }

        public async Task<bool> ExisteReg(int codmovimiento, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/existe?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        // ---- WRITE contra API: Agregar / Modificar ----------------------

        public async Task Agregar(MovimientoCajaAgregarInputDto input)
        {
            // Plain POST with no durable record: a failure throws and nothing is kept for replay.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/agregar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarSp(MovimientoCajaAgregarSpInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/agregar-sp", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarSp(MovimientoCajaAgregarSpInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/modificar-sp", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarMov2(MovimientoCajaAgregarMov2InputDto input)
        {
            // The only non-atomic write handed to DurableHttpPostClient; it posts through _http,
            // not _atomicHttp, and returns no body to the caller.
            await _durable.PostAsync(_http, "api/movimiento-caja/agregar-mov2", input).ConfigureAwait(false);
        }

        public async Task<bool> VerificarMovimientoAdicionalRegistrado(int codempresa, string codcliente, decimal valor, DateTime fecha)
        {
            // valor is formatted with the invariant culture so the decimal separator is always
            // '.', e.g. 1234.5 stays "1234.5" even when the current culture writes "1234,5".
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/verificar-movimiento-adicional?codempresa={codempresa}&codcliente={Uri.EscapeDataString(codcliente ?? "")}&valor={Uri.EscapeDataString(valor.ToString(CultureInfo.InvariantCulture))}&fecha={Uri.EscapeDataString(fecha.ToString("o"))}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<MovimientoCajaTablaDto> PremiosporVendedor(int codempresa, DateTime fecha, string sucursal, string vendedor)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/premios-por-vendedor?codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha.ToString("o"))}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&vendedor={Uri.EscapeDataString(vendedor ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task Modificar(MovimientoCajaModificarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/modificar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarMov2(MovimientoCajaModificarMov2InputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/modificar-mov2", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codmovimiento, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/movimiento-caja/eliminar?codmovimiento={codmovimiento}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarArqueo(int codarqueo, int movimiento, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/movimiento-caja/actualizar-arqueo?codarqueo={codarqueo}&movimiento={movimiento}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarArqueoPorCaja(string caja, string usuario, int codarqueo, int movimiento, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/movimiento-caja/actualizar-arqueo-por-caja?caja={Uri.EscapeDataString(caja ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codarqueo={codarqueo}&movimiento={movimiento}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarComentario(MovimientoCajaActualizarComentarioInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/actualizar-comentario", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/movimiento-caja/modificar-origen?origen={Uri.EscapeDataString(origen ?? "")}&numorigen={numorigen}&codmovi={codmovi}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarDatos(MovimientoCajaModificarDatosInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/modificar-datos", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<MovimientoCajaTablaDto> ExisteCodMovimiento(DateTime fecha, string tipodoc, double monto, int codempresa)
        {
            // monto is a double formatted with the invariant culture for the same reason as valor
            // elsewhere; the fecha "o" string is escaped as in the other date queries.
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/existe-cod-movimiento?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&monto={Uri.EscapeDataString(monto.ToString(CultureInfo.InvariantCulture))}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task<MovimientoCajaTablaDto> ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/movimiento-caja/obtener-todos-origen?origen={Uri.EscapeDataString(origen ?? "")}&nroOrigen={nroOrigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaTablaDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaTablaDto();
        }

        public async Task<MovimientoCajaPaginadoResultDto> ObtenerPaginadoAsync(MovimientoCajaPaginadoInputDto input)
        {
            // A null filter is replaced by a default input so the server always receives a JSON
            // object.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-caja/obtener-paginado", input ?? new MovimientoCajaPaginadoInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoCajaPaginadoResultDto>().ConfigureAwait(false)
                   ?? new MovimientoCajaPaginadoResultDto();
        }

        /// <summary>
        /// Registers or fetches the durable record without sending anything and writes its
        /// OperationId into input.IdempotencyKey. Child attachment records can then name that id as
        /// parentOperationId before GuardarAtomico is called. Unlike GuardarAtomico, a null input
        /// throws here.
        /// </summary>
        public DurableHttpOperation PrepararGuardarDurable(MovimientoCajaGuardarAtomicoInputDto input)
        {
            input = input ?? throw new ArgumentNullException(nameof(input));
            return PrepareDurableOperation("api/movimiento-caja/guardar-atomico", input, input.IdempotencyKey, () => input.IdempotencyKey, value => input.IdempotencyKey = value);
        }

        public async Task<MovimientoCajaGuardarAtomicoResultDto> GuardarAtomico(MovimientoCajaGuardarAtomicoInputDto input)
        {
            // A null input is not rejected: an empty DTO is prepared and sent like any other.
            input = input ?? new MovimientoCajaGuardarAtomicoInputDto();
            try
            {
                // A response counts as confirmed only when it parses and its Success flag is true.
                var send = await EnviarDurableAsync<MovimientoCajaGuardarAtomicoInputDto, MovimientoCajaGuardarAtomicoResultDto>(
                    "api/movimiento-caja/guardar-atomico",
                    input,
                    input.IdempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);

                if (send.Result != null)
                {
                    // The returned key is overwritten with the stored operation's id, so the
                    // caller sees the identity that was actually sent. A 2xx body with Success
                    // false also has a non-null Result and is returned as the server wrote it.
                    send.Result.IdempotencyKey = send.OperationId;
                    return send.Result;
                }

                // Result is null when the body was empty or unparseable, e.g. a 500 with an HTML
                // page becomes "HTTP 500: Internal Server Error".
                return GuardarFailure(input.IdempotencyKey, send.StatusCode, send.ReasonPhrase);
            }
            catch (HttpRequestException ex)
            {
                // EnviarDurableAsync has already tried to record the transport failure before
                // rethrowing. If preparation succeeded, input.IdempotencyKey already holds the
                // operation id reported here.
                return GuardarFailure(input.IdempotencyKey, 0, $"Error de red: {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                return GuardarFailure(input.IdempotencyKey, 0, $"Timeout: {ex.Message}");
            }
            catch (Exception ex)
            {
                // Also catches the InvalidOperationException thrown for a key mismatch or missing
                // child attachments, and any store error.
                return GuardarFailure(input.IdempotencyKey, 0, $"Operacion durable: {ex.Message}");
            }
        }

        /// <summary>
        /// Same flow as GuardarAtomico against the anular-atomico route, with AnularFailure shaping
        /// the errors.
        /// </summary>
        public async Task<MovimientoCajaAnularAtomicoResultDto> AnularAtomico(MovimientoCajaAnularAtomicoInputDto input)
        {
            input = input ?? new MovimientoCajaAnularAtomicoInputDto();
            try
            {
                var send = await EnviarDurableAsync<MovimientoCajaAnularAtomicoInputDto, MovimientoCajaAnularAtomicoResultDto>(
                    "api/movimiento-caja/anular-atomico",
                    input,
                    input.IdempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                if (send.Result != null)
                {
                    send.Result.IdempotencyKey = send.OperationId;
                    return send.Result;
                }
                return AnularFailure(input.IdempotencyKey, send.StatusCode, send.ReasonPhrase);
            }
            catch (HttpRequestException ex)
            {
                return AnularFailure(input.IdempotencyKey, 0, $"Error de red: {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                return AnularFailure(input.IdempotencyKey, 0, $"Timeout: {ex.Message}");
            }
            catch (Exception ex)
            {
                return AnularFailure(input.IdempotencyKey, 0, $"Operacion durable: {ex.Message}");
            }
        }

        /// <summary>
        /// Reuses the anular input and result types and AnularFailure; only the route differs.
        /// </summary>
        public async Task<MovimientoCajaAnularAtomicoResultDto> ActivarAtomico(MovimientoCajaAnularAtomicoInputDto input)
        {
            input = input ?? new MovimientoCajaAnularAtomicoInputDto();
            try
            {
                var send = await EnviarDurableAsync<MovimientoCajaAnularAtomicoInputDto, MovimientoCajaAnularAtomicoResultDto>(
                    "api/movimiento-caja/activar-atomico",
                    input,
                    input.IdempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                if (send.Result != null)
                {
                    send.Result.IdempotencyKey = send.OperationId;
                    return send.Result;
                }
                return AnularFailure(input.IdempotencyKey, send.StatusCode, send.ReasonPhrase);
            }
            catch (HttpRequestException ex)
            {
                return AnularFailure(input.IdempotencyKey, 0, $"Error de red: {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                return AnularFailure(input.IdempotencyKey, 0, $"Timeout: {ex.Message}");
            }
            catch (Exception ex)
            {
                return AnularFailure(input.IdempotencyKey, 0, $"Operacion durable: {ex.Message}");
            }
        }

        /// <summary>
        /// Marca como confirmada por la UI una operacion durable cuya API ya respondio 2xx.
        /// No reenvia ni cambia la identidad de la operacion. Retorna false si la
        /// confirmacion falla.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try
            {
                // Any exception from the store is reported as false, so the UI gets no exception
                // from this call.
                return _durableOperations.MarkApplied(idempotencyKey);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reenvía las operaciones MovimientoCaja pendientes/confirmadas al arrancar.
        /// No recibe payload de la UI: usa el snapshot ya persistido. El mismo guid
        /// se reutiliza como X-Idempotency-Key, lo que permite que la API devuelva el
        /// resultado ya confirmado o aplique solo si no hubo commit previo.
        /// </summary>
        public async Task<IReadOnlyList<MovimientoCajaOperacionRecuperadaDto>> ReanudarOperacionesPendientes(int codempresa)
        {
            // Collects one report per replayed or blocked operation; operations of other companies
            // are skipped without a report.
            var recuperadas = new List<MovimientoCajaOperacionRecuperadaDto>();
            // Only Pending or Confirmed records of the three atomic routes are taken, oldest
            // CreatedAtUtc first, so replays follow the order in which they were created.
            var pendientes = _durableOperations.LoadAll()
                .Where(value => value != null
                             && (value.State == DurableHttpOperationStates.Pending || value.State == DurableHttpOperationStates.Confirmed)
                             && (value.Route == "api/movimiento-caja/guardar-atomico"
                              || value.Route == "api/movimiento-caja/anular-atomico"
                              || value.Route == "api/movimiento-caja/activar-atomico"))
                .OrderBy(value => value.CreatedAtUtc)
                .ToList();

            foreach (var operation in pendientes)
            {
                try
                {
                    if (operation.Route == "api/movimiento-caja/guardar-atomico")
                    {
                        // The stored snapshot is the payload; a record whose company differs from
                        // codempresa is skipped and left untouched in the store.
                        var input = JsonSerializer.Deserialize<MovimientoCajaGuardarAtomicoInputDto>(operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.Codempresa != codempresa)
                            continue;
                        // When DurableReenvioConsulta.NoReenviarAsync returns true, nothing is
                        // sent and the operation is reported with Success false and a message
                        // asking to check the history.
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new MovimientoCajaOperacionRecuperadaDto
                            {
                                TipoOperacion = input.EsModificacion ? "MODIFICACION" : "ALTA",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        // Passing operation.OperationId as the requested key makes
                        // PrepareDurableOperation resolve to this same record. The snapshot's body
                        // key already equals it, so the GUID mismatch check passes.
                        var send = await EnviarDurableAsync<MovimientoCajaGuardarAtomicoInputDto, MovimientoCajaGuardarAtomicoResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            value => input.IdempotencyKey = value,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        // On success the server's Error text, possibly null, is kept; otherwise
                        // the server error is used, or the HTTP reason phrase when no body parsed.
                        recuperadas.Add(new MovimientoCajaOperacionRecuperadaDto
                        {
                            TipoOperacion = input.EsModificacion ? "MODIFICACION" : "ALTA",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? send.ReasonPhrase),
                            Codmovimiento = result?.Codmovimiento ?? 0
                        });
                        continue;
                    }

                    // Given the route filter above, every record reaching this point belongs to
                    // anular-atomico or activar-atomico.
                    var inputAnular = JsonSerializer.Deserialize<MovimientoCajaAnularAtomicoInputDto>(operation.PayloadJson, DurableJsonOptions);
                    if (inputAnular == null || inputAnular.Codempresa != codempresa)
                        continue;
                    if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                    {
                        recuperadas.Add(new MovimientoCajaOperacionRecuperadaDto
                        {
                            TipoOperacion = operation.Route.EndsWith("activar-atomico", StringComparison.Ordinal) ? "ACTIVACION" : "ANULACION",
                            IdempotencyKey = operation.OperationId,
                            Success = false,
                            Error = "Sin confirmar: revise el historial antes de volver a registrar"
                        });
                        continue;
                    }
                    // Same replay as the guardar branch, keeping the original id as the
                    // idempotency key.
                    var anularSend = await EnviarDurableAsync<MovimientoCajaAnularAtomicoInputDto, MovimientoCajaAnularAtomicoResultDto>(
                        operation.Route,
                        inputAnular,
                        operation.OperationId,
                        () => inputAnular.IdempotencyKey,
                        value => inputAnular.IdempotencyKey = value,
                        value => value != null && value.Success).ConfigureAwait(false);
                    var anularResult = anularSend.Result;
                    // Codmovimiento comes from the stored input, not from the response, so it is
                    // filled even when the send failed.
                    recuperadas.Add(new MovimientoCajaOperacionRecuperadaDto
                    {
                        TipoOperacion = operation.Route.EndsWith("activar-atomico", StringComparison.Ordinal) ? "ACTIVACION" : "ANULACION",
                        IdempotencyKey = operation.OperationId,
                        Success = anularResult != null && anularResult.Success,
                        Error = anularResult?.Error ?? anularSend.ReasonPhrase,
                        Codmovimiento = inputAnular.codmovimiento,
                        NumeroReverso = anularResult?.NumeroReverso ?? 0
                    });
                }
                catch (Exception ex)
                {
                    // One failing record does not stop the loop. The type is inferred from the
                    // route suffix, and guardar records get the generic ALTA_O_MODIFICACION
                    // because their payload may not have parsed.
                    recuperadas.Add(new MovimientoCajaOperacionRecuperadaDto
                    {
                        TipoOperacion = operation.Route.EndsWith("anular-atomico", StringComparison.Ordinal) ? "ANULACION" : (operation.Route.EndsWith("activar-atomico", StringComparison.Ordinal) ? "ACTIVACION" : "ALTA_O_MODIFICACION"),
                        IdempotencyKey = operation.OperationId,
                        Success = false,
                        Error = ex.Message
                    });
                }
            }

            return recuperadas;
        }

        /// <summary>
        /// Sends one durable operation and reports status, reason and parsed body without throwing
        /// on HTTP errors. Only HttpRequestException and TaskCanceledException propagate after
        /// being recorded, along with the InvalidOperationException for missing attachments.
        /// </summary>
        private async Task<DurableSendResult<TResult>> EnviarDurableAsync<TInput, TResult>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed) where TInput : class
          where TResult : class
        {
            // Prepared outside the try, so a key mismatch or a store error propagates without a
            // transport-failure record, and the catches below always have an operation id.
            var operation = PrepareDurableOperation(endpoint, input, requestedKey, readBodyKey, writeBodyKey);
            try
            {
                // A parent save that expects attachments is not posted while fewer child records
                // exist than it expects.
                if (!AdjuntosHijosPreparados(operation, input))
                    throw new InvalidOperationException("La operacion padre no se enviara hasta persistir todos los adjuntos hijos.");

                // A Confirmed record is answered from the stored response only when it parses and
                // passes the business check. Otherwise it is posted again with the same key, which
                // lets the server return its own stored result.
                if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    try
                    {
                        var cached = JsonSerializer.Deserialize<TResult>(operation.ConfirmedResponse, DurableJsonOptions);
                        if (cached != null && isBusinessConfirmed(cached))
                        {
                            return new DurableSendResult<TResult>
                            {
                                OperationId = operation.OperationId,
                                StatusCode = operation.ResponseStatusCode ?? (int)HttpStatusCode.OK,
                                ReasonPhrase = "Respuesta confirmada recuperada del almacenamiento durable.",
                                Result = cached
                            };
                        }
                    }
                    catch (JsonException)
                    {
                        // Respuesta local dañada: se conserva y se reenvía a la API.
                    }
                }

                // The attempt is recorded before the request leaves, so a crash during the send
                // still leaves a trace in the store.
                _durableOperations.RegisterAttempt(operation.OperationId);
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route);
                // The stored PayloadJson is sent instead of a fresh serialization of input, so
                // every retry carries exactly the recorded snapshot.
                request.Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json");
                // The operation id goes into the idempotency header, the same value already
                // written into the body.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // A missing content object is treated as an empty body.
                var raw = response.Content == null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                TResult body = null;
                if (!string.IsNullOrWhiteSpace(raw))
                {
                    // Unparseable JSON leaves body null rather than failing the send.
                    try { body = JsonSerializer.Deserialize<TResult>(raw, DurableJsonOptions); }
                    catch (JsonException) { }
                }
                // Confirmed means a 2xx status, a parsed body and a passing business check.
                var businessConfirmed = response.IsSuccessStatusCode && body != null && isBusinessConfirmed(body);
                // Retryable covers 5xx, 408, 425, 429, and a 2xx without a parseable body. For
                // example, a 200 with an empty body is retryable and not confirmed, while a 400 or
                // a 200 with Success false is neither.
                var retryable = (int)response.StatusCode >= 500
                    || response.StatusCode == HttpStatusCode.RequestTimeout
                    || response.StatusCode == (HttpStatusCode)425
                    || response.StatusCode == (HttpStatusCode)429
                    || (response.IsSuccessStatusCode && body == null);
                // Status, content type, raw body and both flags are stored so later calls and
                // replays can decide without resending.
                _durableOperations.RecordResponse(operation.OperationId, (int)response.StatusCode, response.Content?.Headers?.ContentType?.ToString(), raw, businessConfirmed, retryable);
                // Returned whatever the outcome; callers turn a null Result into their own failure
                // DTOs.
                return new DurableSendResult<TResult> { OperationId = operation.OperationId, StatusCode = (int)response.StatusCode, ReasonPhrase = response.ReasonPhrase, Result = body };
            }
            catch (HttpRequestException ex)
            {
                // Recorded as best effort, then rethrown unchanged to the public method's catch.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                throw;
            }
            catch (TaskCanceledException ex)
            {
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Resolves the durable record for a payload and leaves the operation id in the body key.
        /// The hash is taken with the body key blanked, so the same payload under different keys
        /// gives the same hash.
        /// </summary>
        private DurableHttpOperation PrepareDurableOperation<TInput>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey) where TInput : class
        {
            var bodyKey = readBodyKey() ?? "";
            // The keys are rejected only when both parse as GUIDs and differ; if either is blank
            // or not a GUID, the check is skipped.
            if (!string.IsNullOrWhiteSpace(requestedKey)
                && Guid.TryParse(requestedKey, out _)
                && Guid.TryParse(bodyKey, out _)
                && !string.Equals(requestedKey, bodyKey, StringComparison.Ordinal))
                throw new InvalidOperationException("La clave solicitada no coincide con la clave del cuerpo.");
            var preview = "";
            // The key is blanked only while the hash preview is serialized; the finally block
            // restores it even when serialization throws.
            writeBodyKey("");
            try { preview = JsonSerializer.Serialize(input, DurableJsonOptions); }
            finally { writeBodyKey(bodyKey); }
            // The requested key wins; otherwise the body key is used, which may be empty.
            var operationKey = !string.IsNullOrWhiteSpace(requestedKey) ? requestedKey : bodyKey;
            var hash = DurableHttpOperationStore.ComputePayloadHash(preview);
            // The factory runs only when the store creates a record. It writes the key it receives
            // into the body first, so the persisted payload carries that key.
            var operation = _durableOperations.GetOrCreate("POST", endpoint, hash, operationKey, key =>
            {
                writeBodyKey(key);
                return JsonSerializer.Serialize(input, DurableJsonOptions);
            });
            // Whether found or created, the body ends up holding the stored operation's id.
            writeBodyKey(operation.OperationId);
            return operation;
        }

        /// <summary>
        /// Returns true unless this is a guardar payload that expects attachments and whose record
        /// is still Pending. Confirmed records are never held back by this check.
        /// </summary>
        private bool AdjuntosHijosPreparados<TInput>(DurableHttpOperation operation, TInput input) where TInput : class
        {
            if (input is not MovimientoCajaGuardarAtomicoInputDto payload
                || payload.AdjuntosDurablesEsperados <= 0
                || operation.State != DurableHttpOperationStates.Pending)
                return true;

            var persistidos = 0;
            foreach (var child in _durableOperations.LoadAll())
            {
                // Skips records of other routes, Rejected children and empty payloads.
                if (child == null || child.Route != RutaHijoAdjuntoMovimientoCaja
                    || child.State == DurableHttpOperationStates.Rejected || string.IsNullOrWhiteSpace(child.PayloadJson))
                    continue;
                try
                {
                    using var document = JsonDocument.Parse(child.PayloadJson);
                    // Both camelCase and PascalCase names are accepted, because children may be
                    // serialized with either naming.
                    if ((document.RootElement.TryGetProperty("parentOperationId", out var parent) ||
                         document.RootElement.TryGetProperty("ParentOperationId", out parent))
                        && string.Equals(parent.GetString(), operation.OperationId, StringComparison.Ordinal))
                        persistidos++;
                }
                catch (JsonException) { }
            }
            // A count at or above the expectation passes, e.g. expected 2 with 3 matching children
            // gives true, while expected 2 with 1 gives false and blocks the send.
            return persistidos >= payload.AdjuntosDurablesEsperados;
        }

        /// <summary>
        /// Store errors are swallowed so the original transport exception is the one rethrown.
        /// </summary>
        private void TryRecordTransportFailure(string operationId, string error)
        {
            try { _durableOperations.RecordTransportFailure(operationId, error); }
            catch { }
        }

        /// <summary>
        /// A positive status prefixes the text, e.g. 503 with "Service Unavailable" gives "HTTP
        /// 503: Service Unavailable" and step http_response. Status 0 keeps the detail as is and
        /// marks network_or_durable.
        /// </summary>
        private static MovimientoCajaGuardarAtomicoResultDto GuardarFailure(string key, int status, string detail)
            => new()
            {
                Success = false,
                IdempotencyKey = key,
                Error = status > 0 ? $"HTTP {status}: {detail}" : detail,
                PasoQueFallo = status > 0 ? "http_response" : "network_or_durable"
            };

        /// <summary>
        /// Same shaping as GuardarFailure for the anular and activar result type.
        /// </summary>
        private static MovimientoCajaAnularAtomicoResultDto AnularFailure(string key, int status, string detail)
            => new()
            {
                Success = false,
                IdempotencyKey = key,
                Error = status > 0 ? $"HTTP {status}: {detail}" : detail,
                PasoQueFallo = status > 0 ? "http_response" : "network_or_durable"
            };

        /// <summary>
        /// Carrier between EnviarDurableAsync and its callers; Result is null when the body was
        /// missing or unparseable.
        /// </summary>
        private sealed class DurableSendResult<TResult> where TResult : class
        {
            public string OperationId { get; set; }
            public int StatusCode { get; set; }
            public string ReasonPhrase { get; set; }
            public TResult Result { get; set; }
        }
    }
}
