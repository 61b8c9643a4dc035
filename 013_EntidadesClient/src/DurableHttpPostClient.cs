/*
 * Sends POST requests whose outcome is kept in a DurableHttpOperationStore, so that the same
 * logical payload is replayed under one Idempotency-Key until the server confirms it. SendAsync is
 * the shared path. It hashes the payload without its key, gets or creates the stored operation,
 * and writes that operation's OperationId back into the payload's IdempotencyKey property. It then
 * returns a stored confirmed response, or sends the stored JSON up to maxAttempts times and
 * records each attempt and response. The public Post* methods differ in which non-2xx statuses
 * they accept as final, how they read the body, and whether they call MarkApplied.
 * TryGetResumablePayload recovers a stored payload for a later Post* call.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Reflection;
using Entidades.Client.Outbox;

namespace Entidades.Client
{
    /// <summary>
    /// Canal mutante clásico: escribe el mismo payload lógico hasta confirmación HTTP.
    /// La ambigüedad existe mientras exista la operación y desaparece al borrarla.
    /// </summary>
    public sealed class DurableHttpPostClient
    {
        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading; the same options serve
        /// hashing, stored JSON and response parsing, so the stored JSON matches what a later call
        /// serializes for the same object.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
        private readonly DurableHttpOperationStore _operations;

        public DurableHttpPostClient()
            : this(new DurableHttpOperationStore()) { }

        public DurableHttpPostClient(DurableHttpOperationStore operations)
        {
            _operations = operations ?? throw new ArgumentNullException(nameof(operations));
        }

        /// <summary>
        /// Returns the most recently updated POST operation for the route whose stored JSON
        /// deserializes to TPayload and passes matches. Before returning, it writes the operation
        /// id into the payload's IdempotencyKey, so passing that payload to a Post* method makes
        /// SendAsync reuse the same stored operation instead of creating one.
        /// </summary>
        public bool TryGetResumablePayload<TPayload>(
            string route,
            Func<TPayload, bool> matches,
            out TPayload payload)
            where TPayload : class
        {
            if (string.IsNullOrWhiteSpace(route))
                throw new ArgumentException("La ruta POST es obligatoria.", nameof(route));
            if (matches == null)
                throw new ArgumentNullException(nameof(matches));

            payload = null;
            // Both sides are normalized, so " \api\x" and "api/x" match; SendAsync itself stores
            // the route as given.
            var normalizedRoute = NormalizeRoute(route);
            DurableHttpOperation selectedOperation = null;
            TPayload selectedPayload = null;
            foreach (var operation in _operations.LoadAll())
            {
                if (operation == null)
                    continue;
                if (!string.Equals(operation.Method, "POST", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!string.Equals(NormalizeRoute(operation.Route), normalizedRoute, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Solo las operaciones Pending o Confirmed se reanudan; los demás estados
                // quedan como diagnóstico.
                if (!IsResumable(operation))
                    continue;

                TPayload candidate;
                try
                {
                    // Stored JSON that no longer fits TPayload is skipped rather than aborting the
                    // whole scan.
                    candidate = JsonSerializer.Deserialize<TPayload>(operation.PayloadJson, JsonOptions);
                }
                catch (JsonException)
                {
                    continue;
                }
                if (candidate == null || !matches(candidate))
                    continue;

                // A candidate replaces the current choice only when it is strictly newer; on equal
                // UpdatedAtUtc the operation enumerated first is kept.
                if (selectedOperation == null ||
                    !(selectedOperation.UpdatedAtUtc >= operation.UpdatedAtUtc))
                {
                    selectedOperation = operation;
                    selectedPayload = candidate;
                }
            }

            if (selectedOperation == null || selectedPayload == null)
                return false;

            // Without a writable string IdempotencyKey the recovered payload could not carry the
            // operation id, so resuming would create a new operation; this throws instead.
            var property = FindWritableKeyProperty(selectedPayload);
            if (property == null)
                throw new InvalidOperationException("La carga recuperable debe exponer IdempotencyKey editable.");
            property.SetValue(selectedPayload, selectedOperation.OperationId);
            payload = selectedPayload;
            return true;
        }

        /// <summary>
        /// POST confirmado transportando Idempotency-Key.
        /// Contrato: el método puro del controlador debe aceptar la misma llave de forma
        /// determinística.
        /// </summary>
        public async Task PostAsync(HttpClient http, string route, object payload = null)
        {
            var response = await SendAsync(http, route, payload).ConfigureAwait(false);
            // Reached only when SendAsync returned a 2xx response or a stored Confirmed/Applied
            // response; any non-2xx outcome throws before this line because no business statuses
            // are accepted here.
            _operations.MarkApplied(response.OperationId);
        }

        public async Task<TResult> PostAsync<TResult>(HttpClient http, string route, object payload = null)
        {
            var response = await SendAsync(http, route, payload).ConfigureAwait(false);
            TResult result;
            try
            {
                // An empty body, as stored for a confirmed operation without a response, fails to
                // parse here and surfaces as the contract exception below.
                result = JsonSerializer.Deserialize<TResult>(response.ResponseBody, JsonOptions);
            }
            catch (JsonException ex)
            {
                throw new InvalidOperationException(
                    "La escritura fue confirmada, pero su respuesta JSON no coincide con el contrato esperado para " +
                    response.Route + ".",
                    ex);
            }
            if (result == null)
            {
                throw new InvalidOperationException(
                    "La escritura fue confirmada sin una respuesta util para " + response.Route + ".");
            }

            // The operation is marked applied only after the body parsed to a non-null result; if
            // parsing throws, this method leaves the stored state as SendAsync recorded it.
            _operations.MarkApplied(response.OperationId);
            return result;
        }

        /// <summary>
        /// Same as PostAsync&lt;TResult&gt; but never marks the operation applied; the caller can
        /// do so later with MarkApplied, using the id that SendAsync wrote into the payload's
        /// IdempotencyKey.
        /// </summary>
        public async Task<TResult> PostConfirmedAsync<TResult>(HttpClient http, string route, object payload = null)
        {
            var response = await SendAsync(http, route, payload).ConfigureAwait(false);
            TResult result;
            try
            {
                result = JsonSerializer.Deserialize<TResult>(response.ResponseBody, JsonOptions);
            }
            catch (JsonException ex)
            {
                throw new InvalidOperationException(
                    "La escritura fue confirmada, pero su respuesta JSON no coincide con el contrato esperado para " +
                    response.Route + ".",
                    ex);
            }
            if (result == null)
            {
                throw new InvalidOperationException(
                    "La escritura fue confirmada sin una respuesta util para " + response.Route + ".");
            }

            return result;
        }

        public bool MarkApplied(string operationId)
        {
            // Rejects anything that is not a GUID before touching the store, because operation ids
            // are GUID strings.
            if (string.IsNullOrWhiteSpace(operationId) ||
                !Guid.TryParse(operationId, out _))
            {
                throw new ArgumentException("operationId debe ser un GUID valido.", nameof(operationId));
            }
            return _operations.MarkApplied(operationId);
        }

        /// <summary>
        /// Para endpoints que devuelven tipos de retorno heterogéneos, por ejemplo 200/resultado o
        /// 409/resultado. El código vive en Write*; este método solo evita duplicar el transporte.
        /// </summary>
        public async Task<TResult> PostForResultAsync<TResult>(
            HttpClient http,
            string route,
            object payload,
            params int[] acceptedBusinessStatusCodes)
        {
            // A null params array means no business status is accepted, so every non-2xx response
            // throws.
            var accepted = acceptedBusinessStatusCodes ?? Array.Empty<int>();
            // An accepted status counts only when the body also looks like a business envelope;
            // for example, with accepted 409, a body {"success":false} is returned as a result,
            // but an HTML 409 page throws.
            var durableResponse = await SendAsync(http, route, payload, (statusCode, responseBody) =>
                Array.IndexOf(accepted, statusCode) >= 0 &&
                LooksLikeBusinessResult(responseBody)).ConfigureAwait(false);
            TResult result;
            try
            {
                result = JsonSerializer.Deserialize<TResult>(durableResponse.ResponseBody, JsonOptions);
            }
            catch (JsonException ex)
            {
                throw new InvalidOperationException(
                    "La respuesta JSON no coincide con el contrato esperado para " + durableResponse.Route + ".",
                    ex);
            }
            if (result == null)
            {
                throw new InvalidOperationException(
                    "La operacion no devolvio una respuesta util para " + durableResponse.Route + ".");
            }

            // Solo una respuesta 2xx marca la operación como aplicada.
            if (durableResponse.StatusCode >= 200 && durableResponse.StatusCode < 300)
                _operations.MarkApplied(durableResponse.OperationId);
            return result;
        }

        /// <summary>
        /// Like PostForResultAsync, but it lets the caller limit retries and never marks the
        /// operation applied, even on 2xx.
        /// </summary>
        public async Task<TResult> PostForConfirmedResultAsync<TResult>(
            HttpClient http,
            string route,
            object payload,
            int maxAttempts,
            params int[] acceptedBusinessStatusCodes)
        {
            // Only 1 or 2 attempts are allowed; 1 disables resending after a transport failure or
            // retryable status.
            if (maxAttempts < 1 || maxAttempts > 2)
                throw new ArgumentOutOfRangeException(nameof(maxAttempts), "maxAttempts debe estar entre 1 y 2.");
            var accepted = acceptedBusinessStatusCodes ?? Array.Empty<int>();
            var durableResponse = await SendAsync(
                http,
                route,
                payload,
                (statusCode, responseBody) =>
                    Array.IndexOf(accepted, statusCode) >= 0 &&
                    LooksLikeBusinessResult(responseBody),
                maxAttempts).ConfigureAwait(false);
            TResult result;
            try
            {
                result = JsonSerializer.Deserialize<TResult>(durableResponse.ResponseBody, JsonOptions);
            }
            catch (JsonException ex)
            {
                throw new InvalidOperationException(
                    "La respuesta JSON no coincide con el contrato esperado para " + durableResponse.Route + ".",
                    ex);
            }
            if (result == null)
            {
                throw new InvalidOperationException(
                    "La operacion no devolvio una respuesta util para " + durableResponse.Route + ".");
            }
            return result;
        }

        public async Task<DurableBusinessResponse> PostForProblemAsync(
            HttpClient http,
            string route,
            object payload,
            params int[] acceptedBusinessStatusCodes)
        {
            var accepted = acceptedBusinessStatusCodes ?? Array.Empty<int>();
            // Unlike PostForResultAsync, the body is not checked here; any accepted status is
            // returned raw with its operation id for the caller to interpret.
            var response = await SendAsync(http, route, payload,
                (statusCode, _) => Array.IndexOf(accepted, statusCode) >= 0).ConfigureAwait(false);
            return new DurableBusinessResponse(
                response.OperationId,
                response.StatusCode,
                response.ResponseBody);
        }

        /// <summary>
        /// Resolves the stored operation for this payload, then sends it or replays its confirmed
        /// response. It returns on success, on a cached confirmation, or on a non-retryable
        /// accepted business response; every other outcome throws.
        /// </summary>
        private async Task<DurablePostResponse> SendAsync(
            HttpClient http,
            string route,
            object payload,
            Func<int, string, bool> acceptBusinessResponse = null,
            int maxAttempts = 2)
        {
            if (http == null)
                throw new ArgumentNullException(nameof(http));
            if (string.IsNullOrWhiteSpace(route))
                throw new ArgumentException("La ruta POST es obligatoria.", nameof(route));

            var keyProperty = FindWritableKeyProperty(payload);
            // Also rewrites a valid key into canonical "D" form on the payload, so casing or
            // braces do not create a different operation.
            var requestedKey = ReadRequestedKey(payload, keyProperty);
            // The hash covers the payload with its key blanked, so two calls with equal data but
            // different keys share a logical hash.
            var logicalJson = SerializeWithoutKey(payload, keyProperty, requestedKey);
            var logicalHash = DurableHttpOperationStore.ComputePayloadHash(logicalJson);
            // Si la llave pedida ya corresponde a una operación conocida con el mismo
            // payload, se reutiliza el hash lógico almacenado de esa operación.
            if (!string.IsNullOrWhiteSpace(requestedKey))
            {
                // If the stored JSON equals this payload serialized with the requested key, the
                // stored hash is used. This keeps a resumed payload on its own operation even if
                // the freshly computed hash differs from the stored one.
                var existing = _operations.Get(requestedKey);
                if (existing != null)
                {
                    var existingLogicalJson = SerializeWithKey(
                        payload,
                        keyProperty,
                        requestedKey,
                        logicalJson);
                    if (string.Equals(existing.PayloadJson, existingLogicalJson, StringComparison.Ordinal))
                        logicalHash = existing.LogicalPayloadHash;
                }
            }
            // The factory serializes the payload with the final operation id in its key, so the
            // JSON stored and later sent already contains the key that the Idempotency-Key header
            // carries.
            var operation = _operations.GetOrCreate(
                "POST",
                route,
                logicalHash,
                requestedKey,
                operationId => SerializeWithKey(payload, keyProperty, operationId, logicalJson));
            // The caller's payload object is left holding the operation id, which is how
            // PostConfirmedAsync callers learn what to pass to MarkApplied.
            if (keyProperty != null)
                keyProperty.SetValue(payload, operation.OperationId);

            // A Confirmed or Applied operation is answered from the store without any network
            // call; a missing status code is reported as 200 and a missing body as "".
            if (IsConfirmed(operation))
            {
                return new DurablePostResponse(
                    operation.OperationId,
                    operation.Route,
                    operation.ResponseStatusCode ?? 200,
                    operation.ConfirmedResponse ?? "");
            }

            Exception lastTransportError = null;
            // The using sits on the loop body, so each attempt builds and disposes its own request
            // message, because a sent HttpRequestMessage cannot be sent again.
            for (var attempt = 0; attempt < maxAttempts; attempt++)
            using (var request = new HttpRequestMessage(HttpMethod.Post, operation.Route))
            {
                // Sends the stored PayloadJson, not a fresh serialization, so every attempt
                // carries byte-identical content.
                request.Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json");
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                // The attempt is registered before sending, so the store counts it even if the
                // process stops mid-request.
                _operations.RegisterAttempt(operation.OperationId);
                HttpResponseMessage response;
                try
                {
                    response = await http.SendAsync(request).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    // Falla de transporte: se reenvía con la misma llave si quedan intentos.
                    lastTransportError = ex;
                    // Timeouts surface as TaskCanceledException and are handled the same way, so
                    // one retry covers both a lost connection and a slow server.
                    RecordTransportFailure(operation.OperationId, ex.Message);
                    if (attempt + 1 < maxAttempts)
                        continue;
                    throw;
                }
                catch (TaskCanceledException ex)
                {
                    lastTransportError = ex;
                    RecordTransportFailure(operation.OperationId, ex.Message);
                    if (attempt + 1 < maxAttempts)
                        continue;
                    throw;
                }

                using (response)
                {
                    // A null Content is read as "", which later makes the error message fall back
                    // to ReasonPhrase.
                    var responseBody = response.Content == null
                        ? ""
                        : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var responseCode = (int)response.StatusCode;
                    var responseSuccess = response.IsSuccessStatusCode;
                    // Successful responses are never classified, so a 2xx always returns even if
                    // its body mentions an unknown outcome.
                    var retryableOrIndeterminate = !responseSuccess &&
                        IsRetryableOrOutcomeUnknown(responseCode, responseBody);
                    // The response is recorded before deciding whether to return, retry or throw,
                    // so the store keeps the last server answer even when this call ends in an
                    // exception.
                    _operations.RecordResponse(
                        operation.OperationId,
                        responseCode,
                        response.Content?.Headers?.ContentType?.ToString(),
                        responseBody,
                        responseSuccess,
                        retryableOrIndeterminate);

                    if (responseSuccess)
                        return new DurablePostResponse(
                            operation.OperationId,
                            operation.Route,
                            responseCode,
                            responseBody);

                    // Example with maxAttempts 2: a 503 with an empty body is retryable, so
                    // attempt 0 continues; a second 503 reaches the throw below, because retryable
                    // responses are never offered to acceptBusinessResponse.
                    if (retryableOrIndeterminate && attempt + 1 < maxAttempts)
                        continue;

                    // Solo una respuesta no reintentable aceptada por el llamador es definitiva.
                    if (!retryableOrIndeterminate &&
                        acceptBusinessResponse?.Invoke(responseCode, responseBody) == true)
                        return new DurablePostResponse(
                            operation.OperationId,
                            operation.Route,
                            responseCode,
                            responseBody);

                    // The body is preferred over the reason phrase, so server error envelopes
                    // reach the caller's message.
                    throw new HttpRequestException(
                        "HTTP " + responseCode + ": " +
                        (string.IsNullOrWhiteSpace(responseBody) ? response.ReasonPhrase : responseBody));
                }
            }

            // Every loop path returns, continues or throws, so this line runs only when
            // maxAttempts is below 1 and the loop body never executes.
            throw lastTransportError ??
                  new HttpRequestException("No se obtuvo respuesta del POST durable " + route + ".");
        }

        /// <summary>
        /// Matches only a public instance property named exactly IdempotencyKey of type string with
        /// a getter and setter; any other shape means the payload is sent without a key in its
        /// body.
        /// </summary>
        private static PropertyInfo FindWritableKeyProperty(object payload)
        {
            if (payload == null)
                return null;
            var property = payload.GetType().GetProperty("IdempotencyKey");
            if (property == null || property.PropertyType != typeof(string) ||
                !property.CanRead || !property.CanWrite)
            {
                return null;
            }
            return property;
        }

        private static string ReadRequestedKey(object payload, PropertyInfo property)
        {
            if (payload == null || property == null)
                return "";
            var current = property.GetValue(payload) as string ?? "";
            if (string.IsNullOrWhiteSpace(current))
                return "";
            // A non-empty key must parse as a GUID; whitespace-only keys count as no key and let
            // the store choose one.
            if (!Guid.TryParse(current, out var parsed))
                throw new InvalidOperationException("IdempotencyKey debe ser un GUID valido.");
            var value = parsed.ToString("D");
            property.SetValue(payload, value);
            return value;
        }

        /// <summary>
        /// Blanks the key only for the duration of serialization; finally restores the requested
        /// key even if Serialize throws. A null payload serializes as the JSON literal null.
        /// </summary>
        private static string SerializeWithoutKey(object payload, PropertyInfo property, string requestedKey)
        {
            if (property == null)
                return JsonSerializer.Serialize(payload, payload?.GetType() ?? typeof(object), JsonOptions);

            try
            {
                property.SetValue(payload, "");
                return JsonSerializer.Serialize(payload, payload.GetType(), JsonOptions);
            }
            finally
            {
                property.SetValue(payload, requestedKey ?? "");
            }
        }

        /// <summary>
        /// Without a key property the logical JSON is already the full payload, so fallbackJson is
        /// returned unchanged.
        /// </summary>
        private static string SerializeWithKey(
            object payload,
            PropertyInfo property,
            string operationId,
            string fallbackJson)
        {
            if (property == null)
                return fallbackJson;

            // Restores the payload's previous key afterwards, so this serialization has no visible
            // effect on the caller's object.
            var original = property.GetValue(payload) as string ?? "";
            try
            {
                property.SetValue(payload, operationId);
                return JsonSerializer.Serialize(payload, payload.GetType(), JsonOptions);
            }
            finally
            {
                property.SetValue(payload, original);
            }
        }

        /// <summary>
        /// Applied counts as confirmed so that a replay after MarkApplied still returns the stored
        /// response instead of resending.
        /// </summary>
        private static bool IsConfirmed(DurableHttpOperation operation)
        {
            return operation != null &&
                   (string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal) ||
                    string.Equals(operation.State, DurableHttpOperationStates.Applied, StringComparison.Ordinal));
        }

        /// <summary>
        /// Confirmed is resumable while Applied is not: a resumed Confirmed operation is answered
        /// from the store by SendAsync, and an Applied one is treated as finished.
        /// </summary>
        private static bool IsResumable(DurableHttpOperation operation)
        {
            return operation != null &&
                   (string.Equals(operation.State, DurableHttpOperationStates.Pending, StringComparison.Ordinal) ||
                    string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal));
        }

        /// <summary>
        /// Example: " \\api\\facturas " becomes "api/facturas"; casing is left as is because
        /// callers compare case-insensitively.
        /// </summary>
        private static string NormalizeRoute(string route)
        {
            return (route ?? "").Trim().Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// Decides whether a non-2xx status may be resent with the same key; it is also the only
        /// gate in front of the caller's acceptance rule.
        /// </summary>
        private static bool IsRetryableOrOutcomeUnknown(int statusCode, string responseBody)
        {
            // 408, 425 y 429 son reintentables.
            if (statusCode is 408 or 425 or 429)
                return true;
            // Only a 500 can be an explicit rejection; 501 to 599 always return true here.
            if (statusCode >= 500)
            {
                // Un 500 con envelope explícito de rechazo de negocio es definitivo;
                // cualquier otro 5xx se asume indeterminado.
                return !IsExplicitBusinessRejection(statusCode, responseBody);
            }
            // A 409 is retryable only when its body mentions IDEMPOTENCY_OUTCOME_UNKNOWN; any
            // other 409 is definitive and may be accepted as a business result.
            return statusCode == 409 &&
                   (responseBody ?? "").IndexOf(
                       "IDEMPOTENCY_OUTCOME_UNKNOWN",
                       StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True only for a 500 whose JSON object has success false, retryable false, a non-empty
        /// code that is neither INTERNAL_ERROR nor prefixed IDEMPOTENCY_, and a pasoQueFallo other
        /// than commit or idempotency-receipt. Example:
        /// {"success":false,"retryable":false,"code":"NOT_FOUND"} gives true; the same body with
        /// "pasoQueFallo":"commit" gives false.
        /// </summary>
        private static bool IsExplicitBusinessRejection(int statusCode, string responseBody)
        {
            if (statusCode != 500 || string.IsNullOrWhiteSpace(responseBody))
                return false;
            try
            {
                using var document = JsonDocument.Parse(responseBody);
                var root = document.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                    return false;
                // The flags must be JSON false literals; a missing flag, a string "false" or null
                // all mean the rejection is not explicit.
                if (!TryGetProperty(root, "success", out var success) ||
                    success.ValueKind != JsonValueKind.False)
                    return false;
                if (!TryGetProperty(root, "retryable", out var retryable) ||
                    retryable.ValueKind != JsonValueKind.False)
                    return false;
                var code = TryGetProperty(root, "code", out var codeValue) &&
                           codeValue.ValueKind == JsonValueKind.String
                    ? (codeValue.GetString() ?? "").Trim() : "";
                if (code.Length == 0 ||
                    string.Equals(code, "INTERNAL_ERROR", StringComparison.OrdinalIgnoreCase) ||
                    code.StartsWith("IDEMPOTENCY_", StringComparison.OrdinalIgnoreCase))
                    return false;
                // A missing or non-string pasoQueFallo becomes "", which does not block the
                // rejection.
                var failedStep = TryGetProperty(root, "pasoQueFallo", out var stepValue) &&
                                 stepValue.ValueKind == JsonValueKind.String
                    ? (stepValue.GetString() ?? "").Trim() : "";
                return !string.Equals(failedStep, "commit", StringComparison.OrdinalIgnoreCase) &&
                       !string.Equals(failedStep, "idempotency-receipt", StringComparison.OrdinalIgnoreCase);
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive lookup that returns the first matching member, so {"Success":false}
        /// matches "success".
        /// </summary>
        private static bool TryGetProperty(JsonElement root, string name, out JsonElement value)
        {
            foreach (var property in root.EnumerateObject())
            {
                if (!string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                value = property.Value;
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Uses the exact-name JsonElement lookup, so only the four spellings listed are
        /// recognized; a top-level array or a malformed body returns false.
        /// </summary>
        private static bool LooksLikeBusinessResult(string responseBody)
        {
            if (string.IsNullOrWhiteSpace(responseBody))
                return false;

            try
            {
                using var document = JsonDocument.Parse(responseBody);
                var root = document.RootElement;
                return root.ValueKind == JsonValueKind.Object &&
                       (root.TryGetProperty("success", out _) ||
                        root.TryGetProperty("Success", out _) ||
                        root.TryGetProperty("ok", out _) ||
                        root.TryGetProperty("Ok", out _));
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Swallows any store exception, so the caller sees the original transport exception
        /// rethrown by SendAsync.
        /// </summary>
        private void RecordTransportFailure(string operationId, string error)
        {
            try
            {
                _operations.RecordTransportFailure(operationId, error);
            }
            catch
            {
                // El error definitivo de la red se conserva; no se le superpone
                // una falla secundaria de la metadata local.
            }
        }

        /// <summary>
        /// Immutable carrier for the outcome of SendAsync; Route is the stored operation's route,
        /// which the Post* methods use in their error messages.
        /// </summary>
        private sealed class DurablePostResponse
        {
            public DurablePostResponse(string operationId, string route, int statusCode, string responseBody)
            {
                OperationId = operationId;
                Route = route;
                StatusCode = statusCode;
                ResponseBody = responseBody;
            }

            public string OperationId { get; }
            public string Route { get; }
            public int StatusCode { get; }
            public string ResponseBody { get; }
        }
    }
}
