/*
 * Sends SRI annulment confirmations and reversals as durable, idempotent POST requests, and lists
 * pending annulments with an ordinary GET. Before each send, Preparar obtains an operation from
 * the DurableHttpOperationStore through GetOrCreate, keyed by method, route and a hash of the
 * payload serialized without its idempotency key. It then stamps the operation id back onto the
 * input. Enviar records the attempt and posts the stored payload with that id as the exact
 * idempotency key. It then records the response with flags for whether it was applied and whether
 * it may be retried. Failures inside the send are returned as result DTOs rather than thrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del flujo durable de anulacion SRI. Cada envio se registra como
    /// operacion durable y viaja con su clave de idempotencia.
    /// </summary>
    public sealed class AnulacionSriApiClient : IAnulacionSriSeguimientoService
    {
        /// <summary>
        /// Web defaults give camelCase property names and case-insensitive matching, used both for
        /// the pending list and for the send payloads.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions =
            new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private readonly HttpClient _http;
        private readonly DurableHttpOperationStore _operations;

        public AnulacionSriApiClient()
            : this(HttpFactory.Instance, new DurableHttpOperationStore())
        {
        }

        public AnulacionSriApiClient(HttpClient http, DurableHttpOperationStore operations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _operations = operations ?? throw new ArgumentNullException(nameof(operations));
        }

        public async Task<AnulacionSriPendientesDto> ListarPendientes(int codempresa)
        {
            var response = await _http.GetAsync("api/anulaciones-sri/pendientes?codempresa=" + codempresa.ToString()).ConfigureAwait(false);
            using (response)
            {
                response.EnsureSuccessStatusCode();
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var dto = JsonSerializer.Deserialize<AnulacionSriPendientesDto>(json, JsonOptions);
                // A JSON null body yields an empty DTO stamped with the requested company code
                // rather than null.
                if (dto == null) { dto = new AnulacionSriPendientesDto(); dto.CodEmpresa = codempresa; }
                return dto;
            }
        }

        public Task<AnulacionSriProcesarResultDto> Confirmar(AnulacionSriProcesarInputDto input)
            => Enviar("api/anulaciones-sri/confirmar", input);

        public Task<AnulacionSriProcesarResultDto> Revertir(AnulacionSriProcesarInputDto input)
            => Enviar("api/anulaciones-sri/revertir", input);

        private async Task<AnulacionSriProcesarResultDto> Enviar(string route, AnulacionSriProcesarInputDto input)
        {
            input = input ?? new AnulacionSriProcesarInputDto();
            var operation = Preparar(route, input);
            try
            {
                _operations.RegisterAttempt(operation.OperationId);
                // The request body is operation.PayloadJson from the store, not a fresh
                // serialization of input, so a repeated send posts the payload held for that
                // operation.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _http.SendAsync(request).ConfigureAwait(false);
                // The body is read whatever the status, so an error response that still carries a
                // JSON result reaches the caller.
                string body = response.Content == null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                AnulacionSriProcesarResultDto result = null;
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try { result = JsonSerializer.Deserialize<AnulacionSriProcesarResultDto>(body, JsonOptions); }
                    catch (JsonException) { result = null; }
                }

                // Applied needs a success status, a parsed result and Success true. For example,
                // 200 with Success=false gives applied false and retryable true. A 503 or 429
                // gives retryable true, and a 400 gives both flags false.
                bool applied = response.IsSuccessStatusCode && result != null && result.Success;
                bool retryable = (int)response.StatusCode >= 500
                    || response.StatusCode == HttpStatusCode.RequestTimeout
                    || response.StatusCode == (HttpStatusCode)425
                    || response.StatusCode == (HttpStatusCode)429
                    || (response.IsSuccessStatusCode && !applied);
                // Failures while recording are swallowed so the HTTP outcome already obtained is
                // still returned.
                try { _operations.RecordResponse(
                    operation.OperationId,
                    (int)response.StatusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    body,
                    applied,
                    retryable); }
                catch (Exception) { }

                if (result != null)
                {
                    // The result carries the operation id used on the wire, even when the server
                    // returned its own result alongside a failed status.
                    result.IdempotencyKey = operation.OperationId;
                    return result;
                }
                return Fallo(input, operation.OperationId, $"HTTP {(int)response.StatusCode}: respuesta sin cuerpo.", "http_response_sin_body");
            }
            catch (HttpRequestException ex)
            {
                RegistrarFallo(operation.OperationId, ex.Message);
                return Fallo(input, operation.OperationId, "Error de red: " + ex.Message, "network_error");
            }
            catch (TaskCanceledException ex)
            {
                RegistrarFallo(operation.OperationId, ex.Message);
                return Fallo(input, operation.OperationId, "Timeout: " + ex.Message, "http_timeout");
            }
            catch (Exception ex)
            {
                // By this point Preparar has set input.IdempotencyKey to the operation id, so the
                // reported key matches the durable operation.
                return Fallo(input, input.IdempotencyKey, "No se pudo preparar la operacion durable: " + ex.Message, "durable_operation");
            }
        }

        private DurableHttpOperation Preparar(string route, AnulacionSriProcesarInputDto input)
        {
            // The key is blanked while hashing, so the same input with or without a
            // caller-supplied key yields the same payload hash. The finally block restores it even
            // if serialization throws.
            string currentKey = input.IdempotencyKey ?? "";
            input.IdempotencyKey = "";
            string payload;
            try { payload = JsonSerializer.Serialize(input, JsonOptions); }
            finally { input.IdempotencyKey = currentKey; }

            var op = _operations.GetOrCreate(
                "POST",
                route,
                DurableHttpOperationStore.ComputePayloadHash(payload),
                currentKey,
                key =>
                {
                    // The callback builds the stored payload with the key the store passes in
                    // already embedded in it.
                    input.IdempotencyKey = key;
                    return JsonSerializer.Serialize(input, JsonOptions);
                });
            input.IdempotencyKey = op.OperationId;
            return op;
        }

        /// <summary>
        /// Returns false both when MarkApplied returns false and when it throws.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string key)
        {
            try { return _operations.MarkApplied(key); }
            catch { return false; }
        }

        private void RegistrarFallo(string key, string error)
        {
            try { _operations.RecordTransportFailure(key, error); }
            catch { }
        }

        /// <summary>
        /// SeguimientoId falls back to 0 when input is null.
        /// </summary>
        private static AnulacionSriProcesarResultDto Fallo(AnulacionSriProcesarInputDto input, string key, string error, string paso)
        {
            return new AnulacionSriProcesarResultDto
            {
                Success = false,
                SeguimientoId = input?.SeguimientoId ?? 0,
                IdempotencyKey = key,
                Error = error,
                PasoQueFallo = paso
            };
        }
    }
}
