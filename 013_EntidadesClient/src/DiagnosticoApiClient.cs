/*
 * Sends diagnostic error events to the diagnostic API as JSON POSTs, either singly or in batches
 * of 1 to 50. Before sending, each call makes sure the event or batch has a valid GUID, writing a
 * new one back into the input DTO when needed. That GUID becomes the idempotency key and the
 * correlation header, although for a single event a valid caller CorrelationId takes precedence
 * for the header. A non-success status becomes a DiagnosticoHttpException carrying the status and
 * the API's "code" field, and a success body without Guardado=true is also treated as failure.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Cliente tipado de diagnostico: POST /api/diagnostico/log-error y
    // /api/diagnostico/log-errors desde el HttpClient DiagnosticoInstance.
    public class DiagnosticoApiClient : IDiagnosticoService
    {
        /// <summary>
        /// Relative request paths such as "api/diagnostico/log-error" resolve against this client's
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        public DiagnosticoApiClient()
            : this(HttpFactory.DiagnosticoInstance) { }

        public DiagnosticoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<LogErrorResultDto> LogErrorAsync(LogErrorInputDto input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // Normaliza: el IdEvento es la clave de idempotencia y el CorrelationId de
            // respaldo. Garantiza un GUID valido aunque el caller no lo haya puesto.
            if (!Guid.TryParse(input.IdEvento, out var idEvento))
            {
                idEvento = Guid.NewGuid();
                // Writing the GUID back changes the caller's DTO, so resending the same object
                // reuses the same key. For example, IdEvento "abc" is replaced by a fresh
                // 36-character hyphenated GUID.
                input.IdEvento = idEvento.ToString("D");
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/diagnostico/log-error"))
            {
                // The body is serialized only after normalization, so it carries the same IdEvento
                // as the idempotency header.
                request.Content = JsonContent.Create(input);
                // Clave de idempotencia derivada del IdEvento.
                IdempotencyKeyHelper.Apply(request, idEvento.ToString("D"));

                // Si el caller paso un CorrelationId valido lo respetamos;
                // si no, lo sintetizamos (= IdEvento).
                var outboundCid = ApiLoggingHandler.IsValidCorrelationId(input.CorrelationId)
                    ? input.CorrelationId
                    : idEvento.ToString("D");
                // TryAddWithoutValidation skips header format checks and does not throw, and its
                // bool result is ignored here.
                request.Headers.TryAddWithoutValidation(ApiLoggingHandler.CorrelationHeader, outboundCid);

                using (HttpResponseMessage response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // The body is read only on failure, to extract the API's error code, and
                        // null content yields an empty code.
                        var body = response.Content == null
                            ? string.Empty
                            : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        throw new DiagnosticoHttpException((int)response.StatusCode, ExtraerCodigo(body));
                    }

                    // A literal JSON null body deserializes to null, which the check below turns
                    // into an InvalidOperationException.
                    var result = await response.Content.ReadFromJsonAsync<LogErrorResultDto>()
                        .ConfigureAwait(false);

                    // Exige persistencia confirmada en el API: Guardado=false se trata como fallo.
                    if (result == null || !result.Guardado)
                        throw new InvalidOperationException(
                            "El API no confirmo la persistencia del diagnostico.");

                    return result;
                }
            }
        }

        public async Task<LogErrorBatchResultDto> LogErrorsAsync(LogErrorBatchInputDto input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));
            // The limits are checked locally before any request is sent. For example, a batch of
            // 51 events throws an ArgumentException with no HTTP call made.
            if (input.Eventos == null || input.Eventos.Count == 0)
                throw new ArgumentException("El lote de diagnostico no contiene eventos.", nameof(input));
            if (input.Eventos.Count > 50)
                throw new ArgumentException("El lote de diagnostico excede 50 eventos.", nameof(input));
            if (!Guid.TryParse(input.IdLote, out var idLote))
            {
                idLote = Guid.NewGuid();
                input.IdLote = idLote.ToString("D");
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, "api/diagnostico/log-errors"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(request, idLote.ToString("D"));
                // Unlike the single-event path, the batch always uses IdLote as its correlation
                // id, and no caller value is consulted.
                request.Headers.TryAddWithoutValidation(ApiLoggingHandler.CorrelationHeader, idLote.ToString("D"));

                using (HttpResponseMessage response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var body = response.Content == null
                            ? string.Empty
                            : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        throw new DiagnosticoHttpException((int)response.StatusCode, ExtraerCodigo(body));
                    }

                    var result = await response.Content.ReadFromJsonAsync<LogErrorBatchResultDto>()
                        .ConfigureAwait(false);
                    if (result == null || !result.Guardado)
                        throw new InvalidOperationException("El API no confirmo la persistencia del lote de diagnostico.");
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the string "code" property of a JSON object body and otherwise an empty string.
        /// For example, {"code":"X1"} gives "X1", while {"code":5}, plain text or an array root
        /// gives "", because parse errors and the exception TryGetProperty throws on non-object
        /// roots are swallowed by the catch.
        /// </summary>
        private static string ExtraerCodigo(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return string.Empty;
            try
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(body))
                {
                    if (doc.RootElement.TryGetProperty("code", out var code) &&
                        code.ValueKind == System.Text.Json.JsonValueKind.String)
                        return code.GetString() ?? string.Empty;
                }
            }
            catch
            {
                // cuerpo no JSON: sin codigo
            }
            return string.Empty;
        }
    }

    // Error HTTP del POST de diagnostico, con el codigo estable del API.
    public sealed class DiagnosticoHttpException : HttpRequestException
    {
        public int StatusCodeValue { get; }
        public string Code { get; }

        /// <summary>
        /// The message reads like "El API de diagnostico respondio HTTP 409 (X1)." or ends at
        /// "409." when the code is blank. Code is normalized so it is never null.
        /// </summary>
        public DiagnosticoHttpException(int statusCode, string code)
            : base("El API de diagnostico respondio HTTP " + statusCode +
                   (string.IsNullOrWhiteSpace(code) ? "." : " (" + code + ")."))
        {
            StatusCodeValue = statusCode;
            Code = code ?? string.Empty;
        }
    }
}
