/*
 * RhNominaModalidad forwards calls to the service in ServiceLocator.RhNominaModalidad, and
 * RhNominaModalidadApiClient implements that service interface over HTTP. Reads are plain JSON
 * GETs. The three state-changing calls go through PostDurableConReintentoAsync. It records each
 * operation in a DurableHttpOperationStore keyed by route and payload hash and returns an already
 * confirmed stored response without sending. Otherwise it posts with the operation id as
 * idempotency key and retries once on transport errors or retryable replies. The input's
 * IdempotencyKey is overwritten with that operation id, and the result receives it too.
 */
namespace Entidades.Client;

using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

public sealed class RhNominaModalidad
{
    /// <summary>
    /// The only blocking member: it waits on the async configuration call.
    /// </summary>
    public RhNominaConfiguracionDto ObtenerConfiguracion(int codempresa)
        => ServiceLocator.RhNominaModalidad.ObtenerConfiguracionAsync(codempresa).GetAwaiter().GetResult();

    public Task<RhNominaConfiguracionDto> ObtenerConfiguracionAsync(int codempresa)
        => ServiceLocator.RhNominaModalidad.ObtenerConfiguracionAsync(codempresa);

    public Task<RhNominaEvaluacionCambioDto> EvaluarCambioAsync(int codempresa, string modalidadDestino, int anioCorte, int mesCorte)
        => ServiceLocator.RhNominaModalidad.EvaluarCambioAsync(codempresa, modalidadDestino, anioCorte, mesCorte);

    public Task<RhNominaCierreEstadoDto> ObtenerCierreEstadoAsync(int codempresa, int anio, int mes)
        => ServiceLocator.RhNominaModalidad.ObtenerCierreEstadoAsync(codempresa, anio, mes);

    public Task<RhNominaCambiarModalidadResultDto> CambiarModalidadAsync(RhNominaCambiarModalidadInputDto input)
        => ServiceLocator.RhNominaModalidad.CambiarModalidadAsync(input);

    public Task<RhNominaResolverBootstrapResultDto> ResolverBootstrapAsync(RhNominaResolverBootstrapInputDto input)
        => ServiceLocator.RhNominaModalidad.ResolverBootstrapAsync(input);

    public Task<RhNominaCerrarMesTotalResultDto> CerrarMesTotalAsync(RhNominaCerrarMesTotalInputDto input)
        => ServiceLocator.RhNominaModalidad.CerrarMesTotalAsync(input);
}

public sealed class RhNominaModalidadApiClient : IRhNominaModalidadService
{
    private const string BasePath = "api/rh-nomina";
    private readonly HttpClient _http;
    private readonly HttpClient _httpLong;
    private readonly DurableHttpOperationStore _durableOperations;
    private static readonly System.Text.Json.JsonSerializerOptions DurableJsonOptions =
        new(System.Text.Json.JsonSerializerDefaults.Web);

    /// <summary>
    /// When a client is passed in, the same instance serves both short and long calls. Otherwise
    /// the long calls use HttpFactory.LongInstance. Each instance creates its own operation store.
    /// </summary>
    public RhNominaModalidadApiClient(global::System.Net.Http.HttpClient? http = null)
    {
        _http = http ?? HttpFactory.Instance;
        _httpLong = http ?? HttpFactory.LongInstance;
        _durableOperations = new DurableHttpOperationStore();
    }

    /// <summary>
    /// Both arguments are required. The single client also serves the long-running month close.
    /// </summary>
    public RhNominaModalidadApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
        _httpLong = http;
        _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
    }

    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status, so unlike the POSTs
    /// these reads are not retried.
    /// </summary>
    public async Task<RhNominaConfiguracionDto?> ObtenerConfiguracionAsync(int codempresa)
    {
        return await _http.GetFromJsonAsync<RhNominaConfiguracionDto>(
            $"{BasePath}/configuracion?codempresa={codempresa}").ConfigureAwait(false);
    }

    public async Task<RhNominaEvaluacionCambioDto?> EvaluarCambioAsync(int codempresa, string modalidadDestino, int anioCorte, int mesCorte)
    {
        // A null destination is sent as an empty escaped value instead of failing.
        return await _http.GetFromJsonAsync<RhNominaEvaluacionCambioDto>(
            $"{BasePath}/evaluar?codempresa={codempresa}&modalidadDestino={Uri.EscapeDataString(modalidadDestino ?? "")}&anioCorte={anioCorte}&mesCorte={mesCorte}").ConfigureAwait(false);
    }

    public async Task<RhNominaCierreEstadoDto?> ObtenerCierreEstadoAsync(int codempresa, int anio, int mes)
    {
        return await _http.GetFromJsonAsync<RhNominaCierreEstadoDto>(
            $"{BasePath}/cierre-estado?codempresa={codempresa}&anio={anio}&mes={mes}").ConfigureAwait(false);
    }

    /// <summary>
    /// The lambdas let the generic helper read and replace the key on this input object. Only Exito
    /// == true counts as a confirmed result.
    /// </summary>
    public Task<RhNominaCambiarModalidadResultDto?> CambiarModalidadAsync(RhNominaCambiarModalidadInputDto input)
    {
        if (input is null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        return PostDurableConReintentoAsync<RhNominaCambiarModalidadInputDto, RhNominaCambiarModalidadResultDto>(
            _http,
            $"{BasePath}/cambiar",
            input,
            () => input.IdempotencyKey,
            value => input.IdempotencyKey = value,
            result => result?.Exito == true);
    }

    public Task<RhNominaResolverBootstrapResultDto?> ResolverBootstrapAsync(RhNominaResolverBootstrapInputDto input)
    {
        if (input is null)
        {
            throw new ArgumentNullException(nameof(input));
        }
        return PostDurableConReintentoAsync<RhNominaResolverBootstrapInputDto, RhNominaResolverBootstrapResultDto>(
            _http,
            $"{BasePath}/resolver-bootstrap",
            input,
            () => input.IdempotencyKey,
            value => input.IdempotencyKey = value,
            result => result?.Exito == true);
    }

    public Task<RhNominaCerrarMesTotalResultDto?> CerrarMesTotalAsync(RhNominaCerrarMesTotalInputDto input)
    {
        if (input is null)
        {
            throw new ArgumentNullException(nameof(input));
        }
        // Cliente de timeout largo: el cierre de mes puede tardar minutos.
        return PostDurableConReintentoAsync<RhNominaCerrarMesTotalInputDto, RhNominaCerrarMesTotalResultDto>(
            _httpLong,
            $"{BasePath}/cerrar-mes-total",
            input,
            () => input.IdempotencyKey,
            value => input.IdempotencyKey = value,
            result => result?.Exito == true);
    }

    /// <summary>
    /// Runs in order: prepare or reuse the durable operation, return a stored confirmation if one
    /// exists, then make at most two POST attempts with the same key and payload.
    /// </summary>
    private async Task<TResult?> PostDurableConReintentoAsync<TInput, TResult>(
        HttpClient http,
        string route,
        TInput input,
        Func<string> readBodyKey,
        Action<string> writeBodyKey,
        Func<TResult?, bool> isBusinessConfirmed)
        where TInput : class
        where TResult : class
    {
        var operation = PrepareDurableOperation(route, input, readBodyKey, writeBodyKey);
        // A stored Confirmed or Applied response is returned without any network call, after being
        // stamped with the key and marked applied.
        var confirmed = ReadConfirmed(operation, isBusinessConfirmed);
        if (confirmed is not null)
        {
            SetResultKey(confirmed, operation.OperationId);
            _durableOperations.MarkApplied(operation.OperationId);
            return confirmed;
        }

        Exception? lastTransportError = null;
        for (var attempt = 0; attempt < 2; attempt++)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route);
            request.Content = new StringContent(operation.PayloadJson, System.Text.Encoding.UTF8, "application/json");
            // Every attempt carries the same operation id as its key, so the server can recognise
            // a repeat of a request whose outcome was lost.
            Entidades.Client.IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
            // Logged before sending, so attempts that fail in transport are still counted.
            _durableOperations.RegisterAttempt(operation.OperationId);

            HttpResponseMessage response;
            try
            {
                response = await http.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // Only HttpRequestException and TaskCanceledException (which includes client
                // timeouts) are caught. The first one triggers a retry and the second rethrows the
                // original exception. Any other exception propagates at once.
                lastTransportError = ex;
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                if (attempt == 0)
                {
                    continue;
                }
                throw;
            }

            using (response)
            {
                var responseBody = response.Content is null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = Deserialize<TResult>(responseBody);
                // Confirmation needs a 2xx status, a body that deserializes, and the caller's
                // predicate.
                var businessConfirmed = response.IsSuccessStatusCode && result is not null && isBusinessConfirmed(result);
                var statusCode = (int)response.StatusCode;
                // A success status whose body is empty or unparseable is treated as retryable,
                // because the server may have applied the change.
                var retryable = IsRetryableOrOutcomeUnknown(statusCode, responseBody)
                    || (response.IsSuccessStatusCode && result is null);

                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    responseBody,
                    businessConfirmed,
                    retryable);

                // A parsed result is confirmed and returned, or returned as is when not retryable
                // (for example Exito false on 200). For example, a 503 whose JSON body parses is
                // retried on attempt 0 and throws on attempt 1.
                if (result is not null)
                {
                    SetResultKey(result, operation.OperationId);
                    if (businessConfirmed)
                    {
                        _durableOperations.MarkApplied(operation.OperationId);
                        return result;
                    }
                    if (!retryable)
                    {
                        return result;
                    }
                }

                if (retryable && attempt == 0)
                {
                    continue;
                }

                // The message prefers the response body and falls back to the reason phrase when
                // the body is blank.
                throw new HttpRequestException(
                    $"HTTP {statusCode}: " + (string.IsNullOrWhiteSpace(responseBody) ? response.ReasonPhrase : responseBody));
            }
        }

        throw lastTransportError ?? new HttpRequestException("No se obtuvo respuesta del servicio de modalidad de nomina.");
    }

    /// <summary>
    /// 5xx, 408, 425 y 429 son transitorios, y un 409 con IDEMPOTENCY_OUTCOME_UNKNOWN
    /// deja el resultado desconocido: todos se reintentan con la misma llave.
    /// El resto de códigos NO es reintentable.
    /// </summary>
    private static bool IsRetryableOrOutcomeUnknown(int statusCode, string? responseBody)
    {
        // 425 is Too Early and 429 is Too Many Requests.
        if (statusCode >= 500 || statusCode == 408 || statusCode == 425 || statusCode == 429)
        {
            return true;
        }

        // The marker is searched case-insensitively anywhere in the body. A null body counts as
        // empty.
        return statusCode == 409
            && (responseBody ?? "").IndexOf("IDEMPOTENCY_OUTCOME_UNKNOWN", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    private DurableHttpOperation PrepareDurableOperation<TInput>(
        string route,
        TInput input,
        Func<string> readBodyKey,
        Action<string> writeBodyKey)
        where TInput : class
    {
        // The key is blanked while the payload is serialized for hashing, and the finally block
        // restores it even if serialization throws.
        var existingKey = readBodyKey() ?? "";
        // La llave se excluye del hash para que el mismo payload lógico reutilice
        // su operación durable.
        writeBodyKey("");
        string payloadSnapshot;
        try
        {
            payloadSnapshot = System.Text.Json.JsonSerializer.Serialize(input, DurableJsonOptions);
        }
        finally
        {
            writeBodyKey(existingKey);
        }

        // The factory writes the new key into the input and serializes the payload with that key
        // included.
        var operation = _durableOperations.GetOrCreate(
            "POST",
            route,
            DurableHttpOperationStore.ComputePayloadHash(payloadSnapshot),
            existingKey,
            key =>
            {
                writeBodyKey(key);
                return System.Text.Json.JsonSerializer.Serialize(input, DurableJsonOptions);
            });

        // Leaves the input, the request header and the stored payload all carrying the same
        // operation id.
        writeBodyKey(operation.OperationId);
        return operation;
    }

    private static TResult? ReadConfirmed<TResult>(
        DurableHttpOperation operation,
        Func<TResult?, bool> isBusinessConfirmed)
        where TResult : class
    {
        // Only Confirmed or Applied operations qualify. Their stored response must still
        // deserialize and pass the predicate again.
        if (operation is null
            || (!string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal)
                && !string.Equals(operation.State, DurableHttpOperationStates.Applied, StringComparison.Ordinal)))
        {
            return null;
        }

        var result = Deserialize<TResult>(operation.ConfirmedResponse);
        return result is not null && isBusinessConfirmed(result) ? result : null;
    }

    private static TResult? Deserialize<TResult>(string? json) where TResult : class
    {
        // Blank or malformed JSON yields null instead of an exception, and callers treat that as
        // having no result.
        if (string.IsNullOrWhiteSpace(json)) return null;
        try
        {
            return System.Text.Json.JsonSerializer.Deserialize<TResult>(json, DurableJsonOptions);
        }
        catch (System.Text.Json.JsonException)
        {
            return null;
        }
    }

    private static void SetResultKey<TResult>(TResult result, string key) where TResult : class
    {
        // Looked up by reflection on the declared result type. The step is skipped when there is
        // no writable IdempotencyKey property.
        var property = typeof(TResult).GetProperty("IdempotencyKey");
        if (property is not null && property.CanWrite)
        {
            property.SetValue(result, key);
        }
    }

    private void TryRecordTransportFailure(string operationId, string error)
    {
        // Any exception from the store is swallowed so that the caller sees the network error, not
        // the logging one.
        try
        {
            _durableOperations.RecordTransportFailure(operationId, error);
        }
        catch
        {
            // El diagnóstico no debe tapar la falla de red original.
        }
    }
}
