/*
 * Wraps the "api/cobro" HTTP endpoints behind ICobroService. Reads and simple writes post or get
 * once through _http and throw on non-2xx via EnsureSuccessStatusCode. Atomic adelanto,
 * standalone, nota-venta and global cobro calls go through DurableHttpOperationStore in a fixed
 * order. First the payload is hashed with its idempotency key blanked. Then GetOrCreate yields an
 * operation whose stored route and payload are posted with its OperationId as the exact
 * idempotency key, and the response is recorded with confirmed and retryable flags. A stored
 * confirmed response short-circuits the send. ReanudarAdelantosPendientes replays stored adelanto
 * operations, and ConfirmarAplicacionDurable marks one applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;
using System.Text.Json;

namespace Entidades.Client
{
    public class CobroApiClient : ICobroService
    {
        /// <summary>
        /// Client for every GET and non-durable POST; the durable send paths never use it.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client used for every durable atomic send; the convenience constructors other than the
        /// default one pass the same instance as _http.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Shared record of durable operations; all Prepare* methods and both durable send paths
        /// read and write it, so one store instance must back a whole send cycle.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Public so other code can match stored operations for the nota-venta route;
        /// PrepararCobroNotaVentaDurable registers operations under this exact string.
        /// </summary>
        public const string RutaCobroNotaVentaAtomico = "api/cobro/nota-venta-atomico";
        /// <summary>
        /// Web defaults (camelCase names, case-insensitive reads). The same instance hashes
        /// payloads, serializes stored payloads and parses stored and live responses, so changing
        /// it changes payload hashes and the parsing of stored responses.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// Default wiring takes both clients from HttpFactory and creates a fresh store.
        /// </summary>
        public CobroApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }

        /// <summary>
        /// One client serves both reads and durable sends.
        /// </summary>
        public CobroApiClient(HttpClient http) : this(http, http, new DurableHttpOperationStore()) { }

        public CobroApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations) { }

        /// <summary>
        /// All three dependencies are required; a null argument throws ArgumentNullException before
        /// any field is set.
        /// </summary>
        public CobroApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// Registers an adelanto through the durable path; a null input becomes an empty DTO, so it
        /// is still hashed, stored and sent. A response counts as confirmed only when its Success
        /// is true, and failures are rebuilt from the DurableFailure key, error and step.
        /// </summary>
        public Task<AdelantoAtomicoResultDto> AgregarAdelantoAtomicoAsync(AdelantoAtomicoInputDto input)
            => EnviarAdelantoDurableAsync<AdelantoAtomicoInputDto, AdelantoAtomicoResultDto>(
                "api/cobro/adelanto-atomico",
                input ?? new AdelantoAtomicoInputDto(),
                value => value.Success,
                value => new AdelantoAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = value.Key,
                    Error = value.Error,
                    PasoQueFallo = value.Step
                });

        /// <summary>
        /// Same durable flow as the alta, for the anular route; confirmation is again Success ==
        /// true.
        /// </summary>
        public Task<AdelantoAnularResultDto> AnularAdelantoAtomicoAsync(AdelantoAnularInputDto input)
            => EnviarAdelantoDurableAsync<AdelantoAnularInputDto, AdelantoAnularResultDto>(
                "api/cobro/adelanto-anular",
                input ?? new AdelantoAnularInputDto(),
                value => value.Success,
                value => new AdelantoAnularResultDto
                {
                    Success = false,
                    IdempotencyKey = value.Key,
                    Error = value.Error,
                    PasoQueFallo = value.Step
                });

        /// <summary>
        /// Same durable flow for the editar route; the failure DTO carries the key, error and
        /// failed step, with Success false.
        /// </summary>
        public Task<AdelantoEditarResultDto> EditarAdelantoAtomicoAsync(AdelantoEditarInputDto input)
            => EnviarAdelantoDurableAsync<AdelantoEditarInputDto, AdelantoEditarResultDto>(
                "api/cobro/adelanto-editar",
                input ?? new AdelantoEditarInputDto(),
                value => value.Success,
                value => new AdelantoEditarResultDto
                {
                    Success = false,
                    IdempotencyKey = value.Key,
                    Error = value.Error,
                    PasoQueFallo = value.Step
                });

        /// <summary>
        /// Delegates to the store's MarkApplied for the given key; any exception from the store
        /// becomes false, so callers cannot tell a missing key from a store error.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Swallowing here keeps a store failure from surfacing to a caller that has already
            // applied the result.
            try
            {
                return _durableOperations.MarkApplied(idempotencyKey);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replays stored adelanto operations for one company and adelanto type and reports each
        /// outcome; operations for other companies or types are skipped without an entry. Each
        /// resend goes through the public methods, whose PrepareDurableOperation receives the key
        /// stored in the payload, so the stored record is looked up again rather than a new key
        /// chosen by this method.
        /// </summary>
        public async Task<IReadOnlyList<AdelantoOperacionRecuperadaDto>> ReanudarAdelantosPendientes(int codempresa, string tipoAdelanto)
        {
            var recuperadas = new List<AdelantoOperacionRecuperadaDto>();
            // Keeps only non-null Pending or Confirmed records on the three adelanto routes,
            // oldest CreatedAtUtc first, so replays happen in the order the operations were
            // created.
            var pendientes = _durableOperations.LoadAll()
                .Where(value => value != null && (value.State == DurableHttpOperationStates.Pending || value.State == DurableHttpOperationStates.Confirmed))
                .Where(value =>
                    value.Route == "api/cobro/adelanto-atomico" ||
                    value.Route == "api/cobro/adelanto-editar" ||
                    value.Route == "api/cobro/adelanto-anular")
                .OrderBy(value => value.CreatedAtUtc)
                .ToList();

            // A failure in one operation is caught below and reported, and the loop moves on to
            // the next record.
            foreach (var operation in pendientes)
            {
                try
                {
                    if (operation.Route == "api/cobro/adelanto-atomico")
                    {
                        // PayloadJson was written by the GetOrCreate factory with the operation
                        // key already set, so the deserialized input carries that key into the
                        // resend.
                        var input = JsonSerializer.Deserialize<AdelantoAtomicoInputDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        // A null deserialization result also fails this check and is skipped
                        // silently.
                        if (!PerteneceAlAdelanto(input, codempresa, tipoAdelanto))
                            continue;

                        // When the resend check says not to resend, the operation is reported as
                        // unconfirmed with a message telling the user to check history, and
                        // nothing is posted.
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(CrearRecuperada(
                                "ALTA",
                                input.Tipo,
                                operation.OperationId,
                                false,
                                "Sin confirmar: revise el historial antes de volver a registrar"));
                            continue;
                        }

                        // If the store hands back this same record in Confirmed state with a
                        // business-successful stored response, this returns that response without
                        // a new HTTP call.
                        var resultado = await AgregarAdelantoAtomicoAsync(input).ConfigureAwait(false);
                        // Header and NumeroAdel fall back to 0 when the call returns null.
                        recuperadas.Add(CrearRecuperada(
                            "ALTA",
                            input.Tipo,
                            operation.OperationId,
                            resultado?.Success == true,
                            resultado?.Error,
                            resultado?.Header ?? 0,
                            resultado?.NumeroAdel ?? 0));
                        continue;
                    }

                    if (operation.Route == "api/cobro/adelanto-editar")
                    {
                        // Edit payloads carry the adelanto number, which is reported even when no
                        // resend happens.
                        var input = JsonSerializer.Deserialize<AdelantoEditarInputDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        if (!PerteneceAlAdelanto(input, codempresa, tipoAdelanto))
                            continue;

                        // Unconfirmed edits report the stored NumeroAdel with header 0.
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            // Tipo is read through the AdelantoAtomicoInputDto view of the edit
                            // input, the same view PerteneceAlAdelanto uses to match it.
                            recuperadas.Add(CrearRecuperada(
                                "MODIFICACION",
                                ((AdelantoAtomicoInputDto)input).Tipo,
                                operation.OperationId,
                                false,
                                "Sin confirmar: revise el historial antes de volver a registrar",
                                0,
                                input.NumeroAdel));
                            continue;
                        }

                        // Falls back to the input's NumeroAdel when the response gives none, so
                        // the report still names the adelanto.
                        var resultado = await EditarAdelantoAtomicoAsync(input).ConfigureAwait(false);
                        recuperadas.Add(CrearRecuperada(
                            "MODIFICACION",
                            ((AdelantoAtomicoInputDto)input).Tipo,
                            operation.OperationId,
                            resultado?.Success == true,
                            resultado?.Error,
                            resultado?.Header ?? 0,
                            resultado?.NumeroAdel ?? input.NumeroAdel));
                        continue;
                    }

                    {
                        // Reached only for the anular route, since the filter above admits just
                        // three routes and the other two have returned by now.
                        var input = JsonSerializer.Deserialize<AdelantoAnularInputDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        if (!PerteneceAlAdelanto(input, codempresa, tipoAdelanto))
                            continue;

                        // Unconfirmed anulaciones are reported with the stored NumeroAdel and
                        // header 0, without posting.
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(CrearRecuperada(
                                "ANULACION",
                                input.Tipo,
                                operation.OperationId,
                                false,
                                "Sin confirmar: revise el historial antes de volver a registrar",
                                0,
                                input.NumeroAdel));
                            continue;
                        }

                        // Same fallback as the edit branch: the input NumeroAdel stands in for a
                        // null response.
                        var resultado = await AnularAdelantoAtomicoAsync(input).ConfigureAwait(false);
                        recuperadas.Add(CrearRecuperada(
                            "ANULACION",
                            input.Tipo,
                            operation.OperationId,
                            resultado?.Success == true,
                            resultado?.Error,
                            resultado?.Header ?? 0,
                            resultado?.NumeroAdel ?? input.NumeroAdel));
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, such as malformed PayloadJson, yields a DESCONOCIDA entry
                    // with the caller's tipoAdelanto, because the stored type could not be read.
                    recuperadas.Add(CrearRecuperada(
                        "DESCONOCIDA",
                        tipoAdelanto,
                        operation.OperationId,
                        false,
                        ex.Message));
                }
            }

            return recuperadas;
        }

        /// <summary>
        /// Matches a stored input against the company and adelanto type being resumed, reading
        /// Codempresa and Tipo from either the alta or the anular DTO view. Example: Codempresa 3
        /// and Tipo "C" match (3, "C") but not (3, "c"), since the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        private static bool PerteneceAlAdelanto(
            AdelantoAtomicoBaseDto? input,
            int codempresa,
            string tipoAdelanto)
        {
            if (input == null) return false;
            var alta = input as AdelantoAtomicoInputDto;
            var anulacion = input as AdelantoAnularInputDto;
            // If neither cast applies the company becomes 0, so such an input only matches a
            // codempresa of 0.
            var empresa = alta?.Codempresa ?? anulacion?.Codempresa ?? 0;
            var tipo = alta?.Tipo ?? anulacion?.Tipo ?? "";
            // A null tipoAdelanto is compared as "", so it matches stored inputs whose Tipo is
            // null or empty.
            return empresa == codempresa &&
                   string.Equals(tipo, tipoAdelanto ?? "", StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds one report entry; header and numeroAdel default to 0 when the caller has no
        /// response values.
        /// </summary>
        private static AdelantoOperacionRecuperadaDto CrearRecuperada(
            string operacion,
            string tipo,
            string key,
            bool success,
            string? error,
            int header = 0,
            int numeroAdel = 0)
            => new AdelantoOperacionRecuperadaDto
            {
                TipoOperacion = operacion,
                TipoAdelanto = tipo,
                IdempotencyKey = key,
                Success = success,
                Error = error,
                Header = header,
                NumeroAdel = numeroAdel
            };

        /// <summary>
        /// Durable send for adelanto DTOs. Prepares or reloads the operation, replays a confirmed
        /// stored response when one parses as business-successful, otherwise posts the stored
        /// payload and records the outcome. Any parsed body is returned even on a non-2xx status;
        /// only an empty or unreadable body turns into createFailure. Exceptions never escape:
        /// transport errors, timeouts and all others become failure results.
        /// </summary>
        private async Task<TResult> EnviarAdelantoDurableAsync<TInput, TResult>(
            string endpoint,
            TInput input,
            Func<TResult, bool> isBusinessConfirmed,
            Func<DurableFailure, TResult> createFailure)
            where TInput : AdelantoAtomicoBaseDto
            where TResult : class
        {
            DurableHttpOperation? operation = null;
            try
            {
                // Rewrites input.IdempotencyKey to the operation id as a side effect, which the
                // catch blocks below rely on for their Key.
                operation = PrepareDurableOperation(endpoint, input);
                // Both conditions are needed: a Confirmed record with a blank stored response
                // falls through to a fresh send.
                if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    try
                    {
                        var confirmed = JsonSerializer.Deserialize<TResult>(
                            operation.ConfirmedResponse,
                            DurableJsonOptions);
                        // A stored response that parses but is not business-confirmed is also
                        // ignored and the request is sent again.
                        if (confirmed != null && isBusinessConfirmed(confirmed))
                        {
                            SetResultKey(confirmed, operation.OperationId);
                            return confirmed;
                        }
                    }
                    catch (JsonException)
                    {
                        // A corrupted confirmed result makes this a pending operation.
                    }
                }

                // Attempt is registered before sending, so a crash mid-request still leaves a
                // recorded attempt in the store.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // Route and body come from the stored operation rather than the current input, so
                // a replay posts exactly the bytes stored at creation.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, System.Text.Encoding.UTF8, "application/json")
                };
                // The exact operation id travels as the idempotency key, letting the server
                // recognise a repeat of the same operation.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // A missing Content is treated as an empty body.
                var responseBody = response.Content is null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                TResult? result = default;
                // Blank bodies skip parsing and leave result null.
                if (!string.IsNullOrWhiteSpace(responseBody))
                {
                    try
                    {
                        result = JsonSerializer.Deserialize<TResult>(responseBody, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        // Deserialization failures are recorded without marking confirmation.
                    }
                }

                // Confirmed only when the status is 2xx, the body parsed and the business
                // predicate agrees; a 200 with Success false is recorded as unconfirmed.
                var confirmedResponse = response.IsSuccessStatusCode
                    && result != null
                    && isBusinessConfirmed(result);
                // Example: 503 is retryable; 200 with an empty or unparsable body is retryable;
                // 400 or 409 is not. Statuses 425 and 429 are cast from int because the enum is
                // used directly.
                var retryable = (int)response.StatusCode >= 500 ||
                    response.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                    response.StatusCode == (System.Net.HttpStatusCode)425 ||
                    response.StatusCode == (System.Net.HttpStatusCode)429 ||
                    (response.IsSuccessStatusCode && result == null);
                // The raw body and content type are recorded along with both flags, whatever the
                // status.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    (int)response.StatusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    responseBody,
                    confirmedResponse,
                    retryable);

                // Returned even for error statuses, so callers must inspect the DTO's own Success
                // and Error fields.
                if (result != null)
                {
                    // Stamps the operation id into the result so callers see the same key on first
                    // send and on replay.
                    SetResultKey(result, operation.OperationId);
                    return result;
                }

                // Example: a 400 with empty body gives Error "HTTP 400: Bad Request" and step
                // http_response_sin_body, keyed by the operation id.
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase}",
                    Step = "http_response_sin_body"
                });
            }
            catch (HttpRequestException ex)
            {
                // The transport failure is only recorded when the operation was created before the
                // exception.
                TryRecordTransportFailure(operation?.OperationId, ex.Message);
                return createFailure(new DurableFailure
                {
                    Key = input.IdempotencyKey,
                    Error = "Error de red: " + ex.Message,
                    Step = "network_error"
                });
            }
            catch (TaskCanceledException ex)
            {
                TryRecordTransportFailure(operation?.OperationId, ex.Message);
                return createFailure(new DurableFailure
                {
                    Key = input.IdempotencyKey,
                    Error = "Timeout: " + ex.Message,
                    Step = "http_timeout"
                });
            }
            catch (Exception ex)
            {
                // Covers store and serialization errors, including failures inside
                // PrepareDurableOperation; nothing is recorded for these.
                return createFailure(new DurableFailure
                {
                    Key = input.IdempotencyKey,
                    Error = "Operacion durable: " + ex.Message,
                    Step = "durable_operation"
                });
            }
        }

        /// <summary>
        /// Computes the payload hash with IdempotencyKey blanked, so the same business content
        /// hashes the same whatever key the caller supplied; for example, inputs that differ only
        /// in key "abc" versus "" share one hash. GetOrCreate then receives the hash, the caller's
        /// original key and a factory that writes the store-chosen key into the input before
        /// serializing.
        /// </summary>
        private DurableHttpOperation PrepareDurableOperation<TInput>(string endpoint, TInput input)
            where TInput : AdelantoAtomicoBaseDto
        {
            var originalKey = input.IdempotencyKey ?? "";
            // Blanking is temporary; the finally block restores the caller's key even if
            // serialization throws.
            input.IdempotencyKey = "";
            string payloadHash;
            try
            {
                var canonicalPayload = JsonSerializer.Serialize(input, DurableJsonOptions);
                payloadHash = DurableHttpOperationStore.ComputePayloadHash(canonicalPayload);
            }
            finally
            {
                input.IdempotencyKey = originalKey;
            }

            var operation = _durableOperations.GetOrCreate(
                "POST",
                endpoint,
                payloadHash,
                originalKey,
                key =>
                {
                    // The factory mutates the caller's DTO so the stored payload carries the
                    // chosen key.
                    input.IdempotencyKey = key;
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // Leaves the caller's DTO holding the operation id whether the record was new or
            // reused.
            input.IdempotencyKey = operation.OperationId;
            return operation;
        }

        /// <summary>
        /// Uses reflection to find a public writable IdempotencyKey property on the declared result
        /// type; types without one are left unchanged.
        /// </summary>
        private static void SetResultKey<TResult>(TResult result, string key)
        {
            var property = typeof(TResult).GetProperty("IdempotencyKey");
            if (property != null && property.CanWrite)
                property.SetValue(result, key);
        }

        /// <summary>
        /// Skips recording when no operation exists yet, and swallows store errors so the transport
        /// error stays the one returned.
        /// </summary>
        private void TryRecordTransportFailure(string? operationId, string error)
        {
            if (string.IsNullOrWhiteSpace(operationId)) return;
            try
            {
                _durableOperations.RecordTransportFailure(operationId, error);
            }
            catch
            {
                // The original transport error remains the failure reported to the caller.
            }
        }

        /// <summary>
        /// Carries failure details into each createFailure callback; Code and Retryable are only
        /// filled by EnviarOperacionDurableAsync and stay "" and false in the adelanto path.
        /// </summary>
        private sealed class DurableFailure
        {
            public string Key { get; set; } = "";
            public string Error { get; set; } = "";
            public string Code { get; set; } = "";
            public bool Retryable { get; set; }
            public string? Step { get; set; }
        }

        // ── Lecturas (GET) ───────────────────────────────────────────
        public async Task<CobroDto> Top1(int codcobro, int codempresa)
        {
            // Throws HttpRequestException on any non-2xx status; a JSON null body becomes an empty
            // DTO.
            using var resp = await _http.GetAsync($"api/cobro/top1?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Value-type reads have no fallback; a body that is not an integer throws from
            // ReadFromJsonAsync.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<CobroTablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerTodosPaginado(int codempresa)
        {
            // Sends only codempresa; paging parameters are not part of this request.
            using var resp = await _http.GetAsync($"api/cobro/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroPaginadoResultDto> ObtenerTodosPaginadoBusqueda(CobroPaginadoBusquedaInputDto input)
        {
            // A null input posts a default search DTO instead of a null body.
            using var resp = await _http.PostAsJsonAsync("api/cobro/obtener-todos-paginado-busqueda", input ?? new CobroPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroPaginadoResultDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> CobrosMultiplesFacturas(int numero, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/cobros-multiples-facturas?numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<bool> ExisteReg(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/existe-reg?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegPorCliente(int codcobro, string codcliente, int codempresa)
        {
            // codcliente is URL-escaped and null becomes an empty string, so special characters
            // cannot break the query.
            using var resp = await _http.GetAsync(
                $"api/cobro/existe-reg-por-cliente?codcobro={codcobro}&codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<CobroPosicionDto> ObtenerPosicion(int codcobro, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-posicion?codcobro={codcobro}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroPosicionDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<double> ObtenerMontoCobrado(string forma, int codfactura, int codempresa)
        {
            // forma is escaped the same way; the result is read as a double.
            using var resp = await _http.GetAsync(
                $"api/cobro/obtener-monto-cobrado?forma={Uri.EscapeDataString(forma ?? "")}&codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerCodbanco(string codcuenta, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cobro/obtener-codbanco?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body maps to "".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<CobroTablaDto> ObtenerFacturasAplicadasCobro(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-facturas-aplicadas-cobro?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerFormasPagoCobroExtendido(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-formas-pago-cobro-extendido?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerRetencionesCobro(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-retenciones-cobro?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerCobrosPorFacturaExtendido(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-cobros-por-factura-extendido?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerTodosCruces(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-todos-cruces?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<List<CruceCuentasRelacionDto>> ObtenerRelacionesCruceAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/relaciones-cruce?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body maps to an empty list rather than null.
            return await resp.Content.ReadFromJsonAsync<List<CruceCuentasRelacionDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerDetalleDocumcc(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-detalle-documcc?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroTablaDto> ObtenerDetalleFormas(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cobro/obtener-detalle-formas?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroTablaDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<decimal> ObtenerMontoAbonoDetalle(int registro, int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cobro/obtener-monto-abono-detalle?registro={registro}&codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Read as decimal, unlike ObtenerMontoCobrado, which reads a double.
            return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false);
        }

        public async Task<VerificarSaldoCobroResultDto> VerificarSaldoCobro(VerificarSaldoCobroInputDto input)
        {
            // A null input is replaced by a default DTO before posting.
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/verificar-saldo-cobro", input ?? new VerificarSaldoCobroInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<VerificarSaldoCobroResultDto>().ConfigureAwait(false) ?? new();
        }

        // ── Escrituras (mutaciones) ──────────────────────────────────
        public async Task Agregar(CobroAgregarInputDto input)
        {
            // Plain write: no idempotency key and no durable record are attached, and a non-2xx
            // status throws.
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/agregar", input ?? new CobroAgregarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(CobroModificarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/modificar", input ?? new CobroModificarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarComentario(CobroModificarComentarioInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/modificar-comentario", input ?? new CobroModificarComentarioInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarOtrosIngresos(CobroModificarOtrosIngresosInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/modificar-otros-ingresos", input ?? new CobroModificarOtrosIngresosInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaMultiplesFacturas(CobroActualizaMultiplesFacturasInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/actualiza-multiples-facturas", input ?? new CobroActualizaMultiplesFacturasInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcobro, int codempresa)
        {
            // Parameters go in the query string; the body is empty.
            using var resp = await _http.PostAsync($"api/cobro/eliminar?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarArqueo(CobroActualizarArqueoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/actualizar-arqueo", input ?? new CobroActualizarArqueoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCobro(int codcobro, int codempresa)
        {
            // Anulaciones go through HttpFactory.GuardadoPara(_http) rather than _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/cobro/anular-cobro?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCobroMovimientos(int codcobro, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/cobro/anular-cobro-movimientos?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCobroMovimientosRevertir(int codcobro, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/cobro/anular-cobro-movimientos-revertir?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<CobroActivarResultDto> ActivarCobro(int codcobro, int codempresa)
        {
            // Activation returns a result DTO, unlike the fire-and-forget writes above; a JSON
            // null body becomes an empty DTO.
            using var resp = await _http.PostAsync($"api/cobro/activar-cobro?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroActivarResultDto>().ConfigureAwait(false) ?? new();
        }

        // ===================================================
        //   VARIANTES PARA COBRO INTEGRADO AL COMPROBANTE
        // ===================================================

        public async Task AnularCobroIntegrado(int codcobro, int codempresa, string? motivo = null)
        {
            // motivo is appended, escaped, only when it is not blank, so an empty reason sends no
            // motivo parameter at all.
            var url = $"api/cobro/anular-cobro-integrado?codcobro={codcobro}&codempresa={codempresa}";
            if (!string.IsNullOrWhiteSpace(motivo))
                url += "&motivo=" + Uri.EscapeDataString(motivo);
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCobroIntegradoForzadoAsync(int codcobro, int codempresa, string motivo)
        {
            // Always sends forzar=true and a motivo parameter; a null motivo is sent as an empty
            // value.
            var url = $"api/cobro/anular-cobro-integrado?codcobro={codcobro}&codempresa={codempresa}"
                + "&forzar=true&motivo=" + Uri.EscapeDataString(motivo ?? "");
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<CobroActivarResultDto> ActivarCobroIntegrado(int codcobro, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/cobro/activar-cobro-integrado?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroActivarResultDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<ActivacionContableResultDto> ActivarCobroIntegradoContable(int codcobro, int codempresa)
        {
            // Same activation call pattern on the contable route, returning the accounting
            // activation result.
            using var resp = await _http.PostAsync($"api/cobro/activar-cobro-integrado-contable?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ActivacionContableResultDto>().ConfigureAwait(false) ?? new();
        }

        public async Task<CobroActivarResultDto> DocumccVerificaANU(int codcobro, int codempresa)
        {
            // Posts with an empty body and reads a CobroActivarResultDto, falling back to an empty
            // DTO.
            using var resp = await _http.PostAsync($"api/cobro/documcc-verifica-anu?codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CobroActivarResultDto>().ConfigureAwait(false) ?? new();
        }

        public async Task AgregarCruce(CobroCruceAgregarInputDto input)
        {
            // Cruce writes follow the plain pattern: a default DTO replaces null and non-2xx
            // throws.
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/agregar-cruce", input ?? new CobroCruceAgregarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EditarCruce(CobroCruceEditarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/editar-cruce", input ?? new CobroCruceEditarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarCruce(CobroCruceEliminarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/cobro/eliminar-cruce", input ?? new CobroCruceEliminarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Not an async method, so an exception thrown while preparing the operation reaches the
        /// caller directly instead of through the returned task. Confirmation requires Success ==
        /// true, and failures carry code, retryable flag and step.
        /// </summary>
        public Task<CobroStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(
            CobroStandaloneAtomicoInputDto input)
        {
            input ??= new CobroStandaloneAtomicoInputDto();
            var operation = PrepararCobroStandaloneDurable(input);
            return EnviarOperacionDurableAsync(
                _atomicHttp,
                operation,
                value => value?.Success == true,
                failure => new CobroStandaloneAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = failure.Key,
                    Error = failure.Error,
                    Code = failure.Code,
                    Retryable = failure.Retryable,
                    PasoQueFallo = failure.Step
                });
        }

        /// <summary>
        /// Same flow as the standalone cobro, but registered under RutaCobroNotaVentaAtomico, so
        /// identical payloads sent to the two routes are kept as separate operations.
        /// </summary>
        public Task<CobroStandaloneAtomicoResultDto> AgregarCobroNotaVentaAtomicoAsync(
            CobroStandaloneAtomicoInputDto input)
        {
            input ??= new CobroStandaloneAtomicoInputDto();
            var operation = PrepararCobroNotaVentaDurable(input);
            return EnviarOperacionDurableAsync(
                _atomicHttp,
                operation,
                value => value?.Success == true,
                failure => new CobroStandaloneAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = failure.Key,
                    Error = failure.Error,
                    Code = failure.Code,
                    Retryable = failure.Retryable,
                    PasoQueFallo = failure.Step
                });
        }

        /// <summary>
        /// Same blank-hash-restore pattern as PrepareDurableOperation, fixed to the nota-venta
        /// route.
        /// </summary>
        private DurableHttpOperation PrepararCobroNotaVentaDurable(CobroStandaloneAtomicoInputDto input)
        {
            var originalKey = input.IdempotencyKey ?? "";
            input.IdempotencyKey = "";
            string payloadHash;
            try
            {
                var canonicalPayload = JsonSerializer.Serialize(input, DurableJsonOptions);
                payloadHash = DurableHttpOperationStore.ComputePayloadHash(canonicalPayload);
            }
            finally
            {
                input.IdempotencyKey = originalKey;
            }

            var operation = _durableOperations.GetOrCreate(
                "POST",
                RutaCobroNotaVentaAtomico,
                payloadHash,
                originalKey,
                key =>
                {
                    input.IdempotencyKey = key;
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            input.IdempotencyKey = operation.OperationId;
            return operation;
        }

        public async Task<CruceCuentasAtomicoResultDto> CruzarCuentasAtomicoAsync(
            CruceCuentasAtomicoInputDto input)
        {
            input ??= new CruceCuentasAtomicoInputDto();
            // Not durable: nothing is stored, and the key comes from ClaveIdempotencia through
            // IdempotencyKeyHelper.Apply rather than ApplyExact.
            var request = new HttpRequestMessage(HttpMethod.Post, "api/cobro/cruzar-cuentas-atomico")
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.Apply(request, input.ClaveIdempotencia);
            // Sent through the GuardadoPara wrapper; non-2xx throws and a JSON null body becomes
            // an empty result DTO.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .SendAsync(request)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CruceCuentasAtomicoResultDto>().ConfigureAwait(false)
                ?? new CruceCuentasAtomicoResultDto();
        }

        public async Task<CruceCuentasAnularResultDto> AnularCruceCuentasAtomicoAsync(
            CruceCuentasAnularInputDto input)
        {
            input ??= new CruceCuentasAnularInputDto();
            // Mirrors CruzarCuentasAtomicoAsync for the cruce anulación route, with the same
            // non-durable key handling.
            var request = new HttpRequestMessage(
                HttpMethod.Post,
                "api/cobro/cruzar-cuentas-anular-atomico")
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.Apply(request, input.ClaveIdempotencia);
            using var resp = await HttpFactory.GuardadoPara(_http)
                .SendAsync(request)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CruceCuentasAnularResultDto>().ConfigureAwait(false)
                ?? new CruceCuentasAnularResultDto();
        }

        /// <summary>
        /// Sends a batch of cobros as one durable operation. A response counts as confirmed when
        /// Fallidos is 0, Resultados is null, or at least one item succeeded. Example: Fallidos 2
        /// with one of three items successful is confirmed; three failed items out of three is not.
        /// </summary>
        public Task<CobroGlobalAtomicoResultDto> AgregarGlobalAtomicoAsync(
            CobroGlobalAtomicoInputDto input)
        {
            input ??= new CobroGlobalAtomicoInputDto();
            var operation = PrepararCobroGlobalDurable(input);
            return EnviarOperacionDurableAsync(
                _atomicHttp,
                operation,
                value => value != null && (value.Fallidos == 0 || value.Resultados == null ||
                                           value.Resultados.Any(r => r?.Success == true)),
                failure => new CobroGlobalAtomicoResultDto
                {
                    IdempotencyKey = failure.Key,
                    Fallidos = 1,
                    Resultados = new List<CobroGlobalItemResultDto>
                    {
                        new()
                        {
                            // Index -1 marks a failure of the whole batch rather than of any
                            // listed item, and Fallidos is set to 1 to match the single entry.
                            Indice = -1,
                            Success = false,
                            Error = failure.Error,
                            Code = failure.Code,
                            Retryable = failure.Retryable,
                            PasoQueFallo = failure.Step
                        }
                    }
                });
        }

        /// <summary>
        /// Same blank-hash-restore pattern, fixed to the standalone route.
        /// </summary>
        private DurableHttpOperation PrepararCobroStandaloneDurable(CobroStandaloneAtomicoInputDto input)
        {
            var originalKey = input.IdempotencyKey ?? "";
            input.IdempotencyKey = "";
            string payloadHash;
            try
            {
                var canonicalPayload = JsonSerializer.Serialize(input, DurableJsonOptions);
                payloadHash = DurableHttpOperationStore.ComputePayloadHash(canonicalPayload);
            }
            finally
            {
                input.IdempotencyKey = originalKey;
            }

            var operation = _durableOperations.GetOrCreate(
                "POST",
                "api/cobro/standalone-atomico",
                payloadHash,
                originalKey,
                key =>
                {
                    input.IdempotencyKey = key;
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            input.IdempotencyKey = operation.OperationId;
            return operation;
        }

        /// <summary>
        /// Blanks the batch key and every item key before hashing, so the hash depends only on
        /// business content. Example: items keyed "a" and "b" hash as "" and "", then get "a" and
        /// "b" back. The factory only replaces the batch key, so item keys go into the stored
        /// payload unchanged.
        /// </summary>
        private DurableHttpOperation PrepararCobroGlobalDurable(CobroGlobalAtomicoInputDto input)
        {
            var originalKey = input.IdempotencyKey ?? "";
            // Snapshot taken by index before blanking; null items store "" but are skipped when
            // keys are restored, so positions stay aligned.
            var itemKeys = (input.Cobros ?? new List<CobroStandaloneAtomicoInputDto>())
                .Select(value => value?.IdempotencyKey ?? "")
                .ToList();
            input.IdempotencyKey = "";
            // A null Cobros list gives a count of 0, so both loops do nothing.
            for (var i = 0; i < (input.Cobros?.Count ?? 0); i++)
                if (input.Cobros![i] != null) input.Cobros[i].IdempotencyKey = "";

            string payloadHash;
            try
            {
                var canonicalPayload = JsonSerializer.Serialize(input, DurableJsonOptions);
                payloadHash = DurableHttpOperationStore.ComputePayloadHash(canonicalPayload);
            }
            finally
            {
                input.IdempotencyKey = originalKey;
                for (var i = 0; i < (input.Cobros?.Count ?? 0); i++)
                    if (input.Cobros![i] != null) input.Cobros[i].IdempotencyKey = itemKeys[i];
            }

            var operation = _durableOperations.GetOrCreate(
                "POST",
                "api/cobro/global-atomico",
                payloadHash,
                originalKey,
                key =>
                {
                    input.IdempotencyKey = key;
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            input.IdempotencyKey = operation.OperationId;
            return operation;
        }

        /// <summary>
        /// Durable send for the cobro operations, taking the transport explicitly. Only
        /// HttpRequestException and TaskCanceledException are caught; a JsonException from a stored
        /// confirmed response or a store error propagates to the caller. Transport failures come
        /// back as retryable with the operation id as key.
        /// </summary>
        private async Task<TResult> EnviarOperacionDurableAsync<TResult>(
            HttpClient transport,
            DurableHttpOperation operation,
            Func<TResult, bool> isBusinessConfirmed,
            Func<DurableFailure, TResult> createFailure)
            where TResult : class
        {
            try
            {
                if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    var confirmed = JsonSerializer.Deserialize<TResult>(
                        operation.ConfirmedResponse,
                        DurableJsonOptions);
                    if (confirmed != null && isBusinessConfirmed(confirmed))
                    {
                        SetResultKey(confirmed, operation.OperationId);
                        return confirmed;
                    }
                }

                // Registered before sending, as in the adelanto path.
                _durableOperations.RegisterAttempt(operation.OperationId);
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, System.Text.Encoding.UTF8, "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await transport.SendAsync(request).ConfigureAwait(false);
                var responseBody = response.Content is null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                TResult? envelope = default;
                if (!string.IsNullOrWhiteSpace(responseBody))
                {
                    try
                    {
                        envelope = JsonSerializer.Deserialize<TResult>(responseBody, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        // An unreadable body is recorded without marking confirmation.
                    }
                }
                // Same confirmation rule as the adelanto path: 2xx, a parsed body and a true
                // business predicate.
                var businessConfirmed = response.IsSuccessStatusCode
                    && envelope != null
                    && isBusinessConfirmed(envelope);
                // The server can force retryable with an X-Idempotency-Retryable header whose
                // value is "true" in any case.
                var responseRetryable = response.Headers.TryGetValues(
                        "X-Idempotency-Retryable",
                        out var retryableValues)
                    && retryableValues.Any(value =>
                        string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));
                var statusCode = (int)response.StatusCode;
                // This path also treats 401 as retryable. Example: a 401 with an empty body is
                // recorded as retryable and returned as Code "HTTP_401", step
                // http_response_sin_body.
                var retryable = responseRetryable
                    || statusCode >= 500
                    || statusCode == 401
                    || statusCode == 408
                    || statusCode == 425
                    || statusCode == 429
                    || (response.IsSuccessStatusCode && envelope == null);
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    responseBody,
                    businessConfirmed,
                    retryable);

                // As in the adelanto path, a parsed envelope is returned whatever the status, with
                // the operation id stamped in.
                if (envelope != null)
                {
                    SetResultKey(envelope, operation.OperationId);
                    return envelope;
                }

                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = "HTTP " + statusCode
                        + ": " + response.ReasonPhrase,
                    Code = "HTTP_" + statusCode.ToString(),
                    Retryable = retryable,
                    Step = "http_response_sin_body"
                });
            }
            catch (HttpRequestException ex)
            {
                // Network errors record the failure when possible and return NETWORK_ERROR with
                // Retryable true.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = "Error de red: " + ex.Message,
                    Code = "NETWORK_ERROR",
                    Retryable = true,
                    Step = "network_error"
                });
            }
            catch (TaskCanceledException ex)
            {
                // Timeouts surface as TaskCanceledException and return HTTP_TIMEOUT with Retryable
                // true.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = "Timeout: " + ex.Message,
                    Code = "HTTP_TIMEOUT",
                    Retryable = true,
                    Step = "http_timeout"
                });
            }
        }

        public async Task<MovimientosConciliadosResultDto> ObtenerMovimientosConciliadosAsync(int codcobro, int codempresa)
        {
            // codcobro goes into the path segment, not the query string.
            using var resp = await _http.GetAsync(
                $"api/cobro/{codcobro}/conciliados?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientosConciliadosResultDto>().ConfigureAwait(false)
                ?? new MovimientosConciliadosResultDto();
        }

        public async Task<bool> TransferenciaRegistradaCobro(string tipo, string nrodocumento, int codempresa)
        {
            // Both text parameters are escaped, and null values are sent as empty strings.
            using var resp = await _http.GetAsync(
                $"api/cobro/transferencia-registrada?tipo={Uri.EscapeDataString(tipo ?? "")}&nrodocumento={Uri.EscapeDataString(nrodocumento ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }
}
