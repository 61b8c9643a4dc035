/*
 * Calls the card deposit service over HTTP on "api/deposito-tarj/..." routes. Most methods send
 * one GET or POST on the shared client and throw from EnsureSuccessStatusCode on a non-success
 * status. When the body is JSON null, they hand back an empty DTO or list. The atomic add takes a
 * durable path instead: it gets or creates a stored operation keyed by a hash of the payload, and
 * replays a stored successful response if there is one. Otherwise it sends the stored payload once
 * over the separate atomic client with the operation id as idempotency key, then records the
 * response or transport failure in the store. ConfirmarAplicacionDurable lets the caller mark that
 * operation applied afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Text.Json;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DepositoTarjApiClient : IDepositoTarjService
    {
        /// <summary>
        /// Used by every call except the atomic add.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by EnviarAltaDurableAsync; the parameterless constructor sets it to
        /// HttpFactory.LongInstance rather than the regular instance.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Keeps the state, payload and recorded responses of each atomic add, so a repeated call
        /// can reuse the same operation id and stored payload.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;

        /// <summary>
        /// Regular calls go through HttpFactory.Instance and the atomic add through
        /// HttpFactory.LongInstance, each with a new operation store.
        /// </summary>
        public DepositoTarjApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }
        /// <summary>
        /// One client serves both the regular calls and the atomic add.
        /// </summary>
        public DepositoTarjApiClient(HttpClient http) : this(http, http, new DurableHttpOperationStore()) { }
        public DepositoTarjApiClient(HttpClient http, DurableHttpOperationStore durableOperations) : this(http, http, durableOperations) { }
        /// <summary>
        /// All three dependencies are required; a null argument throws ArgumentNullException.
        /// </summary>
        public DepositoTarjApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        public async Task<DepositoTarjDto?> Top1(int coddepositotarj, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-tarj/top1?coddepositotarj={coddepositotarj}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 are reported as null. Any other non-success status throws
            // HttpRequestException from EnsureSuccessStatusCode.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DepositoTarjDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-tarj/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DepositoTarjListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-tarj/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list rather than null.
            return await resp.Content.ReadFromJsonAsync<List<DepositoTarjListaDto>>().ConfigureAwait(false)
                ?? new List<DepositoTarjListaDto>();
        }

        public async Task<DepositoTarjPaginadoResultDto> ObtenerTodosPaginado(DepositoTarjPaginadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-tarj/obtener-todos-paginado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields zero pages with an empty row list.
            return await resp.Content.ReadFromJsonAsync<DepositoTarjPaginadoResultDto>().ConfigureAwait(false)
                ?? new DepositoTarjPaginadoResultDto { totalPaginas = 0, filas = new() };
        }

        public async Task<bool> ExisteReg(int coddepositotarj, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-tarj/existe?coddepositotarj={coddepositotarj}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DepositoTarjDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-tarj/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<DepositoTarjAtomicoResultDto> AgregarDepositoTarjAtomicoAsync(DepositoTarjAtomicoInputDto input)
        {
            // A null input is replaced with a default DTO, so the durable path never receives
            // null. The input object is modified: on return its IdempotencyKey holds the operation
            // id.
            return await EnviarAltaDurableAsync(input ?? new DepositoTarjAtomicoInputDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Web defaults (camelCase) plus case-insensitive reading. The same options build the
        /// stored payload, its hash, and parse stored and received responses.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new(JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true
        };

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/deposito-tarj/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<DepositoTarjPosicionDto> ObtenerPosicion(int coddepositotarj, int codempresa, int registrosPagina)
        {
            using var resp = await _http.GetAsync($"api/deposito-tarj/obtener-posicion?coddepositotarj={coddepositotarj}&codempresa={codempresa}&registrosPagina={registrosPagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DepositoTarjPosicionDto>().ConfigureAwait(false)
                ?? new DepositoTarjPosicionDto();
        }

        public async Task Modificar(DepositoTarjDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-tarj/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int coddepositotarj, int codempresa)
        {
            // All parameters travel in the query string; the POST has no body.
            using var resp = await _http.PostAsync($"api/deposito-tarj/eliminar?coddepositotarj={coddepositotarj}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCobro(int coddepositotarj, int codempresa)
        {
            // Sent through the client returned by HttpFactory.GuardadoPara for _http, as
            // AnularDepositoTarjeta also is; the other simple calls use _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsync($"api/deposito-tarj/anular-cobro?coddepositotarj={coddepositotarj}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<DepositoTarjActivarCobroResultDto> ActivarCobro(int coddepositotarj, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/deposito-tarj/activar-cobro?coddepositotarj={coddepositotarj}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields a default result object.
            return await resp.Content.ReadFromJsonAsync<DepositoTarjActivarCobroResultDto>().ConfigureAwait(false)
                ?? new DepositoTarjActivarCobroResultDto();
        }

        public async Task<int> VincularDetalleTarjeta(int coddepositotarj, int codcobro, int registro, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/deposito-tarj/vincular-detalle?coddepositotarj={coddepositotarj}&codcobro={codcobro}&registro={registro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> AnularDepositoTarjeta(int coddepositotarj, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsync($"api/deposito-tarj/anular-deposito?coddepositotarj={coddepositotarj}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> ActivarDepositoTarjeta(int coddepositotarj, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/deposito-tarj/activar-deposito?coddepositotarj={coddepositotarj}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task ActualizarArqueo(DepositoTarjActualizarArqueoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-tarj/actualizar-arqueo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<double> ObtenerMontoCobrado(DepositoTarjMontoCobradoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/deposito-tarj/monto-cobrado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the store's answer. Any exception from the store is swallowed and reported as
        /// false, so false covers both a refused mark and a store failure.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try
            {
                return _durableOperations.MarkApplied(idempotencyKey);
            }
            catch
            {
                return false;
            }
        }

        private async Task<DepositoTarjAtomicoResultDto> EnviarAltaDurableAsync(DepositoTarjAtomicoInputDto input)
        {
            // The key is blanked while serializing so the hash covers only the business fields,
            // not whichever key the caller supplied. It is then restored before GetOrCreate runs.
            var requestedKey = input.IdempotencyKey;
            input.IdempotencyKey = "";
            var pendingJson = JsonSerializer.Serialize(input, DurableJsonOptions);
            input.IdempotencyKey = requestedKey;
            // GetOrCreate receives method, route, payload hash and requested key. It also gets a
            // factory that, given the chosen operation id, writes it into the input and serializes
            // the payload to store.
            var operation = _durableOperations.GetOrCreate(
                "POST",
                "api/deposito-tarj/agregar-atomico",
                DurableHttpOperationStore.ComputePayloadHash(pendingJson),
                requestedKey,
                operationId =>
                {
                    input.IdempotencyKey = operationId;
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // Whether the operation was found or created, the input now carries its id.
            input.IdempotencyKey = operation.OperationId;

            // Replay only happens when the stored body parses and reports Success. An unparseable
            // (JsonException) or unsuccessful cached body falls through to a fresh send.
            if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
            {
                try
                {
                    var cached = JsonSerializer.Deserialize<DepositoTarjAtomicoResultDto>(operation.ConfirmedResponse!, DurableJsonOptions);
                    if (cached is not null && cached.Success)
                    {
                        cached.IdempotencyKey = operation.OperationId;
                        return cached;
                    }
                }
                catch (JsonException)
                {
                }
            }

            try
            {
                // The attempt is registered before sending, so it counts even when the send then
                // fails in transport.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // The request uses the stored Route and PayloadJson, not a fresh serialization of
                // the current input, so a resend carries the payload first stored for this
                // operation.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, System.Text.Encoding.UTF8, "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // The body is read whatever the status, so error bodies are recorded too.
                var body = response.Content is null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                DepositoTarjAtomicoResultDto? parsed = null;
                // An empty or non-JSON body leaves parsed null.
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try
                    {
                        parsed = JsonSerializer.Deserialize<DepositoTarjAtomicoResultDto>(body, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                    }
                }

                // Confirmation needs all three: a 2xx status, a parsed body, and Success true. A
                // 200 carrying Success=false is recorded as not confirmed.
                var confirmed = response.IsSuccessStatusCode && parsed is not null && parsed.Success;
                var status = (int)response.StatusCode;
                // Retryable statuses are 5xx, 401, 408, 425 and 429. For example, 503 is
                // retryable, while 400 is not unless the header below says so.
                var retryable = status >= 500 || status == (int)HttpStatusCode.Unauthorized || status == 408 || status == 425 || status == 429;
                // The server can mark a response retryable with an "X-Idempotency-Retryable: true"
                // header, compared case-insensitively. The header can only turn the flag on, never
                // off.
                if (response.Headers.TryGetValues("X-Idempotency-Retryable", out var retryableValues))
                    retryable = retryable || System.Linq.Enumerable.Any(retryableValues, value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));

                _durableOperations.RecordResponse(
                    operation.OperationId,
                    status,
                    response.Content?.Headers?.ContentType?.ToString(),
                    body,
                    confirmed,
                    retryable);

                // Without a parseable body, a failure result is built from the status and reason
                // phrase. A parsed body is returned as the server sent it.
                parsed ??= FalloDepositoTarjeta(operation.OperationId, status, response.ReasonPhrase ?? "Respuesta sin contrato.");
                parsed.IdempotencyKey = operation.OperationId;
                return parsed;
            }
            catch (Exception ex) when (ex is HttpRequestException or System.Threading.Tasks.TaskCanceledException)
            {
                // Only HttpRequestException and TaskCanceledException, which covers client
                // timeouts, are handled here. Any other exception propagates without being
                // recorded.
                _durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                // Status 0 marks a failure with no HTTP response.
                return FalloDepositoTarjeta(operation.OperationId, 0, ex.Message);
            }
        }

        /// <summary>
        /// Builds a failed result. With status &gt; 0, for example 429 and "Too Many Requests", it
        /// gives Error "HTTP 429: Too Many Requests", step "http_response", Retryable true; 400
        /// gives Retryable false. Status 0 keeps the bare detail, uses step "network_or_timeout",
        /// and is always retryable. This flag does not see the X-Idempotency-Retryable header.
        /// </summary>
        private static DepositoTarjAtomicoResultDto FalloDepositoTarjeta(string key, int status, string detail)
            => new()
            {
                IdempotencyKey = key,
                Success = false,
                Error = status > 0 ? $"HTTP {status}: {detail}" : detail,
                PasoQueFallo = status > 0 ? "http_response" : "network_or_timeout",
                Retryable = status == 0 || status >= 500 || status == (int)HttpStatusCode.Unauthorized || status == 408 || status == 425 || status == 429
            };
    }
}
