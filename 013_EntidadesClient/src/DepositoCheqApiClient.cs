/*
 * HTTP client for the deposit-cheque API, built on a shared HttpClient and a
 * DurableHttpOperationStore. Most calls send one GET or POST and throw on a non-success status.
 * Top1 and the table readers instead turn 404 and 400 into null or an empty list. The three atomic
 * add, annul and delete calls go through EnviarDurableAsync. It records each operation in the
 * store under a hash of the payload, replays a stored successful response, and otherwise sends the
 * stored payload with its idempotency key and records the outcome. ConfirmarAplicacionDurable is
 * the separate call that marks such an operation as applied.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DepositoCheqApiClient : IDepositoCheqService
    {
        /// <summary>
        /// Shared client for every request; relative routes such as "api/deposito-cheq/..." only
        /// resolve if its BaseAddress is set.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Persists atomic operations so a retry reuses the same operation id and payload instead
        /// of creating a new one.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;

        /// <summary>
        /// The parameterless constructor uses the process-wide HttpFactory.Instance and a fresh
        /// store; the others let callers supply both.
        /// </summary>
        public DepositoCheqApiClient() : this(HttpFactory.Instance, new DurableHttpOperationStore()) { }
        public DepositoCheqApiClient(HttpClient http) : this(http, new DurableHttpOperationStore()) { }
        public DepositoCheqApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// Returns null for 404 or 400. Any other non-success status throws HttpRequestException
        /// from EnsureSuccessStatusCode. A 2xx body of "null" also yields null.
        /// </summary>
        public async Task<DepositoCheqDto> Top1(int coddepositocheq, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-cheq/top1?coddepositocheq={coddepositocheq}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DepositoCheqDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike Top1, any non-success status here throws, including 404.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-cheq/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to Tabla, so a 404 or 400 gives an empty list rather than an exception.
        /// </summary>
        public async Task<List<Dictionary<string, object>>> ObtenerTodos(int codempresa) =>
            await Tabla($"api/deposito-cheq/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<Dictionary<string, object>>> ObtenerTodosPaginado(int codempresa) =>
            await Tabla($"api/deposito-cheq/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteReg(int coddepositocheq, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-cheq/existe?coddepositocheq={coddepositocheq}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Only the status is checked; the response body is never read.
        /// </summary>
        public async Task Agregar(DepositoCheqAgregarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-cheq/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A null input is replaced by an empty DTO so the key lambdas have an object to work on.
        /// The input's IdempotencyKey is overwritten with the stored operation id, so callers see
        /// the id actually used.
        /// </summary>
        public async Task<DepositoCheqAtomicoResultDto> AgregarDepositoCheqAtomicoAsync(DepositoCheqAtomicoInputDto input)
            => await EnviarDurableAsync("api/deposito-cheq/agregar-atomico", input ?? new DepositoCheqAtomicoInputDto(),
                value => value.IdempotencyKey,
                (value, key) => value.IdempotencyKey = key).ConfigureAwait(false);

        public async Task<DepositoCheqAtomicoResultDto> AnularDepositoCheqAtomicoAsync(DepositoCheqAnularInputDto input)
            => await EnviarDurableAsync("api/deposito-cheq/anular-atomico", input ?? new DepositoCheqAnularInputDto(),
                value => value.IdempotencyKey,
                (value, key) => value.IdempotencyKey = key).ConfigureAwait(false);

        public async Task<DepositoCheqAtomicoResultDto> EliminarDepositoCheqAtomicoAsync(DepositoCheqEliminarInputDto input)
            => await EnviarDurableAsync("api/deposito-cheq/eliminar-atomico", input ?? new DepositoCheqEliminarInputDto(),
                value => value.IdempotencyKey,
                (value, key) => value.IdempotencyKey = key).ConfigureAwait(false);

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-cheq/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<DepositoCheqPosicionDto> ObtenerPosicion(int coddepositocheq, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync(
                $"api/deposito-cheq/obtener-posicion?coddepositocheq={coddepositocheq}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A "null" body becomes a default DTO, so callers never get null here.
            return await resp.Content.ReadFromJsonAsync<DepositoCheqPosicionDto>().ConfigureAwait(false) ?? new DepositoCheqPosicionDto();
        }

        public async Task Modificar(DepositoCheqModificarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-cheq/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The date is sent in round-trip "o" format and escaped, because that text contains ':'
        /// and may contain '+', which would otherwise be misread in a query string.
        /// </summary>
        public async Task ModificarFecha(int codempresa, int coddepositocheq, DateTime fecha)
        {
            using var resp = await _http.PostAsync(
                $"api/deposito-cheq/modificar-fecha?codempresa={codempresa}&coddepositocheq={coddepositocheq}&fecha={Uri.EscapeDataString(fecha.ToString("o"))}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Goes through HttpFactory.GuardadoPara(_http) rather than the durable store, so no
        /// operation is recorded and a non-success status throws instead of returning a failure
        /// DTO.
        /// </summary>
        public async Task<DepositoCheqAtomicoResultDto> ModificarFechaAtomicoAsync(int codempresa, int coddepositocheq, DateTime fecha)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/deposito-cheq/modificar-fecha-atomico?codempresa={codempresa}&coddepositocheq={coddepositocheq}&fecha={Uri.EscapeDataString(fecha.ToString("o"))}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DepositoCheqAtomicoResultDto>().ConfigureAwait(false) ?? new DepositoCheqAtomicoResultDto();
        }

        public async Task Eliminar(int coddepositocheq, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/deposito-cheq/eliminar?coddepositocheq={coddepositocheq}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Also routed through HttpFactory.GuardadoPara(_http); the response body is ignored.
        /// </summary>
        public async Task AnularCobro(int coddepositocheq, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/deposito-cheq/anular-cobro?coddepositocheq={coddepositocheq}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<DepositoCheqActivarResultadoDto> ActivarCobro(int coddepositocheq, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/deposito-cheq/activar-cobro?coddepositocheq={coddepositocheq}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DepositoCheqActivarResultadoDto>().ConfigureAwait(false)
                   ?? new DepositoCheqActivarResultadoDto();
        }

        /// <summary>
        /// A null origen is sent as an empty parameter value, not omitted.
        /// </summary>
        public async Task ActualizarArqueo(int codarqueo, string origen, int depositocheq, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/deposito-cheq/actualizar-arqueo?codarqueo={codarqueo}&origen={Uri.EscapeDataString(origen ?? "")}&depositocheq={depositocheq}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<double> ObtenerMontoCobrado(string forma, int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/deposito-cheq/monto-cobrado?forma={Uri.EscapeDataString(forma ?? "")}&codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        /// <summary>
        /// A null codbanco is sent as an empty value.
        /// </summary>
        public async Task<List<Dictionary<string, object>>> ObtenerChequePorDepositar(DateTime fechdeposito, string codbanco, int codempresa) =>
            await Tabla($"api/deposito-cheq/cheque-por-depositar?fechdeposito={Uri.EscapeDataString(fechdeposito.ToString("o"))}&codbanco={Uri.EscapeDataString(codbanco ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<Dictionary<string, object>>> ObtenerChequePorDepositarTodos(DateTime fechdeposito, int codempresa) =>
            await Tabla($"api/deposito-cheq/cheque-por-depositar-todos?fechdeposito={Uri.EscapeDataString(fechdeposito.ToString("o"))}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<Dictionary<string, object>>> ObtenerChequesDepositados(DateTime fechdeposito, int codempresa, int nrodeposito) =>
            await Tabla($"api/deposito-cheq/cheques-depositados?fechdeposito={Uri.EscapeDataString(fechdeposito.ToString("o"))}&codempresa={codempresa}&nrodeposito={nrodeposito}").ConfigureAwait(false);

        /// <summary>
        /// Shared reader for tabular endpoints. With System.Text.Json each value in a row is
        /// deserialized as a JsonElement, not as a CLR primitive, so callers must convert values
        /// themselves. A 404, a 400 or a "null" body gives an empty list.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> Tabla(string path)
        {
            using var resp = await _http.GetAsync(path).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<Dictionary<string, object>>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Dictionary<string, object>>>().ConfigureAwait(false) ?? new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// Any exception from the store is swallowed and reported as false, so false means either
        /// not marked or failed to mark.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try { return _durableOperations.MarkApplied(idempotencyKey); }
            catch { return false; }
        }

        /// <summary>
        /// Generic over the input DTO; the two delegates read and write its idempotency key so one
        /// routine serves all three atomic calls.
        /// </summary>
        private async Task<DepositoCheqAtomicoResultDto> EnviarDurableAsync<TInput>(
            string route, TInput input, Func<TInput, string> readKey, Action<TInput, string> writeKey) where TInput : class
        {
            // The caller's key is blanked while serializing, so the hash covers only business
            // data. Two calls with equal data but different keys therefore produce the same hash.
            var clientKey = readKey(input);
            writeKey(input, "");
            var neutralJson = JsonSerializer.Serialize(input, DurableJsonOptions);
            // The caller's key is restored so GetOrCreate can receive it alongside the hash.
            writeKey(input, clientKey);

            // The factory runs with the operation id the store chose and embeds that id in the
            // stored payload. A reused operation keeps its original payload.
            var operation = _durableOperations.GetOrCreate(
                "POST", route, DurableHttpOperationStore.ComputePayloadHash(neutralJson), clientKey,
                operationId =>
                {
                    writeKey(input, operationId);
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // The input object is left carrying the operation id, whichever key it arrived with.
            writeKey(input, operation.OperationId);

            // A confirmed operation is replayed without a network call only when its stored
            // response parses and reports Success. Otherwise, including on malformed JSON, the
            // request is sent again.
            if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
            {
                try
                {
                    var persisted = JsonSerializer.Deserialize<DepositoCheqAtomicoResultDto>(operation.ConfirmedResponse, DurableJsonOptions);
                    if (persisted != null && persisted.Success)
                    {
                        persisted.IdempotencyKey = operation.OperationId;
                        return persisted;
                    }
                }
                catch (JsonException) { }
            }

            try
            {
                // The attempt is registered before sending, so it is counted even if the send
                // throws.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // Route and body come from the stored operation, not the current input, so every
                // retry sends the same bytes as the first attempt.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route);
                request.Content = new StringContent(operation.PayloadJson, System.Text.Encoding.UTF8, "application/json");
                // Attaches the operation id as the request's idempotency key.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _http.SendAsync(request).ConfigureAwait(false);
                // The body is read for every status, so error responses that follow the contract
                // are still parsed.
                var responseJson = response.Content == null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                DepositoCheqAtomicoResultDto parsed = null;
                if (!string.IsNullOrWhiteSpace(responseJson))
                {
                    try { parsed = JsonSerializer.Deserialize<DepositoCheqAtomicoResultDto>(responseJson, DurableJsonOptions); }
                    catch (JsonException) { }
                }

                // Semantic success needs both a 2xx status and a parsed body with Success true; a
                // 200 with an unparseable body counts as failure.
                var semanticSuccess = response.IsSuccessStatusCode && parsed != null && parsed.Success;
                var statusCode = (int)response.StatusCode;
                // The header can mark a response retryable but never clears a retryable status
                // code.
                var retryable = statusCode >= 500 || statusCode == 401 || statusCode == 408 || statusCode == 425 || statusCode == 429;
                if (response.Headers.TryGetValues("X-Idempotency-Retryable", out var headers))
                    retryable = retryable || System.Linq.Enumerable.Any(headers,
                        value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));

                // The response is recorded before the caller's result is built, so the store holds
                // the raw body even when a synthetic failure is returned.
                _durableOperations.RecordResponse(operation.OperationId, statusCode,
                    response.Content?.Headers?.ContentType?.ToString(), responseJson ?? "", semanticSuccess, retryable);
                // For example, a 502 with an empty body becomes Error "HTTP 502: Bad Gateway",
                // PasoQueFallo "http_response" and Retryable true. A parsed failure body keeps the
                // server's own Retryable value.
                if (parsed == null)
                    parsed = FalloDepositoCheque(operation.OperationId, statusCode,
                        response.ReasonPhrase ?? "Respuesta sin contrato.");
                parsed.IdempotencyKey = operation.OperationId;
                return parsed;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                _durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                return FalloDepositoCheque(operation.OperationId, 0, ex.Message);
            }
        }

        /// <summary>
        /// A status of 0 means no HTTP response. For example, (key, 0, "timeout") gives Error
        /// "timeout", PasoQueFallo "network_or_timeout" and Retryable true.
        /// </summary>
        private static DepositoCheqAtomicoResultDto FalloDepositoCheque(string key, int status, string detail)
        {
            return new DepositoCheqAtomicoResultDto
            {
                IdempotencyKey = key, Success = false,
                Error = status > 0 ? "HTTP " + status + ": " + detail : detail,
                PasoQueFallo = status > 0 ? "http_response" : "network_or_timeout",
                Retryable = status == 0 || status == 401 || status >= 500 || status == 408 || status == 425 || status == 429
            };
        }
        /// <summary>
        /// Web defaults give camelCase names. The same options serve hashing, the stored payload
        /// and parsing, so hashes of identical inputs stay comparable.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
            { PropertyNameCaseInsensitive = true };
    }
}
