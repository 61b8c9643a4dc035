/*
 * Wraps calls to an HTTP authorization service for SRI documents and reports failures as
 * SriAuthorizationClientResult values instead of throwing, so callers branch on Error and
 * Operation rather than catching. AuthorizeFromDocumentAsync resolves an idempotency key,
 * validates and serializes the request, then POSTs it. GetOperationAsync and the two
 * GetCurrentDocumentOperationAsync overloads check their identifiers locally and then GET by URL.
 * All three paths pass the status code and body to ParseResponse, which accepts an operation only
 * for 200, 202 or 422 and otherwise builds an error from a sanitized problem body. Transport
 * failures map to fixed codes: timeouts and network errors are marked retryable, and caller
 * cancellation is not.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Typed client for the durable ArtemisAPI SRI authorization service.
    /// </summary>
    public sealed class SriAuthorizationApiClient
    {
        /// <summary>
        /// Shared by request serialization and by operation and problem deserialization: property
        /// names are written in camelCase and matched case-insensitively on read, so 'operationId'
        /// and 'OperationId' bind to the same property.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        /// <summary>
        /// A relative URI, so the injected HttpClient must have a BaseAddress for the send to
        /// succeed.
        /// </summary>
        private const string FromDocumentEndpoint = "api/sri/authorizations/from-document";
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.LongInstance client; this class never disposes the client it
        /// holds.
        /// </summary>
        public SriAuthorizationApiClient()
            : this(HttpFactory.LongInstance)
        {
        }

        /// <summary>
        /// Rejecting null at construction means no later send has to check _http.
        /// </summary>
        public SriAuthorizationApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Produces a lowercase, hyphenated 36-character GUID string (format "D"). TryResolveKey
        /// normalizes caller keys to the same shape, so generated and supplied keys look alike on
        /// the wire.
        /// </summary>
        public static string NewIdempotencyKey()
        {
            return Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// The result's IdempotencyKey echoes the key that was actually used, so a caller that
        /// passed null can read back the generated one. HttpStatusCode is 0 whenever the failure
        /// happened before a response arrived.
        /// </summary>
        public async Task<SriAuthorizationClientResult> AuthorizeFromDocumentAsync(
            SriAuthorizeDocumentRequestDto input,
            string idempotencyKey = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            string operationKey;
            // Key resolution runs before validation. Null means generate a key, and any other
            // value must parse as a non-empty GUID. An invalid key fails with an empty key in the
            // result, because none was resolved.
            if (!TryResolveKey(idempotencyKey, out operationKey))
            {
                return Failure(
                    0,
                    string.Empty,
                    CreateClientError(
                        0,
                        "IDEMPOTENCY_KEY_INVALID",
                        "La clave de idempotencia no es un GUID valido.",
                        string.Empty,
                        false));
            }

            // A validation failure keeps the resolved key in the result but never reaches the
            // network.
            SriAuthorizationClientError validationError = Validate(input);
            if (validationError != null)
            {
                return Failure(0, operationKey, validationError);
            }

            string json;
            try
            {
                // Any serializer exception becomes a non-retryable client error instead of
                // escaping to the caller.
                json = JsonSerializer.Serialize(input, JsonOptions);
            }
            catch (Exception)
            {
                return Failure(
                    0,
                    operationKey,
                    CreateClientError(
                        0,
                        "SRI_REQUEST_SERIALIZATION_FAILED",
                        "No se pudo preparar la solicitud SRI.",
                        string.Empty,
                        false));
            }

            // The request and its content are disposed when this block ends, which is after the
            // response has been read and parsed.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, FromDocumentEndpoint))
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                // The normalized key is passed, so a caller key written in braces or upper case is
                // sent in the same lowercase hyphenated form as a generated one.
                IdempotencyKeyHelper.Apply(request, operationKey);

                try
                {
                    // Non-success statuses do not throw here; ParseResponse classifies them from
                    // the status and body.
                    using (HttpResponseMessage response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                    {
                        string body = await ReadBodyAsync(response).ConfigureAwait(false);
                        // input.CodEmpresa is the company a canonical operation body must match. A
                        // body in the fallback wire format is stamped with this company instead.
                        return ParseResponse(response.StatusCode, body, input.CodEmpresa, operationKey);
                    }
                }
                catch (OperationCanceledException)
                {
                    // HttpClient reports its own timeout as an OperationCanceledException too, so
                    // the token decides the meaning. If the caller cancelled, the error is
                    // SRI_REQUEST_CANCELLED and not retryable; otherwise it is a retryable
                    // SRI_REQUEST_TIMEOUT.
                    bool cancelled = cancellationToken.IsCancellationRequested;
                    return Failure(
                        0,
                        operationKey,
                        CreateClientError(
                            0,
                            cancelled ? "SRI_REQUEST_CANCELLED" : "SRI_REQUEST_TIMEOUT",
                            cancelled
                                ? "La solicitud SRI fue cancelada."
                                : "El autorizador SRI no respondio a tiempo.",
                            string.Empty,
                            !cancelled));
                }
                catch (HttpRequestException)
                {
                    // Connection-level failures raised by HttpClient are treated as retryable.
                    return Failure(
                        0,
                        operationKey,
                        CreateClientError(
                            0,
                            "SRI_NETWORK_ERROR",
                            "No fue posible comunicarse con ArtemisAPI.",
                            string.Empty,
                            true));
                }
                catch (Exception)
                {
                    // Any other exception raised while sending, reading or parsing becomes a
                    // generic, non-retryable error.
                    return Failure(
                        0,
                        operationKey,
                        CreateClientError(
                            0,
                            "SRI_CLIENT_ERROR",
                            "No se pudo procesar la solicitud SRI.",
                            string.Empty,
                            false));
                }
            }
        }

        /// <summary>
        /// A lookup has no idempotency key, so every result from this method carries an empty
        /// IdempotencyKey.
        /// </summary>
        public async Task<SriAuthorizationClientResult> GetOperationAsync(
            Guid operationId,
            int codEmpresa,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Guid.Empty and non-positive company codes are rejected locally, without sending a
            // request.
            if (operationId == Guid.Empty || codEmpresa <= 0)
            {
                return Failure(
                    0,
                    string.Empty,
                    CreateClientError(
                        0,
                        "SRI_OPERATION_ID_INVALID",
                        "La operacion SRI o la empresa no son validas.",
                        string.Empty,
                        false));
            }

            // Example: id 3f2504e0-4f89-11d3-9a0c-0305e82c3301 and company 7 give
            // api/sri/authorizations/3f2504e0-4f89-11d3-9a0c-0305e82c3301?codEmpresa=7. Both parts
            // are plain GUID and digit text, so no escaping is needed.
            string endpoint = "api/sri/authorizations/" + operationId.ToString("D")
                + "?codEmpresa=" + codEmpresa.ToString();

            try
            {
                using (HttpResponseMessage response = await _http.GetAsync(endpoint, cancellationToken).ConfigureAwait(false))
                {
                    string body = await ReadBodyAsync(response).ConfigureAwait(false);
                    return ParseResponse(response.StatusCode, body, codEmpresa, string.Empty);
                }
            }
            catch (OperationCanceledException)
            {
                // Uses the same cancellation-versus-timeout rule as AuthorizeFromDocumentAsync.
                bool cancelled = cancellationToken.IsCancellationRequested;
                return Failure(
                    0,
                    string.Empty,
                    CreateClientError(
                        0,
                        cancelled ? "SRI_REQUEST_CANCELLED" : "SRI_REQUEST_TIMEOUT",
                        cancelled
                            ? "La consulta SRI fue cancelada."
                            : "El autorizador SRI no respondio a tiempo.",
                        string.Empty,
                        !cancelled));
            }
            catch (HttpRequestException)
            {
                return Failure(
                    0,
                    string.Empty,
                    CreateClientError(
                        0,
                        "SRI_NETWORK_ERROR",
                        "No fue posible comunicarse con ArtemisAPI.",
                        string.Empty,
                        true));
            }
            catch (Exception)
            {
                return Failure(
                    0,
                    string.Empty,
                    CreateClientError(
                        0,
                        "SRI_CLIENT_ERROR",
                        "No se pudo consultar la operacion SRI.",
                        string.Empty,
                        false));
            }
        }

        /// <summary>
        /// Finds the current operation for a document without an environment filter. It passes a
        /// null expectation to the core method, so no ambiente parameter is sent.
        /// </summary>
        public Task<SriAuthorizationClientResult> GetCurrentDocumentOperationAsync(
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return GetCurrentDocumentOperationCoreAsync(documentoId, tipoOperacion, codEmpresa, null, cancellationToken);
        }

        /// <summary>
        /// Also pins the expected environment. Only 1 and 2 are accepted, and the check happens
        /// here so the core method can trust any non-null value it receives.
        /// </summary>
        public Task<SriAuthorizationClientResult> GetCurrentDocumentOperationAsync(
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            int ambiente,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (ambiente != 1 && ambiente != 2)
            {
                // Returns a completed task instead of throwing, which keeps the failure-as-result
                // behaviour of the asynchronous paths.
                return Task.FromResult(Failure(
                    0,
                    string.Empty,
                    CreateClientError(
                        0,
                        "SRI_CURRENT_LOOKUP_INVALID",
                        "La expectativa de ambiente SRI no es valida.",
                        string.Empty,
                        false)));
            }

            return GetCurrentDocumentOperationCoreAsync(documentoId, tipoOperacion, codEmpresa, ambiente, cancellationToken);
        }

        /// <summary>
        /// Shared core of both current-operation lookups. It passes
        /// SRI_CURRENT_ENDPOINT_UNAVAILABLE as the 404 fallback, so a 404 whose problem body has no
        /// usable code reports that code instead of SRI_OPERATION_NOT_FOUND.
        /// </summary>
        private async Task<SriAuthorizationClientResult> GetCurrentDocumentOperationCoreAsync(
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            int? expectedEnvironment,
            CancellationToken cancellationToken)
        {
            // If any of the three identifiers is zero or negative, the call fails locally without
            // a request.
            if (documentoId <= 0 || tipoOperacion <= 0 || codEmpresa <= 0)
            {
                return Failure(0, string.Empty, CreateClientError(
                    0,
                    "SRI_CURRENT_LOOKUP_INVALID",
                    "La identidad del documento SRI no es valida.",
                    string.Empty,
                    false));
            }

            // Example: documentoId 123, tipoOperacion 1 and codEmpresa 7 give
            // api/sri/authorizations/current?codEmpresa=7&tipoOperacion=1&documentoId=123.
            string endpoint = "api/sri/authorizations/current?codEmpresa=" + codEmpresa.ToString()
                + "&tipoOperacion=" + tipoOperacion.ToString()
                + "&documentoId=" + documentoId.ToString();
            // The parameter is appended only when an expectation exists; for the first overload it
            // is omitted entirely rather than sent empty.
            if (expectedEnvironment.HasValue)
            {
                endpoint += "&ambiente=" + expectedEnvironment.Value.ToString();
            }

            try
            {
                using (HttpResponseMessage response = await _http.GetAsync(endpoint, cancellationToken).ConfigureAwait(false))
                {
                    string body = await ReadBodyAsync(response).ConfigureAwait(false);
                    return ParseResponse(response.StatusCode, body, codEmpresa, string.Empty, "SRI_CURRENT_ENDPOINT_UNAVAILABLE");
                }
            }
            catch (OperationCanceledException)
            {
                // The error codes match the other methods, but the timeout message here speaks of
                // confirming durable ownership instead of the authorizer not responding.
                bool cancelled = cancellationToken.IsCancellationRequested;
                return Failure(0, string.Empty, CreateClientError(
                    0,
                    cancelled ? "SRI_REQUEST_CANCELLED" : "SRI_REQUEST_TIMEOUT",
                    cancelled
                        ? "La consulta SRI fue cancelada."
                        : "No se pudo confirmar la propiedad durable SRI.",
                    string.Empty,
                    !cancelled));
            }
            catch (HttpRequestException)
            {
                return Failure(0, string.Empty, CreateClientError(
                    0,
                    "SRI_NETWORK_ERROR",
                    "No fue posible confirmar la propiedad durable SRI.",
                    string.Empty,
                    true));
            }
            catch (Exception)
            {
                // Unexpected exceptions use a lookup-specific code instead of SRI_CLIENT_ERROR.
                return Failure(0, string.Empty, CreateClientError(
                    0,
                    "SRI_CURRENT_LOOKUP_FAILED",
                    "No se pudo confirmar la propiedad durable SRI.",
                    string.Empty,
                    false));
            }
        }

        /// <summary>
        /// Classifies every HTTP reply. A 200 or 202 with a valid operation succeeds. A 422 with a
        /// valid operation returns both the operation and a rejection error. A 200 or 202 with an
        /// unusable body becomes SRI_RESPONSE_INVALID. Every other case, including a 422 without an
        /// operation, is read as a problem body. Example: a 503 with body {"code":"SRI_CONFLICT"}
        /// yields code SRI_CONFLICT, status 503 and Retryable true because of the status.
        /// </summary>
        private static SriAuthorizationClientResult ParseResponse(
            HttpStatusCode statusCode,
            string body,
            int codEmpresa,
            string idempotencyKey,
            string notFoundFallbackCode = null)
        {
            // The enum is cast to int so that statuses with no named HttpStatusCode member compare
            // the same way.
            int status = (int)statusCode;

            // 202 and 422 still contain the durable operation. No other
            // status is surfaced as a live XML/authorization result.
            if (status == 200 || status == 202 || status == 422)
            {
                // Returns null instead of throwing for an empty, malformed or non-matching body.
                SriAuthorizationOperationDto operation = TryParseOperation(body, codEmpresa);
                if (operation != null)
                {
                    // The error code comes from operation.FailureCode when it passes SafeCode,
                    // otherwise SRI_DOCUMENT_REJECTED. The trace id comes from the operation's
                    // CorrelationId.
                    if (status == 422)
                    {
                        return new SriAuthorizationClientResult
                        {
                            HttpStatusCode = status,
                            IdempotencyKey = idempotencyKey ?? string.Empty,
                            Operation = operation,
                            Error = CreateClientError(
                                status,
                                SafeCode(operation.FailureCode, "SRI_DOCUMENT_REJECTED"),
                                "El SRI rechazo el documento.",
                                SafeTraceId(operation.CorrelationId),
                                false)
                        };
                    }

                    return new SriAuthorizationClientResult
                    {
                        HttpStatusCode = status,
                        IdempotencyKey = idempotencyKey ?? string.Empty,
                        Operation = operation
                    };
                }

                // A 422 without a usable operation skips this branch and falls through to problem
                // parsing below.
                if (status == 200 || status == 202)
                {
                    return Failure(
                        status,
                        idempotencyKey,
                        CreateClientError(
                            status,
                            "SRI_RESPONSE_INVALID",
                            "ArtemisAPI devolvio una respuesta SRI no valida.",
                            string.Empty,
                            false));
                }
            }

            SafeProblem problem = TryParseProblem(body);
            // The problem's code is kept only if it is 1 to 64 letters, digits, '_' or '-';
            // otherwise DefaultErrorCode supplies one. For a 404, that default is the caller's
            // fallback code when one is given.
            string code = SafeCode(problem?.Code, DefaultErrorCode(status, notFoundFallbackCode));
            string traceId = SafeTraceId(problem?.TraceId);
            // Retryable is true when the server says so or when the status is 429, 502, 503 or
            // 504. A server value of false does not override those statuses.
            bool retryable = problem?.Retryable == true || status == 429 || status == 502 || status == 503 || status == 504;
            // Only a 409 conflict carries a current operation id, and only when the problem body
            // gives it as a GUID string.
            Guid? currentOperationId = status == 409 ? SafeCurrentOperationId(problem) : null;

            // The message is chosen locally from the code and status, so no server text reaches
            // the error message.
            return Failure(
                status,
                idempotencyKey,
                CreateClientError(
                    status,
                    code,
                    SafeMessage(code, status),
                    traceId,
                    retryable,
                    currentOperationId));
        }

        /// <summary>
        /// Makes two attempts. The first reads the contract DTO and accepts it only with a
        /// non-empty OperationId, a matching CodEmpresa and a non-blank Status. Otherwise the body
        /// is read as the wire shape keyed by Id, which needs a non-empty Id and Status. It is
        /// copied field by field into a new DTO, with nulls replaced by empty strings or arrays and
        /// CodEmpresa taken from the caller.
        /// </summary>
        private static SriAuthorizationOperationDto TryParseOperation(string body, int codEmpresa)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }

            try
            {
                SriAuthorizationOperationDto canonical = JsonSerializer.Deserialize<SriAuthorizationOperationDto>(body, JsonOptions);
                if (canonical != null
                    && canonical.OperationId != Guid.Empty
                    && canonical.CodEmpresa == codEmpresa
                    && !string.IsNullOrWhiteSpace(canonical.Status))
                {
                    // Null collections become empty arrays, so callers can enumerate Messages and
                    // Artifacts without null checks.
                    canonical.Messages = canonical.Messages ?? Array.Empty<SriAuthorizationMessageDto>();
                    canonical.Artifacts = canonical.Artifacts ?? Array.Empty<SriAuthorizationArtifactDto>();
                    return canonical;
                }

                // Accept the currently deployed ArtemisAPI wire format without
                // copying additional server diagnostic fields into the client.
                SriOperationWire wire = JsonSerializer.Deserialize<SriOperationWire>(body, JsonOptions);
                if (wire == null || wire.Id == Guid.Empty || string.IsNullOrWhiteSpace(wire.Status))
                {
                    return null;
                }

                return new SriAuthorizationOperationDto
                {
                    OperationId = wire.Id,
                    CodEmpresa = codEmpresa,
                    AccessKey = wire.AccessKey ?? string.Empty,
                    Status = wire.Status ?? string.Empty,
                    DocumentKind = wire.DocumentKind ?? string.Empty,
                    Environment = wire.Environment ?? string.Empty,
                    CreatedAt = wire.CreatedAt,
                    UpdatedAt = wire.UpdatedAt,
                    Messages = wire.Messages ?? Array.Empty<SriAuthorizationMessageDto>(),
                    Artifacts = wire.Artifacts ?? Array.Empty<SriAuthorizationArtifactDto>(),
                    FailureCode = wire.FailureCode ?? string.Empty,
                    CorrelationId = wire.CorrelationId ?? string.Empty,
                    RequestedDocumentType = wire.RequestedDocumentType ?? string.Empty,
                    IssuerId = wire.IssuerId ?? string.Empty,
                    XmlSha256 = wire.XmlSha256 ?? string.Empty,
                    AuthorizationNumber = wire.AuthorizationNumber ?? string.Empty,
                    AuthorizedAt = wire.AuthorizedAt,
                    TechnicalStatus = wire.TechnicalStatus ?? string.Empty,
                    ArtifactStatus = wire.ArtifactStatus ?? string.Empty,
                    ArtifactFailureCode = wire.ArtifactFailureCode ?? string.Empty
                };
            }
            catch (JsonException)
            {
                // JsonException covers malformed text and type mismatches, and
                // NotSupportedException covers unsupported shapes. Both mean there is no
                // operation, so the method returns null rather than throwing.
                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads code, traceId, retryable and currentOperationId from an error body. Anything
        /// unparseable yields null, which ParseResponse treats as all fields absent.
        /// </summary>
        private static SafeProblem TryParseProblem(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }

            try
            {
                return JsonSerializer.Deserialize<SafeProblem>(body, JsonOptions);
            }
            catch (JsonException)
            {
                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Never throws and never returns null. Missing content or a failed read gives an empty
        /// string, which both parsers treat as no body.
        /// </summary>
        private static async Task<string> ReadBodyAsync(HttpResponseMessage response)
        {
            if (response?.Content == null)
            {
                return string.Empty;
            }

            try
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Requires a positive CodEmpresa and TipoOperacion and a non-blank CodigoDocumento,
        /// DocumentoId and Version. Ambiente may be null but otherwise must be 1 or 2. Every
        /// violation, including null input, returns the same single error without naming the field.
        /// </summary>
        private static SriAuthorizationClientError Validate(SriAuthorizeDocumentRequestDto input)
        {
            if (input == null
                || input.CodEmpresa <= 0
                || string.IsNullOrWhiteSpace(input.CodigoDocumento)
                || string.IsNullOrWhiteSpace(input.DocumentoId)
                || input.TipoOperacion <= 0
                || (input.Ambiente != null && input.Ambiente != 1 && input.Ambiente != 2)
                || string.IsNullOrWhiteSpace(input.Version))
            {
                return CreateClientError(
                    0,
                    "SRI_CLIENT_INVALID_REQUEST",
                    "Los datos de la solicitud SRI no son validos.",
                    string.Empty,
                    false);
            }

            return null;
        }

        /// <summary>
        /// Example: "{3F2504E0-4F89-11D3-9A0C-0305E82C3301}" parses and is rewritten as
        /// 3f2504e0-4f89-11d3-9a0c-0305e82c3301. An empty string is not null, so it fails parsing
        /// rather than getting a generated key.
        /// </summary>
        private static bool TryResolveKey(string value, out string key)
        {
            key = string.Empty;
            if (value == null)
            {
                key = NewIdempotencyKey();
                return true;
            }

            Guid parsed;
            // Guid.Empty parses successfully but is still refused as a key.
            if (!Guid.TryParse(value, out parsed) || parsed == Guid.Empty)
            {
                return false;
            }

            key = parsed.ToString("D");
            return true;
        }

        /// <summary>
        /// Builds a result with an error and no operation. A null key becomes an empty string, so
        /// IdempotencyKey is never null.
        /// </summary>
        private static SriAuthorizationClientResult Failure(
            int statusCode,
            string idempotencyKey,
            SriAuthorizationClientError error)
        {
            return new SriAuthorizationClientResult
            {
                HttpStatusCode = statusCode,
                IdempotencyKey = idempotencyKey ?? string.Empty,
                Error = error
            };
        }

        /// <summary>
        /// Turns null strings into empty ones. CurrentOperationId is set only on the 409 path in
        /// ParseResponse.
        /// </summary>
        private static SriAuthorizationClientError CreateClientError(
            int statusCode,
            string code,
            string message,
            string traceId,
            bool retryable,
            Guid? currentOperationId = null)
        {
            return new SriAuthorizationClientError
            {
                HttpStatusCode = statusCode,
                Code = code ?? string.Empty,
                Message = message ?? string.Empty,
                TraceId = traceId ?? string.Empty,
                Retryable = retryable,
                CurrentOperationId = currentOperationId
            };
        }

        /// <summary>
        /// Accepts 1 to 64 characters made of letters, digits, '_' or '-'. For example,
        /// "SRI_CONFLICT" passes, while "bad code" (it has a space) or any 65-character string
        /// returns the fallback. char.IsLetterOrDigit is Unicode-aware, so accented letters also
        /// pass.
        /// </summary>
        private static string SafeCode(string value, string fallback)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Length > 64)
            {
                return fallback;
            }

            foreach (char c in value)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '-')
                {
                    return fallback;
                }
            }

            return value;
        }

        /// <summary>
        /// Same check with up to 128 characters, also allowing '.' and ':'. A failing value yields
        /// an empty string rather than a fallback.
        /// </summary>
        private static string SafeTraceId(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Length > 128)
            {
                return string.Empty;
            }

            foreach (char c in value)
            {
                if (!char.IsLetterOrDigit(c)
                    && c != '-'
                    && c != '_'
                    && c != '.'
                    && c != ':')
                {
                    return string.Empty;
                }
            }

            return value;
        }

        /// <summary>
        /// The value must be a JSON string in exact hyphenated form. A number, an object, a braced
        /// GUID, the empty GUID or a missing property (a default JsonElement of kind Undefined) all
        /// give null.
        /// </summary>
        private static Guid? SafeCurrentOperationId(SafeProblem problem)
        {
            if (problem == null || problem.CurrentOperationId.ValueKind != JsonValueKind.String)
            {
                return null;
            }

            Guid parsed;
            if (!Guid.TryParseExact(problem.CurrentOperationId.GetString(), "D", out parsed) || parsed == Guid.Empty)
            {
                return null;
            }

            return parsed;
        }

        /// <summary>
        /// Supplies the code used when the problem body has no safe code. For a 404, a non-blank
        /// caller fallback takes precedence.
        /// </summary>
        private static string DefaultErrorCode(int statusCode, string notFoundFallbackCode = null)
        {
            switch (statusCode)
            {
                case 400:
                    return "SRI_REQUEST_INVALID";
                case 401:
                    return "AUTH_REQUIRED";
                case 403:
                    return "SRI_FORBIDDEN";
                case 404:
                    return !string.IsNullOrWhiteSpace(notFoundFallbackCode) ? notFoundFallbackCode : "SRI_OPERATION_NOT_FOUND";
                case 409:
                    return "SRI_CONFLICT";
                case 422:
                    return "SRI_DOCUMENT_REJECTED";
                case 429:
                    return "RATE_LIMITED";
                case 502:
                case 503:
                case 504:
                    return "SRI_SERVICE_UNAVAILABLE";
                default:
                    return "SRI_REQUEST_FAILED";
            }
        }

        /// <summary>
        /// The certificate check runs before the status switch, so a certificate code replaces the
        /// per-status message even on statuses such as 400 or 409.
        /// </summary>
        private static string SafeMessage(string code, int statusCode)
        {
            // Certificate blockers carry a specific guidance so the operator
            // is steered to the right fix instead of a generic retry.
            if (SriAuthorizationUserMessages.IsCertificateFailure(code))
            {
                return SriAuthorizationUserMessages.CertificateBlock(code, "la empresa activa");
            }

            switch (statusCode)
            {
                case 400:
                    return "La solicitud SRI no es valida.";
                case 401:
                    return "La sesion ya no es valida.";
                case 403:
                    return "La sesion no puede ejecutar esta operacion SRI.";
                case 404:
                    return "La operacion SRI no fue encontrada.";
                case 409:
                    return "La operacion SRI entra en conflicto con otra solicitud.";
                case 422:
                    return "El SRI rechazo el documento.";
                case 429:
                    return "Hay demasiadas solicitudes SRI. Intente mas tarde.";
                case 502:
                case 503:
                case 504:
                    return "El autorizador SRI no esta disponible temporalmente.";
                default:
                    return "No se pudo procesar la operacion SRI.";
            }
        }

        /// <summary>
        /// Only these four fields are read from a problem body, and the serializer ignores any
        /// other properties. CurrentOperationId is a JsonElement so its JSON kind can be checked
        /// before parsing.
        /// </summary>
        private sealed class SafeProblem
        {
            public string Code { get; set; }
            public string TraceId { get; set; }
            public bool? Retryable { get; set; }
            public JsonElement CurrentOperationId { get; set; }
        }

        /// <summary>
        /// An alternate operation shape keyed by Id instead of OperationId and carrying no company
        /// field; TryParseOperation maps it onto the contract DTO.
        /// </summary>
        private sealed class SriOperationWire
        {
            public Guid Id { get; set; }
            public string AccessKey { get; set; }
            public string Status { get; set; }
            public string DocumentKind { get; set; }
            public string Environment { get; set; }
            /// <summary>
            /// These are non-nullable, so a body without them binds default DateTimeOffset values
            /// rather than failing.
            /// </summary>
            public DateTimeOffset CreatedAt { get; set; }
            public DateTimeOffset UpdatedAt { get; set; }
            public SriAuthorizationMessageDto[] Messages { get; set; }
            public SriAuthorizationArtifactDto[] Artifacts { get; set; }
            public string FailureCode { get; set; }
            public string CorrelationId { get; set; }
            public string RequestedDocumentType { get; set; }
            public string IssuerId { get; set; }
            public string XmlSha256 { get; set; }
            public string AuthorizationNumber { get; set; }
            public DateTimeOffset? AuthorizedAt { get; set; }
            public string TechnicalStatus { get; set; }
            public string ArtifactStatus { get; set; }
            public string ArtifactFailureCode { get; set; }
        }
    }
}
