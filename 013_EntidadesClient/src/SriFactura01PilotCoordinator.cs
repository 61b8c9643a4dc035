/*
 * Decides, per company and document, whether a type-1 document is authorized through the remote
 * SRI API or left to the local legacy circuit, and keeps in-memory state per document so repeated
 * attempts share one idempotency key. TryAuthorizeAsync serializes calls for the same document
 * with that entry's semaphore. It first asks the gateway whether the server already holds an
 * operation, and only posts a new authorization when the pilot is enabled, deferral is explicitly
 * false and no earlier post or durable ownership is recorded. Gateway replies become a pilot
 * result (Authorized, Rejected, Failed, Pending, LegacyExplicit or NotApplicable), and flags are
 * recorded on the entry. IsApiOwned and IsApiOwnedByAccessKey read those flags later so other code
 * can keep a document or access key off the legacy circuit. This class never removes an entry.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class SriFactura01PilotCoordinator
    {
        /// <summary>
        /// Error code that, together with HTTP 409 and no operation in the reply, is the only
        /// response read as the server choosing the legacy path. It is also the FailureCode of
        /// every Legacy result.
        /// </summary>
        public const string LegacyDecisionCode = "SRI_ENGINE_LEGACY";

        private readonly ISriFactura01PilotGateway _gateway;
        /// <summary>
        /// Called once per new document entry through NormalizeNewKey. Its output must parse as a
        /// non-empty GUID, or the authorization call throws.
        /// </summary>
        private readonly Func<string> _newIdempotencyKey;
        /// <summary>
        /// Keyed by company and document id. An entry keeps its idempotency key for the life of
        /// this instance, so every post for the same document carries the same key.
        /// </summary>
        private readonly ConcurrentDictionary<DocumentKey, OperationState> _operations =
            new ConcurrentDictionary<DocumentKey, OperationState>();

        public SriFactura01PilotCoordinator(
            ISriFactura01PilotGateway gateway,
            Func<string> newIdempotencyKey = null)
        {
            _gateway = gateway ?? throw new ArgumentNullException(nameof(gateway));
            // Without an injected generator, the API client's own key generator is used.
            _newIdempotencyKey = newIdempotencyKey ?? SriAuthorizationApiClient.NewIdempotencyKey;
        }

        /// <summary>
        /// Passes deferredMode false, so with this overload a post happens as soon as enabled is
        /// true and no earlier state blocks it.
        /// </summary>
        public Task<SriFactura01PilotResult> TryAuthorizeAsync(
            bool enabled,
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            int ambiente,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return TryAuthorizeAsync(
                enabled,
                deferredMode: false,
                documentoId,
                tipoOperacion,
                codEmpresa,
                ambiente,
                cancellationToken);
        }

        public async Task<SriFactura01PilotResult> TryAuthorizeAsync(
            bool enabled,
            bool? deferredMode,
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            int ambiente,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only operation type 1 takes part. Any other type returns NotApplicable without
            // creating an entry, so IsApiOwned stays false for it.
            if (tipoOperacion != 1)
                return NotApplicable();

            // A zero or negative id also creates no entry. It yields Failed rather than
            // NotApplicable, so the caller sees a rejected input instead of a silent legacy route.
            if (documentoId <= 0 || codEmpresa <= 0)
            {
                return new SriFactura01PilotResult
                {
                    State = SriFactura01PilotState.Failed,
                    FailureCode = "SRI_PILOT_INVALID_DOCUMENT"
                };
            }

            var key = new DocumentKey(codEmpresa, documentoId);
            // The factory may run more than once under contention, but only one key is stored. A
            // generator failure throws here, before the try, so it reaches the caller as an
            // exception rather than as a Pending result.
            var operation = _operations.GetOrAdd(
                key,
                _ => new OperationState(NormalizeNewKey()));

            // One holder per document; different documents proceed in parallel. A cancellation
            // while waiting throws before the try, so no Release happens for a slot that was never
            // taken.
            await operation.Gate.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // The server is asked first so its view overrides any local flag, including an
                // earlier legacy decision or a fail-closed state.
                var currentProbe = await ProbeCurrentAsync(
                    documentoId,
                    tipoOperacion,
                    codEmpresa,
                    cancellationToken).ConfigureAwait(false);
                if (currentProbe.Operation != null)
                {
                    // Si la API reconoce el documento, manda sobre no-api/legacy y
                    // sobre un eventual fallo local de una llamada fallida anterior.
                    operation.LegacyExplicit = false;
                    operation.FailClosed = false;
                    operation.PostAttempted = true;
                    operation.HasDurableOwnership = true;
                    operation.OperationId = currentProbe.Operation.Operation.OperationId;
                    // The environment comes from the probe reply: 0 if unrecognized, otherwise 1
                    // or 2. FromOperation then also stores the access key and status mapping.
                    operation.OwnerEnvironment = currentProbe.Environment;
                    return FromOperation(operation, currentProbe.Operation);
                }

                // The probe neither found an operation nor confirmed its absence. Ownership is
                // unknown, so the entry fails closed and no new post is made on this call.
                if (!currentProbe.NotFound)
                {
                    operation.FailClosed = true;
                    return OwnershipLookupFailure(
                        operation,
                        currentProbe.Error);
                }

                // This instance saw a server operation earlier, but the server now reports none.
                // The result is Pending and non-retryable, instead of posting a second time or
                // falling back to legacy.
                if (operation.HasDurableOwnership)
                {
                    operation.FailClosed = true;
                    return Pending(
                        operation,
                        "SRI_DURABLE_OWNERSHIP_INCONSISTENT",
                        string.Empty,
                        false);
                }

                // From here the server holds no operation and none was recorded locally, so an
                // earlier fail-closed state from a failed call is cleared.
                operation.FailClosed = false;

                // A remembered legacy decision is returned without contacting the authorize
                // endpoint again.
                if (operation.LegacyExplicit)
                    return Legacy(operation);

                // A post needs enabled true and deferredMode exactly false. For example, enabled
                // true with deferredMode null or true skips the post.
                if (!enabled || deferredMode != false)
                {
                    // An earlier post may have reached the server even though it never confirmed
                    // ownership. Handing the document to legacy now could issue it twice, so the
                    // result is Pending and needs a resume.
                    if (operation.PostAttempted)
                    {
                        operation.FailClosed = true;
                        return Pending(
                            operation,
                            "SRI_API_OWNERSHIP_REQUIRES_RESUME",
                            string.Empty,
                            false);
                    }

                    return NotApplicable();
                }

                // This is set before the call, so a throw or timeout still leaves a record that a
                // post may exist. Later calls with the pilot off then return Pending instead of
                // NotApplicable.
                operation.PostAttempted = true;
                // The request fixes document code "01", version 1.1.0 and RIDE generation, and
                // leaves Ambiente null.
                var request = new SriAuthorizeDocumentRequestDto
                {
                    CodEmpresa = codEmpresa,
                    CodigoDocumento = "01",
                    DocumentoId = documentoId.ToString(CultureInfo.InvariantCulture),
                    TipoOperacion = tipoOperacion,
                    Ambiente = null,
                    Version = "1.1.0",
                    GenerateRide = true
                };

                // The stored key is reused on every attempt, so a repeated post for this document
                // carries the same idempotency key.
                var response = await _gateway.AuthorizeAsync(
                    request,
                    operation.IdempotencyKey,
                    cancellationToken).ConfigureAwait(false);

                if (IsExplicitLegacy(response))
                {
                    // Solo la decision explicita del servidor habilita la ruta local.
                    // No se usa para timeout, red, API no disponible ni respuesta ambigua.
                    operation.LegacyExplicit = true;
                    // Clearing these flags makes IsApiOwned return false. Later calls stop at the
                    // LegacyExplicit check above without posting again.
                    operation.PostAttempted = false;
                    operation.HasDurableOwnership = false;
                    operation.FailClosed = false;
                    operation.OperationId = null;
                    return Legacy(operation, response);
                }

                // The server created or returned an operation, so ownership is confirmed and the
                // reply is mapped by status.
                if (response?.Operation != null)
                {
                    operation.HasDurableOwnership = true;
                    operation.OperationId = response.Operation.OperationId;
                    operation.OwnerEnvironment = ResolveOperationEnvironment(response);
                    return FromOperation(operation, response);
                }

                // With no operation but an error naming a current operation id (an empty GUID does
                // not count), that id is adopted as owner and fetched to learn its state.
                var currentId = response?.Error?.CurrentOperationId;
                if (currentId.HasValue && currentId.Value != Guid.Empty)
                {
                    operation.HasDurableOwnership = true;
                    operation.OperationId = currentId.Value;
                    var current = await _gateway.GetAsync(
                        currentId.Value,
                        codEmpresa,
                        cancellationToken).ConfigureAwait(false);
                    if (current?.Operation != null)
                    {
                        operation.OwnerEnvironment = ResolveOperationEnvironment(current);
                        return FromOperation(operation, current);
                    }

                    operation.FailClosed = true;
                    // If the fetch gives no operation, its error is reported, or the original post
                    // error when the fetch carried none.
                    return FromError(operation, current?.Error ?? response.Error);
                }

                // Any other reply, including a null one, fails closed and is classified by
                // FromError.
                operation.FailClosed = true;
                return FromError(operation, response?.Error);
            }
            catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                operation.FailClosed = true;
                return Pending(operation, "SRI_REQUEST_TIMEOUT", string.Empty, true);
            }
            catch (OperationCanceledException)
            {
                operation.FailClosed = true;
                return Pending(operation, "SRI_REQUEST_CANCELLED", string.Empty, false);
            }
            catch (Exception)
            {
                operation.FailClosed = true;
                return Pending(operation, "SRI_PILOT_UNCERTAIN", string.Empty, true);
            }
            finally
            {
                // Runs only after the wait succeeded, so each acquired slot is released once.
                operation.Gate.Release();
            }
        }

        /// <summary>
        /// Turns the current-operation lookup into one of three outcomes: owned, missing or failed.
        /// Exceptions from the gateway are not caught here and reach the catch blocks in
        /// TryAuthorizeAsync.
        /// </summary>
        private async Task<CurrentProbe> ProbeCurrentAsync(
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            CancellationToken cancellationToken)
        {
            var response = await _gateway.GetCurrentAsync(
                documentoId,
                tipoOperacion,
                codEmpresa,
                cancellationToken).ConfigureAwait(false);

            if (response?.Operation != null)
                return CurrentProbe.Owned(response, ResolveOperationEnvironment(response));

            if (IsCurrentNotFound(response))
                return CurrentProbe.Missing();

            // A server that reports the current-operation endpoint as unavailable is treated like
            // one with no operation. The authorization flow can still post or choose legacy, and a
            // warning is traced.
            if (IsCurrentEndpointUnavailable(response))
            {
                Trace.TraceWarning(
                    "ArtemisAPI no publica api/sri/authorizations/current; se conserva el circuito legacy para Factura 01.");
                return CurrentProbe.Missing();
            }

            // A null reply, or one without an error, gets a synthetic retryable lookup failure so
            // the caller always has a code to report.
            return CurrentProbe.Failed(
                response?.Error ?? CreateOwnershipError("SRI_CURRENT_LOOKUP_FAILED", true));
        }

        /// <summary>
        /// Maps the reported environment to 1 or 2 and anything else to 0. Names compare
        /// case-insensitively after trimming. For example, " production" gives 2, "1" gives 1, and
        /// "3", "" or null give 0.
        /// </summary>
        private static int ResolveOperationEnvironment(
            SriAuthorizationClientResult result)
        {
            var raw = result?.Operation?.Environment?.Trim();
            if (string.Equals(
                    raw,
                    "Certification",
                    StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }

            if (string.Equals(
                    raw,
                    "Production",
                    StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }

            if (!int.TryParse(raw, out var value) ||
                value != 1 &&
                value != 2)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Both this check and the next require HTTP 404 plus an exact, case-sensitive error code.
        /// A bare 404 with another code counts as a lookup failure.
        /// </summary>
        private static bool IsCurrentNotFound(
            SriAuthorizationClientResult result)
        {
            return result?.HttpStatusCode == 404 &&
                   string.Equals(
                       result.Error?.Code,
                       "SRI_CURRENT_OPERATION_NOT_FOUND",
                       StringComparison.Ordinal);
        }

        private static bool IsCurrentEndpointUnavailable(
            SriAuthorizationClientResult result)
        {
            return result?.HttpStatusCode == 404 &&
                   string.Equals(
                       result.Error?.Code,
                       "SRI_CURRENT_ENDPOINT_UNAVAILABLE",
                       StringComparison.Ordinal);
        }

        /// <summary>
        /// HttpStatusCode 0 marks an error that did not come from an HTTP reply.
        /// </summary>
        private static SriAuthorizationClientError CreateOwnershipError(
            string code,
            bool retryable)
        {
            return new SriAuthorizationClientError
            {
                HttpStatusCode = 0,
                Code = code,
                Message = "No se pudo confirmar la propiedad durable SRI.",
                Retryable = retryable
            };
        }

        /// <summary>
        /// Lookup failures always map to Pending. A null error gives the default code, an empty
        /// trace and non-retryable.
        /// </summary>
        private static SriFactura01PilotResult OwnershipLookupFailure(
            OperationState operation,
            SriAuthorizationClientError error)
        {
            return Pending(
                operation,
                error?.Code ?? "SRI_CURRENT_LOOKUP_FAILED",
                error?.TraceId ?? string.Empty,
                error?.Retryable ?? false);
        }

        /// <summary>
        /// Indica si el envio del documento ya paso por ArtemisAPI (propiedad
        /// durable o decision explicita de recovery). Cuando retorna false, el
        /// documento sigue la ruta legacy y el adaptador nacional puede ejecutar
        /// el circuito SRI existente.
        /// </summary>
        public bool IsApiOwned(long documentoId, int tipoOperacion, int codEmpresa)
        {
            if (documentoId <= 0 || tipoOperacion != 1 || codEmpresa <= 0)
                return false;

            if (!_operations.TryGetValue(
                    new DocumentKey(codEmpresa, documentoId),
                    out var operation))
            {
                return false;
            }

            // True when any ownership flag is set and no legacy decision exists. For example,
            // after a post that threw, PostAttempted and FailClosed are both true, so the result
            // is true.
            return !operation.LegacyExplicit &&
                   (operation.HasDurableOwnership ||
                    operation.PostAttempted ||
                    operation.FailClosed);
        }

        /// <summary>
        /// Indica si un comprobante autorizado por el flujo nuevo pertenece al
        /// piloto 01. Permite rutear por la clave SRI los eventos que no llevan
        /// contexto del documento de origen, como la impresion del RIDE.
        /// </summary>
        public bool IsApiOwnedByAccessKey(string accessKey)
        {
            if (string.IsNullOrWhiteSpace(accessKey))
                return false;

            var normalized = accessKey.Trim();
            // Linear scan over every entry, using the same flag filter as IsApiOwned. AccessKey is
            // set only by FromOperation and the input here is non-blank after trimming, so only
            // entries that received an operation can match. The comparison is case-sensitive.
            foreach (var operation in _operations.Values)
            {
                if (operation.LegacyExplicit)
                    continue;

                if (!operation.HasDurableOwnership &&
                    !operation.PostAttempted &&
                    !operation.FailClosed)
                {
                    continue;
                }

                if (string.Equals(
                        operation.AccessKey,
                        normalized,
                        StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts any GUID format Guid.TryParse reads, rejects the empty GUID, and returns the
        /// 36-character hyphenated "D" form. For example, a braced GUID is stored without braces.
        /// </summary>
        private string NormalizeNewKey()
        {
            var value = _newIdempotencyKey();
            if (!Guid.TryParse(value, out var parsed) || parsed == Guid.Empty)
                throw new InvalidOperationException("El generador de idempotencia SRI devolvio una clave invalida.");

            return parsed.ToString("D");
        }

        /// <summary>
        /// All three conditions must hold: no operation, HTTP 409 and the exact legacy code. A 409
        /// with any other code is handled as an ordinary error.
        /// </summary>
        private static bool IsExplicitLegacy(SriAuthorizationClientResult response)
        {
            return response?.Operation == null &&
                   response?.HttpStatusCode == 409 &&
                   string.Equals(
                       response?.Error?.Code,
                       LegacyDecisionCode,
                       StringComparison.Ordinal);
        }

        /// <summary>
        /// Requires response.Operation to be non-null; callers check it first. Status compares
        /// case-insensitively: "Failed" and "Cancelled" map to Failed, and any unknown status such
        /// as "Submitted" maps to Pending.
        /// </summary>
        private SriFactura01PilotResult FromOperation(
            OperationState state,
            SriAuthorizationClientResult response)
        {
            var operation = response.Operation;
            var status = operation.Status ?? string.Empty;
            state.AccessKey = operation.AccessKey?.Trim() ?? string.Empty;
            state.OperationId = operation.OperationId;
            state.PostAttempted = true;
            state.HasDurableOwnership = true;
            state.FailClosed = false;

            var state2 = status.Equals("Authorized", StringComparison.OrdinalIgnoreCase)
                ? SriFactura01PilotState.Authorized
                : status.Equals("Rejected", StringComparison.OrdinalIgnoreCase)
                    ? SriFactura01PilotState.Rejected
                    : status.Equals("Failed", StringComparison.OrdinalIgnoreCase) ||
                      status.Equals("Cancelled", StringComparison.OrdinalIgnoreCase)
                        ? SriFactura01PilotState.Failed
                        : SriFactura01PilotState.Pending;

            var nextAction = operation.NextAction?.Trim() ?? string.Empty;
            var failureCode = operation.FailureCode?.Trim() ?? string.Empty;

            // A missing failure code gets a default. For example, status Failed with NextAction
            // "SupersedeRequired" gives SRI_SUPERSEDE_REQUIRED, while Rejected gives
            // SRI_CORRECTION_REQUIRED.
            if (state2 == SriFactura01PilotState.Rejected && failureCode.Length == 0)
                failureCode = "SRI_CORRECTION_REQUIRED";
            else if (state2 == SriFactura01PilotState.Failed && failureCode.Length == 0)
                failureCode = nextAction.Equals("SupersedeRequired", StringComparison.OrdinalIgnoreCase)
                    ? "SRI_SUPERSEDE_REQUIRED"
                    : "SRI_OPERATION_FAILED";

            // Retryable is reported only for Pending, so a server retryable flag on a final status
            // is dropped.
            return new SriFactura01PilotResult
            {
                State = state2,
                OperationId = operation.OperationId,
                IdempotencyKey = state.IdempotencyKey,
                FailureCode = failureCode,
                NextAction = nextAction,
                TraceId = operation.CorrelationId ?? string.Empty,
                Retryable = state2 == SriFactura01PilotState.Pending && operation.Retryable
            };
        }

        private static SriFactura01PilotResult FromError(
            OperationState state,
            SriAuthorizationClientError error)
        {
            // The outcome is unknown, so Pending, when the error is flagged retryable or carries
            // 429, 502, 503, 504 or 0. For example, 503 gives Pending retryable, and a
            // non-retryable 400 gives Failed. A null error matches none of these and gives Failed
            // with SRI_PILOT_UNCERTAIN.
            var unknown = error?.Retryable == true ||
                          error?.HttpStatusCode == 429 ||
                          error?.HttpStatusCode == 502 ||
                          error?.HttpStatusCode == 503 ||
                          error?.HttpStatusCode == 504 ||
                          error?.HttpStatusCode == 0;

            return new SriFactura01PilotResult
            {
                State = unknown ? SriFactura01PilotState.Pending : SriFactura01PilotState.Failed,
                OperationId = state.OperationId,
                IdempotencyKey = state.IdempotencyKey,
                FailureCode = error?.Code ?? "SRI_PILOT_UNCERTAIN",
                TraceId = error?.TraceId ?? string.Empty,
                UserMessage = error?.Message ?? string.Empty,
                Retryable = unknown
            };
        }

        /// <summary>
        /// Carries the stored OperationId, which may be null, and the document's idempotency key so
        /// the caller can resume.
        /// </summary>
        private static SriFactura01PilotResult Pending(
            OperationState state,
            string code,
            string traceId,
            bool retryable)
        {
            return new SriFactura01PilotResult
            {
                State = SriFactura01PilotState.Pending,
                OperationId = state.OperationId,
                IdempotencyKey = state.IdempotencyKey,
                FailureCode = code,
                TraceId = traceId,
                Retryable = retryable
            };
        }

        /// <summary>
        /// The trace id comes from the error first, then from the operation's correlation id, then
        /// falls back to empty.
        /// </summary>
        private static SriFactura01PilotResult Legacy(
            OperationState state,
            SriAuthorizationClientResult response = null)
        {
            return new SriFactura01PilotResult
            {
                State = SriFactura01PilotState.LegacyExplicit,
                OperationId = state.OperationId,
                IdempotencyKey = state.IdempotencyKey,
                FailureCode = LegacyDecisionCode,
                TraceId = response?.Error?.TraceId ?? response?.Operation?.CorrelationId ?? string.Empty,
                Retryable = false
            };
        }

        /// <summary>
        /// Only State is set; the other fields keep their defaults.
        /// </summary>
        private static SriFactura01PilotResult NotApplicable()
        {
            return new SriFactura01PilotResult
            {
                State = SriFactura01PilotState.NotApplicable
            };
        }

        /// <summary>
        /// Mutable per-document state. TryAuthorizeAsync changes it only while holding Gate. The
        /// two IsApiOwned methods read it without taking Gate.
        /// </summary>
        private sealed class OperationState
        {
            public OperationState(string idempotencyKey)
            {
                IdempotencyKey = idempotencyKey;
            }

            public string IdempotencyKey { get; }

            public string AccessKey { get; set; } = string.Empty;

            /// <summary>
            /// Single-slot semaphore, so at most one authorization runs per document at a time.
            /// </summary>
            public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1, 1);

            public Guid? OperationId { get; set; }

            /// <summary>
            /// 0 means unknown; 1 and 2 are the values produced by ResolveOperationEnvironment.
            /// </summary>
            public int OwnerEnvironment { get; set; }

            /// <summary>
            /// Set only by an explicit 409 legacy decision. A later probe that finds a server
            /// operation clears it.
            /// </summary>
            public bool LegacyExplicit { get; set; }

            /// <summary>
            /// Means a post may have reached the server. Once set, it stops the pilot-off path from
            /// returning NotApplicable.
            /// </summary>
            public bool PostAttempted { get; set; }

            /// <summary>
            /// The server confirmed an operation for this document. If a later probe finds none,
            /// the document is reported as inconsistent.
            /// </summary>
            public bool HasDurableOwnership { get; set; }

            /// <summary>
            /// The last outcome could not be confirmed. It keeps the document off the legacy route,
            /// as read by IsApiOwned.
            /// </summary>
            public bool FailClosed { get; set; }
        }

        /// <summary>
        /// Built only through its three factories. An owned probe has Operation set, a missing one
        /// has NotFound true, and a failed one has neither, with Error possibly null.
        /// </summary>
        private sealed class CurrentProbe
        {
            private CurrentProbe()
            {
            }

            public SriAuthorizationClientResult Operation { get; private set; }

            public SriAuthorizationClientError Error { get; private set; }

            public int Environment { get; private set; }

            public bool NotFound { get; private set; }

            public static CurrentProbe Owned(
                SriAuthorizationClientResult operation,
                int environment)
            {
                return new CurrentProbe
                {
                    Operation = operation,
                    Environment = environment
                };
            }

            public static CurrentProbe Missing()
            {
                return new CurrentProbe
                {
                    NotFound = true
                };
            }

            public static CurrentProbe Failed(
                SriAuthorizationClientError error)
            {
                return new CurrentProbe
                {
                    Error = error
                };
            }
        }

        /// <summary>
        /// Value key over company and document id. Equality needs both fields to match; the hash
        /// multiplies the company by 397 unchecked so overflow wraps instead of throwing.
        /// </summary>
        private readonly struct DocumentKey : IEquatable<DocumentKey>
        {
            public DocumentKey(int codEmpresa, long documentoId)
            {
                CodEmpresa = codEmpresa;
                DocumentoId = documentoId;
            }

            private int CodEmpresa { get; }

            private long DocumentoId { get; }

            public bool Equals(DocumentKey other)
            {
                return CodEmpresa == other.CodEmpresa && DocumentoId == other.DocumentoId;
            }

            public override bool Equals(object obj)
            {
                return obj is DocumentKey other && Equals(other);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (CodEmpresa * 397) ^ DocumentoId.GetHashCode();
                }
            }
        }
    }
}
