/*
 * Wraps the invoice HTTP API. Most members build a route with escaped query values and send it
 * through the ordinary client; they either throw on a non-success status or map 404 and 400 to an
 * empty default. Charge, forecast, sales-note and cancellation writes take a durable path instead.
 * PrepareDurableOperation stores the serialized body in the shared DurableHttpOperationStore under
 * an operation id, EnviarDurableAsync posts that stored body with the id as idempotency key and
 * records the reply, and the public wrappers turn the outcome into result DTOs. A caller may
 * prepare synchronously and send later through ReanudarOperacionDurableAsync.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del servicio de facturas.
    /// </summary>
    public class FacturaApiClient : IFacturaService
    {
        /// <summary>
        /// Client for ordinary reads and writes, including the idempotency status query and the
        /// durable cancellation in AnularFacturaAtomico.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// Client used only by EnviarAtomico for the charge, forecast and sales-note posts. The
        /// default constructor gives it a different factory instance from the one behind _http.
        /// </summary>
        private readonly System.Net.Http.HttpClient _atomicHttp;
        /// <summary>
        /// Local record of durable operations shared by the prepare, send, resume and confirm
        /// methods. Every durable send registers its attempt here and then records either the
        /// response or the transport failure.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;

        /// <summary>
        /// Public so callers can name the sales-note route. It is also one of the three routes that
        /// ReanudarOperacionDurableAsync accepts before sending.
        /// </summary>
        public const string RutaNotaVentaAtomica = "api/factura/nota-venta-atomica";

        /// <summary>
        /// Default wiring takes both clients from HttpFactory, with the second one used for the
        /// atomic posts, and creates a new durable store.
        /// </summary>
        public FacturaApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }
        /// <summary>
        /// The same client fills both roles, so atomic posts share its timeout and base address
        /// with ordinary calls.
        /// </summary>
        public FacturaApiClient(System.Net.Http.HttpClient http) : this(http, http, new DurableHttpOperationStore()) { }
        public FacturaApiClient(System.Net.Http.HttpClient http, DurableHttpOperationStore durableOperations) : this(http, http, durableOperations) { }

        public FacturaApiClient(System.Net.Http.HttpClient httpNormal, System.Net.Http.HttpClient httpAtomico, DurableHttpOperationStore durableOperations)
        {
            // All three dependencies are required; a null fails construction at once instead of at
            // the first request.
            _http = httpNormal ?? throw new ArgumentNullException(nameof(httpNormal));
            _atomicHttp = httpAtomico ?? throw new ArgumentNullException(nameof(httpAtomico));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// The overloads without a key pass null. The key then comes from input.IdempotencyKey, or
        /// is left blank for the durable store to resolve.
        /// </summary>
        public Task<CobroAtomicoResultDto> AgregarCobroAtomico(CobroAtomicoInputDto input)
            => AgregarCobroAtomico(input, null);

        /// <summary>
        /// Every atomic route goes through EnviarAtomico. Only the endpoint string differs between
        /// charge, forecast and sales note.
        /// </summary>
        public Task<CobroAtomicoResultDto> AgregarCobroAtomico(CobroAtomicoInputDto input, string idempotencyKey)
            => EnviarAtomico("api/factura/cobro-atomico", input, idempotencyKey);

        public Task<CobroAtomicoResultDto> AgregarPronosticoAtomico(CobroAtomicoInputDto input)
            => AgregarPronosticoAtomico(input, null);

        /// <summary>
        /// The forecast uses the same input and result DTOs as the charge; only its route differs.
        /// </summary>
        public Task<CobroAtomicoResultDto> AgregarPronosticoAtomico(CobroAtomicoInputDto input, string idempotencyKey)
            => EnviarAtomico("api/factura/pronostico-atomico", input, idempotencyKey);

        public Task<CobroAtomicoResultDto> AgregarNotaVentaAtomica(CobroAtomicoInputDto input)
            => AgregarNotaVentaAtomica(input, null);

        public Task<CobroAtomicoResultDto> AgregarNotaVentaAtomica(CobroAtomicoInputDto input, string idempotencyKey)
            => EnviarAtomico(RutaNotaVentaAtomica, input, idempotencyKey);

        /// <summary>Prepara sincronamente el registro durable de Nota de Venta.</summary>
        public string PrepararNotaVentaDurable(CobroAtomicoInputDto input, string idempotencyKey = null)
        {
            // Unlike the send path, which swaps a null input for an empty DTO, preparation rejects
            // null because it must serialize and mutate the caller's object.
            input = input ?? throw new ArgumentNullException(nameof(input));
            // Only registers the operation and writes its id into input.IdempotencyKey. Nothing is
            // sent until ReanudarOperacionDurableAsync is called with the returned id.
            return PrepareDurableOperation(RutaNotaVentaAtomica, input, idempotencyKey,
                readBodyKey: () => input.IdempotencyKey,
                writeBodyKey: value => input.IdempotencyKey = value).OperationId;
        }

        /// <summary>Prepara sincronamente el registro durable de Factura normal (false) o Pronóstico (true).</summary>
        public string PrepararCobroAtomicoDurable(CobroAtomicoInputDto input, bool esPronostico, string idempotencyKey = null)
        {
            input = input ?? throw new ArgumentNullException(nameof(input));
            // The flag picks the stored route, so false and true prepare separate operations even
            // for an identical body. The resume check later accepts either route.
            var route = esPronostico ? "api/factura/pronostico-atomico" : "api/factura/cobro-atomico";
            return PrepareDurableOperation(route, input, idempotencyKey,
                readBodyKey: () => input.IdempotencyKey,
                writeBodyKey: value => input.IdempotencyKey = value).OperationId;
        }

        /// <summary>Reanuda asincronamente una operación local durable.</summary>
        public Task<CobroAtomicoResultDto> ReanudarOperacionDurableAsync(string operationId)
        {
            DurableHttpOperation operation;
            // A lookup that throws is treated the same as an unknown id: the method yields a null
            // result rather than an exception.
            try { operation = _durableOperations.Get(operationId); }
            catch { operation = null; }
            if (operation == null) return Task.FromResult<CobroAtomicoResultDto>(null);

            // The route is compared after trimming spaces and a leading slash, ignoring case, so
            // "/API/factura/cobro-atomico" passes. Any other stored route yields null and nothing
            // is sent.
            var normalizedRoute = (operation.Route ?? string.Empty).Trim().TrimStart('/');
            if (!string.Equals(normalizedRoute, "api/factura/cobro-atomico", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(normalizedRoute, "api/factura/pronostico-atomico", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(normalizedRoute, RutaNotaVentaAtomica, StringComparison.OrdinalIgnoreCase)) {
                return Task.FromResult<CobroAtomicoResultDto>(null);
            }

            // This stub input is not what gets posted. Passing the stored operation makes
            // EnviarDurableAsync send operation.PayloadJson, so the stub only supplies the key
            // reported in error results.
            var input = new CobroAtomicoInputDto { IdempotencyKey = operation.OperationId };
            // The request uses the raw stored route, not the normalized string checked above.
            return EnviarAtomico(operation.Route, input, operation.OperationId, durableOperation: operation);
        }

        /// <summary>
        /// Returns a result DTO in every handled case instead of throwing. The durable outcome is
        /// either copied onto the server's DTO or turned into a synthetic failure. Transport,
        /// timeout and store errors become failures tagged by PasoQueFallo.
        /// </summary>
        private async Task<CobroAtomicoResultDto> EnviarAtomico(string endpoint, CobroAtomicoInputDto input, string idempotencyKey, DurableHttpOperation durableOperation = null)
        {
            // A null input is replaced by an empty DTO so the key callbacks below always have an
            // object to read and write.
            input = input ?? new CobroAtomicoInputDto();
            try
            {
                DurableSendResult<CobroAtomicoResultDto> send;
                try
                {
                    // Success in the body is the business confirmation rule. A 2xx reply whose DTO
                    // has Success false is stored as unconfirmed and flagged retryable.
                    send = await EnviarDurableAsync<CobroAtomicoInputDto, CobroAtomicoResultDto>(
                        _atomicHttp,
                        endpoint,
                        input,
                        idempotencyKey,
                        readBodyKey: () => input.IdempotencyKey,
                        writeBodyKey: value => input.IdempotencyKey = value,
                        (CobroAtomicoResultDto value) => value != null && value.Success,
                        preparedOperation: durableOperation).ConfigureAwait(false);
                }
                catch (HttpRequestException) when (!string.IsNullOrWhiteSpace(input.IdempotencyKey))
                {
                    // Una falla de transporte no prueba que el servidor no procesó el
                    // request. Se reintenta la misma clave durable: el backend devuelve
                    // el resultado ganador o 409 si el intento previo sigue en curso.
                    await Task.Delay(2000).ConfigureAwait(false);
                    // The retry passes the key now held in the body, which preparation set to the
                    // operation id, and the payload hash is unchanged, so it addresses the same
                    // durable operation. If this retry also throws HttpRequestException, the outer
                    // handler below catches it. A TaskCanceledException from either attempt is
                    // never retried here.
                    send = await EnviarDurableAsync<CobroAtomicoInputDto, CobroAtomicoResultDto>(
                        _atomicHttp,
                        endpoint,
                        input,
                        input.IdempotencyKey,
                        readBodyKey: () => input.IdempotencyKey,
                        writeBodyKey: value => input.IdempotencyKey = value,
                        (CobroAtomicoResultDto value) => value != null && value.Success,
                        preparedOperation: durableOperation).ConfigureAwait(false);
                }

                // With a parsed body, the server DTO is returned and enriched with transport
                // facts. Server-supplied Code and Error take priority; the problem-details code
                // and detail only fill blanks.
                if (send.Result != null)
                {
                    // The key reported back is always the durable operation id, which the caller
                    // needs for ConsultarEstadoOperacionAsync or ConfirmarAplicacionDurable.
                    send.Result.IdempotencyKey = send.OperationId;
                    send.Result.HttpStatusCode = send.StatusCode;
                    send.Result.RetryAfterSeconds = send.RetryAfterSeconds;
                    // Retryable is only raised here, never cleared, so a true value set by the
                    // server survives.
                    if (send.RetryableOrOutcomeUnknown) send.Result.Retryable = true;
                    if (string.IsNullOrWhiteSpace(send.Result.Code)) send.Result.Code = send.Code;
                    if (string.IsNullOrWhiteSpace(send.Result.Error)) send.Result.Error = send.Detail;
                    return send.Result;
                }

                // Without a usable body, the error text prefers the problem detail and then the
                // reason phrase. For example, a 502 with an empty body and reason "Bad Gateway"
                // gives "HTTP 502: Bad Gateway".
                return new CobroAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = send.OperationId,
                    HttpStatusCode = send.StatusCode,
                    RetryAfterSeconds = send.RetryAfterSeconds,
                    Retryable = send.RetryableOrOutcomeUnknown,
                    Code = send.Code,
                    Error = $"HTTP {send.StatusCode}: {(string.IsNullOrWhiteSpace(send.Detail) ? (send.ReasonPhrase ?? "respuesta sin cuerpo") : send.Detail)}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex)
            {
                // Reached when the retry filter did not match or when the retry also failed on
                // transport. The reported key is whatever the body holds at that point.
                return new CobroAtomicoResultDto { Success = false, IdempotencyKey = input.IdempotencyKey, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                // Timeouts are not retried; they come straight here from either attempt.
                return new CobroAtomicoResultDto { Success = false, IdempotencyKey = input.IdempotencyKey, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                // Any other failure ends here. That includes the key mismatch thrown during
                // preparation and exceptions raised by the durable store.
                return new CobroAtomicoResultDto { Success = false, IdempotencyKey = input.IdempotencyKey, Error = "No se pudo preparar o confirmar la operacion durable: " + ex.Message, PasoQueFallo = "durable_operation" };
            }
        }

        /// <summary>
        /// Flattened outcome of one durable send or local replay. Callers build their own DTOs from
        /// it without touching the HTTP response, which is disposed before this is returned.
        /// </summary>
        private sealed class DurableSendResult<TResult> where TResult : class
        {
            /// <summary>
            /// Always the durable operation id, whether the result came from the network or from a
            /// replay.
            /// </summary>
            public string OperationId { get; set; }
            public int StatusCode { get; set; }
            public string ReasonPhrase { get; set; }
            public string ResponseBody { get; set; }
            public TResult Result { get; set; }
            public string Code { get; set; }
            public string Detail { get; set; }
            /// <summary>
            /// Null when the reply had no Retry-After header or it could not be read, and always
            /// null on a replay.
            /// </summary>
            public int? RetryAfterSeconds { get; set; }
            /// <summary>
            /// True for 5xx, 408, 425 and 429, for a declared unknown outcome, for the retry
            /// header, for a 2xx that is not business-confirmed, and for an invalid local replay.
            /// </summary>
            public bool RetryableOrOutcomeUnknown { get; set; }
        }

        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading. The same options
        /// serialize the hash template and the stored payload and read every reply, so hashing and
        /// replay stay consistent.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions DurableJsonOptions = new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web);

        /// <summary>
        /// Sends one durable operation. It prepares or reuses the stored record, and replays a
        /// confirmed reply without contacting the server. Otherwise it posts the stored payload
        /// once, with the operation id as idempotency key, then classifies and records the reply.
        /// Transport failures are recorded and rethrown for the caller to handle.
        /// </summary>
        private async Task<DurableSendResult<TResult>> EnviarDurableAsync<TInput, TResult>(
            System.Net.Http.HttpClient httpClient,
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed,
            DurableHttpOperation preparedOperation = null)
            where TInput : class
            where TResult : class
        {
            if (httpClient == null) throw new ArgumentNullException(nameof(httpClient));
            // When a prepared operation is passed, preparation is skipped, so input and
            // requestedKey play no part in the payload sent.
            var operation = preparedOperation ?? PrepareDurableOperation(endpoint, input, requestedKey, readBodyKey, writeBodyKey);
            // The state comparison is ordinal, so only the exact Confirmed constant triggers a
            // replay.
            if (string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal))
            {
                TResult replay = null;
                if (!string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    // A stored reply that is not valid JSON for TResult leaves replay null. That
                    // becomes the DURABLE_CONFIRMED_RESPONSE_INVALID code and a retryable flag
                    // rather than an exception.
                    try { replay = System.Text.Json.JsonSerializer.Deserialize<TResult>(operation.ConfirmedResponse, DurableJsonOptions); }
                    catch (System.Text.Json.JsonException) { }
                }
                // No se reenvía la petición: la respuesta confirmada ya quedó
                // registrada localmente y un segundo envío duplicaría la operación.
                return new DurableSendResult<TResult>
                {
                    OperationId = operation.OperationId,
                    StatusCode = operation.ResponseStatusCode ?? 200,
                    ReasonPhrase = "Respuesta confirmada recuperada localmente",
                    ResponseBody = operation.ConfirmedResponse,
                    Result = replay,
                    Code = replay != null && isBusinessConfirmed(replay) ? null : "DURABLE_CONFIRMED_RESPONSE_INVALID",
                    Detail = replay != null && isBusinessConfirmed(replay) ? null : "La respuesta confirmada no pudo aplicarse localmente.",
                    RetryableOrOutcomeUnknown = replay == null || !isBusinessConfirmed(replay)
                };
            }
            try
            {
                // The attempt is registered before sending, so the store is told of it even when
                // SendAsync then throws.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // The routes used in this class are relative, so they resolve against the client's
                // base address.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route);
                // The body is the stored payload, not a fresh serialization, so every resend
                // carries exactly the text first recorded for this operation.
                request.Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json");
                // The operation id, not the caller's raw key, is sent as the exact idempotency
                // key, so resends of this record always present the same value.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                // Missing content yields an empty body, which skips both deserialization and
                // problem-details parsing.
                var body = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                TResult result = null;
                if (!string.IsNullOrWhiteSpace(body))
                {
                    // A body that is not this DTO's JSON, such as a plain error page, leaves
                    // result null rather than failing the send.
                    try { result = System.Text.Json.JsonSerializer.Deserialize<TResult>(body, DurableJsonOptions); }
                    catch (System.Text.Json.JsonException) { }
                }
                ReadProblemDetails(body, out var code, out var detail);
                var status = (int)response.StatusCode;
                // Only a 409 with this specific code counts as an unknown outcome. A 409 with any
                // other code is final unless another rule below applies.
                var isOutcomeUnknown = status == 409 && string.Equals(code, "IDEMPOTENCY_OUTCOME_UNKNOWN", StringComparison.OrdinalIgnoreCase);
                // The header counts when any of its values equals "true", ignoring case.
                var hasRetryHeader = response.Headers.TryGetValues("X-Idempotency-Retryable", out var retryableValues) &&
                                     retryableValues.Any(value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));
                var retryAfter = ReadRetryAfterSeconds(response);
                // Confirmation needs all three conditions: a 2xx status, a parsed body and a pass
                // from the business check.
                var confirmed = response.IsSuccessStatusCode && result != null && isBusinessConfirmed(result);
                // Examples: a 200 with Success false is retryable, a 503 is retryable, and a 400
                // without the retry header is a final failure.
                var retryableOrUnknown = status >= 500 || status == 408 || status == 425 || status == 429
                                          || isOutcomeUnknown || hasRetryHeader
                                          || (response.IsSuccessStatusCode && !confirmed);
                // Every reply that reaches this point is recorded with its status, content type,
                // raw body and both flags, whether it succeeded or not.
                _durableOperations.RecordResponse(operation.OperationId, (int)response.StatusCode, response.Content?.Headers?.ContentType?.ToString(), body, confirmed, retryableOrUnknown);
                return new DurableSendResult<TResult>
                {
                    OperationId = operation.OperationId,
                    StatusCode = (int)response.StatusCode,
                    ReasonPhrase = response.ReasonPhrase,
                    ResponseBody = body,
                    Result = result,
                    Code = code,
                    Detail = detail,
                    RetryAfterSeconds = retryAfter,
                    RetryableOrOutcomeUnknown = retryableOrUnknown
                };
            }
            catch (HttpRequestException ex)
            {
                // Recording is best effort. The original exception is rethrown so EnviarAtomico
                // can decide whether to retry.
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
        /// Builds or finds the stored operation for a request. The body key is blanked while
        /// serializing, so the hash covers only business data. The store then receives the hash,
        /// the chosen key and a callback that serializes the body with a given key. The operation
        /// id it returns is written back into the body.
        /// </summary>
        private DurableHttpOperation PrepareDurableOperation<TInput>(string endpoint, TInput input, string requestedKey, Func<string> readBodyKey, Action<string> writeBodyKey)
            where TInput : class
        {
            var bodyKey = readBodyKey() ?? string.Empty;
            // A mismatch is rejected only when both keys parse as GUIDs. A non-GUID on either side
            // falls through, and the requested key then takes precedence.
            if (!string.IsNullOrWhiteSpace(requestedKey) && Guid.TryParse(requestedKey, out _) && Guid.TryParse(bodyKey, out _)
                && !string.Equals(requestedKey, bodyKey, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("La clave solicitada no coincide exactamente con la clave del cuerpo.");
            }
            // Compatibilidad: muchos contratos existentes llevan IdempotencyKey en
            // el objeto serializado. Su valor no forma parte del hash operacional.
            writeBodyKey(string.Empty);
            // Because the key was blanked just above, two sends of the same data with different
            // keys hash alike. The finally restores the original key even if serialization throws.
            string payloadTemplate;
            try { payloadTemplate = System.Text.Json.JsonSerializer.Serialize(input, DurableJsonOptions); }
            finally { writeBodyKey(bodyKey); }
            // Example: a null requested key with body key "abc" gives "abc". A requested key is
            // preferred whenever it is not blank.
            var candidateKey = !string.IsNullOrWhiteSpace(requestedKey) ? requestedKey : bodyKey;
            // The callback writes the key it is given into the body before serializing, so a
            // stored payload carries the key the store passed in.
            var operation = _durableOperations.GetOrCreate(
                "POST", endpoint, DurableHttpOperationStore.ComputePayloadHash(payloadTemplate), candidateKey,
                key =>
                {
                    writeBodyKey(key);
                    return System.Text.Json.JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // After this, the caller's object holds the operation id. That is why EnviarAtomico
            // can retry using input.IdempotencyKey.
            writeBodyKey(operation.OperationId);
            return operation;
        }

        /// <summary>
        /// Swallows store failures so they cannot replace the transport exception that is being
        /// rethrown.
        /// </summary>
        private void TryRecordTransportFailure(string operationId, string error)
        {
            try { _durableOperations.RecordTransportFailure(operationId, error); }
            catch { }
        }

        /// <summary>
        /// Converts a Retry-After header into whole seconds, rounding up and never returning a
        /// negative value.
        /// </summary>
        private static int? ReadRetryAfterSeconds(System.Net.Http.HttpResponseMessage response)
        {
            if (response == null) return null;
            try
            {
                // A delta of 1.2 seconds gives 2; a delta of exactly 3 seconds gives 3.
                if (response.Headers.RetryAfter?.Delta.HasValue == true)
                    return Math.Max(0, (int)Math.Ceiling(response.Headers.RetryAfter.Delta.Value.TotalSeconds));
                // A date already in the past gives 0 rather than a negative wait.
                if (response.Headers.RetryAfter?.Date.HasValue == true)
                    return Math.Max(0, (int)Math.Ceiling((response.Headers.RetryAfter.Date.Value - DateTimeOffset.UtcNow).TotalSeconds));
            }
            catch { }
            // A missing header, a malformed value or an exception while reading yields null.
            return null;
        }

        /// <summary>
        /// Reads problem-details style fields from a JSON object body, with detail falling back to
        /// an "error" string.
        /// </summary>
        private static void ReadProblemDetails(string responseBody, out string code, out string detail)
        {
            code = null;
            detail = null;
            if (string.IsNullOrWhiteSpace(responseBody)) return;
            try
            {
                using var document = System.Text.Json.JsonDocument.Parse(responseBody);
                var root = document.RootElement;
                // Arrays, strings and other non-object roots leave both outputs null, and so does
                // malformed JSON through the catch below.
                if (root.ValueKind != System.Text.Json.JsonValueKind.Object) return;
                if (root.TryGetProperty("code", out var codeElement) && codeElement.ValueKind == System.Text.Json.JsonValueKind.String)
                    code = codeElement.GetString();
                if (root.TryGetProperty("detail", out var detailElement) && detailElement.ValueKind == System.Text.Json.JsonValueKind.String)
                    detail = detailElement.GetString();
                // "error" is used only when detail is missing or blank, so a body containing both
                // keeps detail.
                if (string.IsNullOrWhiteSpace(detail) && root.TryGetProperty("error", out var errorElement) && errorElement.ValueKind == System.Text.Json.JsonValueKind.String)
                    detail = errorElement.GetString();
            }
            catch (System.Text.Json.JsonException) { }
        }

        /// <summary>
        /// Asks the server for the recorded state of an operation id, independently of the local
        /// durable store.
        /// </summary>
        public async Task<IdempotencyStatusDto> ConsultarEstadoOperacionAsync(string operationId)
        {
            // A non-GUID id returns null without any request. The D format normalizes the id, so a
            // braced GUID is sent in hyphenated form.
            if (!Guid.TryParse(operationId ?? "", out var op)) return null;
            using var resp = await _http.GetAsync($"api/idempotencia/{op:D}").ConfigureAwait(false);
            // Si el backend aún no tiene endpoint de idempotencia (versión
            // anterior), 404 se entrega como null y la UI cae a reconciliación.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound) return null;
            // Any non-success status other than 404 throws HttpRequestException to the caller.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<IdempotencyStatusDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Criterio uniforme antes de reintentar (crítico): la factura SÍ se grabó
        /// únicamente cuando el registro idempotente quedó COMPLETADA con código
        /// HTTP de éxito. Si es null/desconocido/VENCIDA/HTTP>=500 se trata como NO grabada.
        /// </summary>
        public static bool EstadoOperacionGrabada(IdempotencyStatusDto estado)
            => estado != null
                && string.Equals(estado.estado, "COMPLETADA", StringComparison.OrdinalIgnoreCase)
                && estado.codigoRespuesta.HasValue
                && estado.codigoRespuesta.Value >= 200 && estado.codigoRespuesta.Value < 300;

        /// <summary>
        /// Indica una falla de negocio declarada por el backend (FALLIDA o COMPLETADA
        /// con código HTTP de error). Un estado desconocido/null sigue siendo ambiguo
        /// y no se considera una falla declarada.
        /// </summary>
        public static bool EstadoOperacionNoGrabada(IdempotencyStatusDto estado)
        {
            // Null is not a declared failure. Together with EstadoOperacionGrabada, this leaves
            // null, unknown states and COMPLETADA without a code as ambiguous, with both checks
            // false.
            if (estado == null) return false;
            if (string.Equals(estado.estado, "FALLIDA", StringComparison.OrdinalIgnoreCase)) return true;
            // Example: COMPLETADA with 409 is a declared failure, while COMPLETADA with 201 is
            // not, since EstadoOperacionGrabada is true for it.
            if (string.Equals(estado.estado, "COMPLETADA", StringComparison.OrdinalIgnoreCase)
                && estado.codigoRespuesta.HasValue)
                return !EstadoOperacionGrabada(estado);
            // Any other state, such as one still in progress, is not a declared failure.
            return false;
        }

        /// <summary>Marca la operación durable local como aplicada.</summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Any store exception is reported as false, so callers cannot tell a store failure
            // from MarkApplied returning false.
            try { return _durableOperations.MarkApplied(idempotencyKey); }
            catch { return false; }
        }

        /// <summary>ObtenerTodoGridControlSoloFacturasPaginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlSoloFacturasPaginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-solo-facturas-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControlSoloFacturas_olapPaginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlSoloFacturas_olapPaginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-solo-facturas-olap-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControlSoloFacturas_olap_2Paginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlSoloFacturas_olap_2Paginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-solo-facturas-olap-2-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControlConNotasPaginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlConNotasPaginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-con-notas-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControlConNotas_olapPaginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlConNotas_olapPaginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-con-notas-olap-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControlConNotas_olap_2Paginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlConNotas_olap_2Paginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-con-notas-olap-2-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControl_TransportePaginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControl_TransportePaginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-transporte-paginado", filtro, codempresa).ConfigureAwait(false);
        /// <summary>ObtenerTodoGridControlPaginado.</summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlPaginado(FacturaPaginadoFiltroDto filtro, int codempresa) => await PostPaginado("api/factura/obtener-todo-grid-control-paginado", filtro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Unlike the GetTabla helpers, this method throws on 404 and 400. A JSON null body becomes
        /// an empty table.
        /// </summary>
        public async Task<FacturaTablaDto> ObtenerTodoGridControlSoloFacturas_olap(string vSucursal, int codempresa)
        {
            var url = $"api/factura/obtener-todo-grid-control-solo-facturas-olap?vSucursal={Uri.EscapeDataString(vSucursal ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        public async Task<FacturaTodosPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio)
        {
            // The paging arguments are passed as given, with no range check on this side.
            var url = $"api/factura/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}&inicio={inicio}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTodosPaginadoResultDto>().ConfigureAwait(false) ?? new FacturaTodosPaginadoResultDto();
        }

        public async Task<FacturaTodosPaginadoResultDto> ObtenerTodosPaginadoBusqueda(FacturaTodosPaginadoBusquedaInputDto input)
        {
            // A null input is replaced by an empty search DTO so the server always receives an
            // object.
            using var resp = await _http.PostAsJsonAsync("api/factura/obtener-todos-paginado-busqueda", input ?? new FacturaTodosPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTodosPaginadoResultDto>().ConfigureAwait(false) ?? new FacturaTodosPaginadoResultDto();
        }

        public async Task ActualizarNroAutorizacion(int codfactura, string nroautorizacion, int codempresa)
        {
            var url = $"api/factura/actualizar-nroautorizacion?codfactura={codfactura}&nroautorizacion={Uri.EscapeDataString(nroautorizacion ?? "")}&codempresa={codempresa}";
            // POST with no body: all data travels in the query string, with text values escaped
            // through Uri.EscapeDataString.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRI(string status, int codfactura, int codempresa)
        {
            var url = $"api/factura/actualizar-status-sri?status={Uri.EscapeDataString(status ?? "")}&codfactura={codfactura}&codempresa={codempresa}";
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRI_ALL(int codempresa, DateTime fecha)
        {
            // Invariant formatting keeps the date as a four-digit year, month and day, whatever
            // the current culture's calendar.
            var url = FormattableString.Invariant($"api/factura/actualizar-status-sri-all?codempresa={codempresa}&fecha={fecha:yyyy-MM-dd}");
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ObtenerCorreoCliente(int codfactura, int codempresa)
        {
            var url = $"api/factura/obtener-correo-cliente?codfactura={codfactura}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body text is returned as is, without JSON decoding.
            return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        #region Carga / Consulta paginada (control)

        /// <summary>
        /// The Cargar methods throw on any non-success status and turn a JSON null body into an
        /// empty row DTO.
        /// </summary>
        public async Task<FacturaRowDto> CargarPorId(int codfactura, int codempresa)
        {
            var url = $"api/factura/cargar-por-id?codfactura={codfactura}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaRowDto>().ConfigureAwait(false) ?? new FacturaRowDto();
        }

        public async Task<FacturaRowDto> CargarPorDocumento(string documento, int codempresa)
        {
            var url = $"api/factura/cargar-por-documento?documento={Uri.EscapeDataString(documento ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaRowDto>().ConfigureAwait(false) ?? new FacturaRowDto();
        }

        public async Task<FacturaRowDto> CargarPorNroControl(string nrocontrol, int codempresa)
        {
            var url = $"api/factura/cargar-por-nrocontrol?nrocontrol={Uri.EscapeDataString(nrocontrol ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaRowDto>().ConfigureAwait(false) ?? new FacturaRowDto();
        }

        /// <summary>
        /// Both text arguments are escaped separately, and a null becomes an empty value instead of
        /// being omitted.
        /// </summary>
        public async Task<FacturaRowDto> CargarPorDocumentoCliente(string documento, string codcliente, int codempresa)
        {
            var url = $"api/factura/cargar-por-documento-cliente?documento={Uri.EscapeDataString(documento ?? "")}&codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaRowDto>().ConfigureAwait(false) ?? new FacturaRowDto();
        }

        /// <summary>
        /// The form DTO follows the same rule: it throws on failure and falls back to an empty DTO
        /// on a null body.
        /// </summary>
        public async Task<FacturaCargaFormDto> CargarParaForm(int codfactura, int codempresa)
        {
            var url = $"api/factura/cargar-para-form?codfactura={codfactura}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaCargaFormDto>().ConfigureAwait(false) ?? new FacturaCargaFormDto();
        }

        /// <summary>
        /// Unlike GetBool, a 404 or 400 here throws instead of giving false.
        /// </summary>
        public async Task<bool> ExisteRegFactura(string factura, int codempresa)
        {
            var url = $"api/factura/existe-reg-factura?factura={Uri.EscapeDataString(factura ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<FacturaTablaDto> ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            var url = $"api/factura/obtener-todos-criterio2?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        public async Task<FacturaTablaDto> ObtenerTodosCriterio2PorSucursal(string criterio, string sucursal, int codempresa)
        {
            var url = $"api/factura/obtener-todos-criterio2-por-sucursal?criterio={Uri.EscapeDataString(criterio ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        /// <summary>
        /// Throws on any non-success status, unlike GetTabla, which maps 404 and 400 to an empty
        /// table.
        /// </summary>
        public async Task<FacturaTablaDto> IniciaFactura(string vSucursal, int codempresa)
        {
            var url = $"api/factura/inicia-factura?vSucursal={Uri.EscapeDataString(vSucursal ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        public async Task<FacturaTablaDto> IniciaFacturaTodas(int codempresa)
        {
            var url = $"api/factura/inicia-factura-todas?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        /// <summary>
        /// 404 and 400 are read as false, other failures throw, and a 2xx must carry a JSON
        /// boolean.
        /// </summary>
        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return false;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public Task<bool> ExisteReg(int codfactura, int codempresa)
            => GetBool($"api/factura/existe-reg?codfactura={codfactura}&codempresa={codempresa}");

        public Task<bool> ExisteRegSer(string serie, int codempresa)
            => GetBool($"api/factura/existe-reg-ser?serie={Uri.EscapeDataString(serie ?? "")}&codempresa={codempresa}");

        public Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa)
            => GetBool($"api/factura/existe-pedido-relacionado?codpedido={codpedido}&codempresa={codempresa}");

        public Task<bool> ExisteEntregaRelacionada(int codentrega, int codempresa)
            => GetBool($"api/factura/existe-entrega-relacionada?codentrega={codentrega}&codempresa={codempresa}");

        public Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
            => GetBool($"api/factura/existe-cotizacion-relacionado?codcotizacion={codcotizacion}&codempresa={codempresa}");

        public async Task<string> ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            var url = $"api/factura/obtener-tipo-caja-correlativo?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Returned as raw body text, so any quoting or whitespace in the reply is kept.
            return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<FacturaTablaDto> Top1(int codfactura, int codempresa)
        {
            var url = $"api/factura/top1?codfactura={codfactura}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        /// <summary>
        /// Shared by the paginated grid queries. The filter goes in the JSON body and the company
        /// in the query string; a null filter is sent as an empty filter DTO.
        /// </summary>
        private async Task<FacturaTablaDto> PostPaginado(string ruta, FacturaPaginadoFiltroDto filtro, int codempresa)
        {
            using var resp = await _http.PostAsJsonAsync($"{ruta}?codempresa={codempresa}", filtro ?? new FacturaPaginadoFiltroDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        public Task<OperacionDesacopladaResultDto> EliminarRetencionc(EliminarRetencioncRequestDto input)
            => EliminarRetencionc(input, null);

        public Task<OperacionDesacopladaResultDto> EliminarRetencionc(EliminarRetencioncRequestDto input, string idempotencyKey)
            => PostOperacionDesacoplada("api/factura/retencionc/eliminar", input, idempotencyKey);

        public Task<OperacionDesacopladaResultDto> EliminarArticuloProv4(EliminarArticuloProv4RequestDto input)
            => EliminarArticuloProv4(input, null);

        public Task<OperacionDesacopladaResultDto> EliminarArticuloProv4(EliminarArticuloProv4RequestDto input, string idempotencyKey)
            => PostOperacionDesacoplada("api/factura/articulo-prov4/eliminar", input, idempotencyKey);

        public Task<OperacionDesacopladaResultDto> ActualizarContactoCliente(ActualizarContactoClienteRequestDto input)
            => ActualizarContactoCliente(input, null);

        public Task<OperacionDesacopladaResultDto> ActualizarContactoCliente(ActualizarContactoClienteRequestDto input, string idempotencyKey)
            => PostOperacionDesacoplada("api/factura/cliente/contacto", input, idempotencyKey);

        /// <summary>
        /// Posts an operation whose result DTO carries its own success flag. A parsed body is
        /// returned whatever the HTTP status. An unreadable body gives HTTP_SIN_BODY, and any
        /// exception, timeouts included, gives TRANSPORTE.
        /// </summary>
        private async Task<OperacionDesacopladaResultDto> PostOperacionDesacoplada<TInput>(string ruta, TInput input, string idempotencyKey) where TInput : class
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Post, ruta);
                request.Content = JsonContent.Create(input);
                // Without a caller key, the helper's Apply is used; with one, ApplyExact receives
                // the given value.
                if (string.IsNullOrWhiteSpace(idempotencyKey))
                    IdempotencyKeyHelper.Apply(request);
                else
                    IdempotencyKeyHelper.ApplyExact(request, idempotencyKey);
                using var resp = await _http.SendAsync(request).ConfigureAwait(false);
                OperacionDesacopladaResultDto result = null;
                // Si el cuerpo de la respuesta no puede leerse como resultado
                // (por ejemplo, un error HTTP con otro formato), no se propaga
                // la excepción: se devuelve un resultado de error con el código HTTP.
                try { result = await resp.Content.ReadFromJsonAsync<OperacionDesacopladaResultDto>().ConfigureAwait(false); }
                catch { result = null; }
                // Example: a 500 whose body is not this DTO, with reason phrase "Internal Server
                // Error", gives "HTTP 500: Internal Server Error" and Code HTTP_SIN_BODY.
                return result ?? new OperacionDesacopladaResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: " + (resp.ReasonPhrase ?? "respuesta sin cuerpo"),
                    Code = "HTTP_SIN_BODY"
                };
            }
            catch (Exception ex) { return new OperacionDesacopladaResultDto { Success = false, Error = ex.Message, Code = "TRANSPORTE" }; }
        }

        /// <summary>Guarda la info adicional de una factura.</summary>
        public async Task<InfoAdicionalFacturaResultDto> GuardarInfoAdicionalFactura(InfoAdicionalFacturaInputDto input)
        {
            // Declared outside the try so the finally can dispose it on every path, including when
            // reading the body throws.
            System.Net.Http.HttpResponseMessage resp = null;
            try
            {
                resp = await _http.PostAsJsonAsync("api/factura/info-adicional", input).ConfigureAwait(false);
                InfoAdicionalFacturaResultDto result = null;
                // Igual que en PostOperacionDesacoplada: si el cuerpo no puede
                // leerse como resultado, se devuelve un error con el código HTTP.
                try { result = await resp.Content.ReadFromJsonAsync<InfoAdicionalFacturaResultDto>().ConfigureAwait(false); }
                catch { result = null; }
                // A parsed body is returned even for an error status, so Success in the DTO, not
                // the HTTP code, decides the outcome.
                if (result != null) return result;
                return new InfoAdicionalFacturaResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {(resp.ReasonPhrase ?? "respuesta sin cuerpo")}",
                    PasoQueFallo = "http_response_sin_body",
                    Codfactura = input?.Codfactura ?? 0
                };
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // Codfactura is echoed from the input, or 0 when the input is null, so the caller
                // can match the failure to its invoice.
                return new InfoAdicionalFacturaResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error", Codfactura = input?.Codfactura ?? 0 };
            }
            catch (System.Threading.Tasks.TaskCanceledException ex)
            {
                return new InfoAdicionalFacturaResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout", Codfactura = input?.Codfactura ?? 0 };
            }
            catch (Exception ex)
            {
                return new InfoAdicionalFacturaResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected", Codfactura = input?.Codfactura ?? 0 };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// The GET helpers below share one rule: 404 and 400 give an empty default (an empty table,
        /// "" or 0), other non-success statuses throw, and a success is read from the body.
        /// </summary>
        private async Task<FacturaTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return new FacturaTablaDto();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false) ?? new FacturaTablaDto();
        }

        private async Task<string> GetStr(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // The success body is returned as raw text, with no JSON decoding.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return "";
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private async Task<int> GetInt(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 2xx body must be a JSON number; anything else makes the read throw.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return 0;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Bodiless POST; any non-success status throws.
        /// </summary>
        private async Task PostVoid(string url)
        {
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Escapes a value for a query string, treating null as empty. The one-line wrappers below
        /// rely on it.
        /// </summary>
        private static string E(string v) => Uri.EscapeDataString(v ?? "");

        public Task<FacturaTablaDto> ObtenerTodosCriterio(string criterio, int codempresa)
            => GetTabla($"api/factura/obtener-todos-criterio?criterio={E(criterio)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> ObtenerTodosCriterioxCliente(string criterio, string codcliente, int codempresa)
            => GetTabla($"api/factura/obtener-todos-criterio-x-cliente?criterio={E(criterio)}&codcliente={E(codcliente)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> ObtenerTodosCriterioM(string criterio, int codempresa)
            => GetTabla($"api/factura/obtener-todos-criterio-m?criterio={E(criterio)}&codempresa={codempresa}");

        /// <summary>
        /// Both the SQL criterion and the plain criterion are sent as escaped query values. No
        /// other filtering is applied to them here.
        /// </summary>
        public Task<FacturaTablaDto> ObtenerTodosCriterioNota(string sqlcriterio, string criterio, int codempresa)
            => GetTabla($"api/factura/obtener-todos-criterio-nota?sqlcriterio={E(sqlcriterio)}&criterio={E(criterio)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> ObtenerTodosCriterioCoti(string sqlcriterio, string criterio, int codempresa)
            => GetTabla($"api/factura/obtener-todos-criterio-coti?sqlcriterio={E(sqlcriterio)}&criterio={E(criterio)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> ObtenerTodoGridControl(string vSucursal, int codempresa)
            => GetTabla($"api/factura/obtener-todo-grid-control?vSucursal={E(vSucursal)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> ObtenerTodoGridControlSoloFacturas(string vSucursal, int codempresa)
            => GetTabla($"api/factura/obtener-todo-grid-control-solo-facturas?vSucursal={E(vSucursal)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> VentasPorCliente(int codempresa, string codcliente)
            => GetTabla($"api/factura/ventas-por-cliente?codempresa={codempresa}&codcliente={E(codcliente)}");

        /// <summary>
        /// The only query here without a company parameter.
        /// </summary>
        public Task<FacturaTablaDto> NumeroSemana()
            => GetTabla("api/factura/numero-semana");

        public Task<FacturaTablaDto> InfoAdicional(int codfactura, int codempresa)
            => GetTabla($"api/factura/info-adicional?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FacturaTablaDto> InfoAdicional2(int codfactura, int codempresa)
            => GetTabla($"api/factura/info-adicional2?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FacturaTablaDto> NumeracionEmitida(string serie, int codempresa)
            => GetTabla($"api/factura/numeracion-emitida?serie={E(serie)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> InfoSerie_TipoFacturacion(int codfactura, int codempresa)
            => GetTabla($"api/factura/info-serie-tipo-facturacion?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FacturaTablaDto> FacturasEmitidas(int codempresa)
            => GetTabla($"api/factura/facturas-emitidas?codempresa={codempresa}");

        public Task<FacturaTablaDto> FacturasMalNumerada(int factura, string sucursal, int codempresa)
            => GetTabla($"api/factura/facturas-mal-numerada?factura={factura}&sucursal={E(sucursal)}&codempresa={codempresa}");

        /// <summary>
        /// The date is sent as the caller's string, escaped but neither parsed nor formatted.
        /// </summary>
        public Task<FacturaTablaDto> TotalRetenido(string sucursal, string fecha, int codempresa)
            => GetTabla($"api/factura/total-retenido?sucursal={E(sucursal)}&fecha={E(fecha)}&codempresa={codempresa}");

        public Task<FacturaTablaDto> ResumenSucursal(string sucursal, string vendedor, string fecha, int codempresa)
            => GetTabla($"api/factura/resumen-sucursal?sucursal={E(sucursal)}&vendedor={E(vendedor)}&fecha={E(fecha)}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 gives "", so an empty string also stands for a missing record.
        /// </summary>
        public Task<string> ObtenerFacturaAutorizacion(string nroautorizacion, int codempresa)
            => GetStr($"api/factura/obtener-factura-autorizacion?nroautorizacion={E(nroautorizacion)}&codempresa={codempresa}");

        public Task<string> ObtenerEstado(int codfactura, int codempresa)
            => GetStr($"api/factura/obtener-estado?codfactura={codfactura}&codempresa={codempresa}");

        public Task<string> ObtenerTotalSucursal(string sucursal, string vendedor, string fecha, int codempresa)
            => GetStr($"api/factura/obtener-total-sucursal?sucursal={E(sucursal)}&vendedor={E(vendedor)}&fecha={E(fecha)}&codempresa={codempresa}");

        public Task<string> ObtenerCorreoProveedor(int codretencion, int codempresa)
            => GetStr($"api/factura/obtener-correo-proveedor?codretencion={codretencion}&codempresa={codempresa}");

        public Task<string> ObtenerCorreoProveedorPorCodigo(string proveedor, int codempresa)
            => GetStr($"api/factura/obtener-correo-proveedor-codigo?proveedor={E(proveedor)}&codempresa={codempresa}");

        public Task<string> ObtenerCorreoPorCliente(string codcliente, int codempresa)
            => GetStr($"api/factura/obtener-correo-por-cliente?codcliente={E(codcliente)}&codempresa={codempresa}");

        public Task<string> ObtenerCorreoProveedorLIQ_Compra(int codcompra, int codempresa)
            => GetStr($"api/factura/obtener-correo-proveedor-liq-compra?codcompra={codcompra}&codempresa={codempresa}");

        public Task<string> ObtenerCorreoClienteNC(int codDevolucion, int codempresa)
            => GetStr($"api/factura/obtener-correo-cliente-nc?codDevolucion={codDevolucion}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 gives 0, so a result of 0 cannot be told apart from a missing one.
        /// </summary>
        public Task<int> ObtenerNumero(int codempresa)
            => GetInt($"api/factura/obtener-numero?codempresa={codempresa}");

        /// <summary>
        /// Goes through GetBool, so unlike ExisteRegFactura a 404 or 400 reads as false here.
        /// </summary>
        public Task<bool> ExisteRegFacturaClaveAcc(string nroautorizacion, int codempresa)
            => GetBool($"api/factura/existe-reg-factura-clave-acc?nroautorizacion={E(nroautorizacion)}&codempresa={codempresa}");

        public Task<bool> ExisteRegFacturaExcepto(string factura, int codempresa, int vfactura)
            => GetBool($"api/factura/existe-reg-factura-excepto?factura={E(factura)}&codempresa={codempresa}&vfactura={vfactura}");

        public Task<bool> ExisteRegClaveAccFacturaExcepto(string nroautorizacion, int codempresa, int vfactura)
            => GetBool($"api/factura/existe-reg-clave-acc-factura-excepto?nroautorizacion={E(nroautorizacion)}&codempresa={codempresa}&vfactura={vfactura}");

        public Task<bool> ExisteDespachoRelacionado(int codfactura, int codempresa)
            => GetBool($"api/factura/existe-despacho-relacionado?codfactura={codfactura}&codempresa={codempresa}");

        public async Task<FacturaPosicionDto> ObtenerPosicion(int codfactura, int codempresa, int registrospagina)
        {
            var url = $"api/factura/obtener-posicion?codfactura={codfactura}&codempresa={codempresa}&registrospagina={registrospagina}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaPosicionDto>().ConfigureAwait(false) ?? new FacturaPosicionDto();
        }

        /// <summary>
        /// Throws on any non-success status. This write has no idempotency key and no durable
        /// record.
        /// </summary>
        public async Task GuardarFactura(FacturaGuardarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/factura/guardar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public Task Eliminar(int codfactura, int codempresa)
            => PostVoid($"api/factura/eliminar?codfactura={codfactura}&codempresa={codempresa}");

        /// <summary>
        /// Goes through PostVoid, so a non-success status surfaces as an exception rather than a
        /// result DTO.
        /// </summary>
        public Task ActualizarFacturaEliminada(string serie, int codfactura, int codempresa)
            => PostVoid($"api/factura/actualizar-factura-eliminada?serie={E(serie)}&codfactura={codfactura}&codempresa={codempresa}");

        /// <summary>Flujo que refleja cualquier respuesta de error como excepción. La variante durable es <see cref="AnularFacturaAtomico(FacturaAnulacionInputDto)"/>.</summary>
        public Task AnularFactura(int codfactura, int codempresa)
            => PostVoid($"api/factura/anular-factura?codfactura={codfactura}&codempresa={codempresa}");

        /// <summary>
        /// Durable cancellation through the ordinary client. Unlike EnviarAtomico, there is no
        /// transport retry, and only the key is copied onto the server DTO. Without a body, the
        /// error text uses the reason phrase only.
        /// </summary>
        public async Task<FacturaAnulacionResultDto> AnularFacturaAtomico(FacturaAnulacionInputDto input)
        {
            input ??= new FacturaAnulacionInputDto();
            try
            {
                // The caller's IdempotencyKey is both the requested key and the body key, so no
                // mismatch can be raised. After preparation, it holds the operation id.
                var send = await EnviarDurableAsync<FacturaAnulacionInputDto, FacturaAnulacionResultDto>(_http, "api/factura/anular-atomico", input, input.IdempotencyKey,
                    readBodyKey: () => input.IdempotencyKey,
                    writeBodyKey: value => input.IdempotencyKey = value,
                    (FacturaAnulacionResultDto value) => value != null && value.Success).ConfigureAwait(false);
                // Retryable flags, status code and problem-details fields from the send are not
                // copied onto this DTO.
                if (send.Result != null)
                {
                    send.Result.IdempotencyKey = send.OperationId;
                    return send.Result;
                }
                return new FacturaAnulacionResultDto
                {
                    Success = false,
                    Codfactura = input.Codfactura,
                    IdempotencyKey = send.OperationId,
                    Error = $"HTTP {send.StatusCode}: {(send.ReasonPhrase ?? "respuesta sin cuerpo")}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex) { return new FacturaAnulacionResultDto { Success = false, Codfactura = input.Codfactura, IdempotencyKey = input.IdempotencyKey, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" }; }
            catch (TaskCanceledException ex) { return new FacturaAnulacionResultDto { Success = false, Codfactura = input.Codfactura, IdempotencyKey = input.IdempotencyKey, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" }; }
            catch (Exception ex) { return new FacturaAnulacionResultDto { Success = false, Codfactura = input.Codfactura, IdempotencyKey = input.IdempotencyKey, Error = "No se pudo preparar o confirmar la anulacion durable: " + ex.Message, PasoQueFallo = "durable_operation" }; }
        }

        public Task AnularFactura_Revertir(int codfactura, int codempresa)
            => PostVoid($"api/factura/anular-factura-revertir?codfactura={codfactura}&codempresa={codempresa}");

        public Task ActualizarGuia(string ordencompra, string documento, int codempresa)
            => PostVoid($"api/factura/actualizar-guia?ordencompra={E(ordencompra)}&documento={E(documento)}&codempresa={codempresa}");

        public Task ActualizarFactura(int codfactura, int codempresa, string nroautorizacion, string serie, string docum)
            => PostVoid($"api/factura/actualizar-factura?codfactura={codfactura}&codempresa={codempresa}&nroautorizacion={E(nroautorizacion)}&serie={E(serie)}&docum={E(docum)}");

        /// <summary>
        /// Invariant formatting sends both dates to the second with no time-zone offset.
        /// </summary>
        public Task ActualizarTipoFactura(int codfactura, int codempresa, string documento, string clave, DateTime fecemis, DateTime fecvenc)
            => PostVoid(FormattableString.Invariant($"api/factura/actualizar-tipo-factura?codfactura={codfactura}&codempresa={codempresa}&documento={E(documento)}&clave={E(clave)}&fecemis={fecemis:yyyy-MM-ddTHH:mm:ss}&fecvenc={fecvenc:yyyy-MM-ddTHH:mm:ss}"));

        public Task ActualizarArqueo(int codarqueo, int factura, int codempresa)
            => PostVoid($"api/factura/actualizar-arqueo?codarqueo={codarqueo}&factura={factura}&codempresa={codempresa}");

        public Task ActualizarFormadepago(string formadepago, int factura, int codempresa)
            => PostVoid($"api/factura/actualizar-formadepago?formadepago={E(formadepago)}&factura={factura}&codempresa={codempresa}");

        #endregion

        #region Configuración transporte

        /// <summary>
        /// Each call creates a new ConfiguracionTransporteApiClient and delegates to it. Nothing
        /// from this instance, such as its clients or store, is passed along.
        /// </summary>
        public Task<ConfiguracionTransporteDto> ObtenerConfiguracionTransporte(int codempresa, string codsucursal)
            => new ConfiguracionTransporteApiClient().Obtener(codempresa, codsucursal);

        public Task GuardarConfiguracionTransporteEmpresa(ConfiguracionTransporteEmpresaGuardarDto input)
            => new ConfiguracionTransporteApiClient().GuardarEmpresa(input);

        public Task GuardarConfiguracionTransporteSucursal(ConfiguracionTransporteSucursalGuardarDto input)
            => new ConfiguracionTransporteApiClient().GuardarSucursal(input);

        #endregion
    }
}
