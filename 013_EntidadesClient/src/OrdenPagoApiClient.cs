/*
 * Implements the payment-order service contract as calls to REST endpoints under api/ordenpago.
 * Most methods send one GET or POST through _http, throw on a non-success status, and read a JSON
 * body, using an empty DTO when the body deserializes to null. The atomic add takes another path:
 * it registers the operation in a durable store keyed by a hash of its JSON, returns an already
 * confirmed response when one parses as successful, and otherwise sends it over _atomicHttp with
 * an idempotency key. It records the response or transport failure in the store and turns error
 * statuses, network errors and timeouts into a failed result DTO. ConfirmarAplicacionDurable is
 * the follow-up call that marks a stored operation as applied.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class OrdenPagoApiClient : IOrdenPagoService
    {
        /// <summary>
        /// Web defaults with case-insensitive reading, used both to serialize the atomic payload
        /// and to parse stored and live responses. Changing these options changes the JSON text,
        /// and therefore the hash passed to GetOrCreate, for the same input.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions DurableJsonOptions = new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Client for every call except the atomic add.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by AgregarOrdenPagoAtomicoAsync; the parameterless constructor supplies
        /// HttpFactory.LongInstance here.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Holds the state of atomic add operations across calls: attempts, responses, transport
        /// failures and the applied mark.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;

        /// <summary>
        /// Uses HttpFactory's shared clients and a new store, so operations recorded by another
        /// instance's store are not seen unless a store is passed in.
        /// </summary>
        public OrdenPagoApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }
        /// <summary>
        /// The same client serves both ordinary and atomic calls.
        /// </summary>
        public OrdenPagoApiClient(HttpClient http) : this(http, http, new DurableHttpOperationStore()) { }
        public OrdenPagoApiClient(HttpClient http, DurableHttpOperationStore durableOperations) : this(http, http, durableOperations) { }
        /// <summary>
        /// All three dependencies are required; a null one throws ArgumentNullException here rather
        /// than at the first call.
        /// </summary>
        public OrdenPagoApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            this._http = http ?? throw new ArgumentNullException(nameof(http));
            this._atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            this._durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// EnsureSuccessStatusCode throws HttpRequestException on any non-2xx status. A JSON "null"
        /// body yields a new empty DTO, so callers never receive null.
        /// </summary>
        public async Task<OrdenPagoDto> Top1(int codorden, int codempresa)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/top1?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenPagoDto>().ConfigureAwait(false) ?? new OrdenPagoDto();
        }

        /// <summary>
        /// The count is read directly as an int, with no null fallback because the type is a value
        /// type.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<OrdenPagoTablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenPagoTablaDto>().ConfigureAwait(false) ?? new OrdenPagoTablaDto();
        }

        public async Task<OrdenPagoPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenPagoPaginadoResultDto>().ConfigureAwait(false) ?? new OrdenPagoPaginadoResultDto();
        }

        /// <summary>
        /// Both search fragments are escaped with Uri.EscapeDataString, and a null fragment is sent
        /// as an empty parameter instead of failing.
        /// </summary>
        public async Task<OrdenPagoPaginadoResultDto> ObtenerTodosPaginadoBusqueda(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            var url = $"api/ordenpago/obtener-todos-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&strsql2={Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            using var resp = await this._http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenPagoPaginadoResultDto>().ConfigureAwait(false) ?? new OrdenPagoPaginadoResultDto();
        }

        public async Task<OrdenPagoPosicionDto> ObtenerPosicion(int codorden, int codempresa, int registrospagina)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/obtener-posicion?codorden={codorden}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenPagoPosicionDto>().ConfigureAwait(false) ?? new OrdenPagoPosicionDto();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int codorden, int codempresa)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/existe?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// The bank-account code is escaped for the query string; null becomes an empty value.
        /// </summary>
        public async Task<bool> ChequeUsado(int codorden, int nrocheque, string codcuentabancaria, int codempresa)
        {
            using var resp = await this._http.GetAsync($"api/ordenpago/cheque-usado?codorden={codorden}&nrocheque={nrocheque}&codcuentabancaria={Uri.EscapeDataString(codcuentabancaria ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// A null input posts a default-constructed DTO, so the server, not the client, rejects
        /// incomplete data.
        /// </summary>
        public async Task Agregar(OrdenPagoAgregarInputDto input)
        {
            using var resp = await this._http.PostAsJsonAsync("api/ordenpago/agregar", input ?? new OrdenPagoAgregarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<OrdenPagoAtomicoResultDto> AgregarOrdenPagoAtomicoAsync(OrdenPagoAtomicoInputDto input)
        {
            // Replacing null with a default DTO lets serialization and hashing proceed for every
            // call.
            input = input ?? new OrdenPagoAtomicoInputDto();
            // Serialized once, so the hashed text and the text the factory lambda returns are
            // identical.
            var logicalJson = JsonSerializer.Serialize(input, DurableJsonOptions);
            var operation = this._durableOperations.GetOrCreate("POST", "api/ordenpago/agregar-atomico", DurableHttpOperationStore.ComputePayloadHash(logicalJson), "", _ => logicalJson);

            // Short-circuits a repeat: a confirmed operation whose stored response parses with
            // Success true is returned without any network call. An unparseable or unsuccessful
            // stored response falls through and the request is sent again.
            if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
            {
                try
                {
                    var confirmed = JsonSerializer.Deserialize<OrdenPagoAtomicoResultDto>(operation.ConfirmedResponse, DurableJsonOptions);
                    if (confirmed != null && confirmed.Success)
                    {
                        confirmed.IdempotencyKey = operation.OperationId;
                        return confirmed;
                    }
                }
                catch (JsonException)
                {
                    // The durable delivery record is still the safest next step.
                }
            }

            try
            {
                // Registered before sending, so the attempt is counted even when SendAsync throws.
                this._durableOperations.RegisterAttempt(operation.OperationId);

                // The body is the operation's stored PayloadJson, not the freshly serialized text,
                // so a reused operation resends what was stored.
                using var request = new HttpRequestMessage(HttpMethod.Post, "api/ordenpago/agregar-atomico")
                {
                    Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json")
                };
                // Attaches the operation id as the idempotency key, the same id for every attempt
                // of this operation.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);

                using var response = await this._atomicHttp.SendAsync(request).ConfigureAwait(false);
                // A response without content is treated as an empty body.
                var rawContent = response.Content is null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // dto stays null when the body is empty or not valid JSON; only the status code
                // then describes the outcome.
                OrdenPagoAtomicoResultDto? dto = null;
                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    try
                    {
                        dto = JsonSerializer.Deserialize<OrdenPagoAtomicoResultDto>(rawContent, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        // Keep the raw HTTP status.
                    }
                }

                var statusCode = (int)response.StatusCode;
                // Both conditions are required: a 200 whose body reports Success false counts as a
                // failure.
                bool success = response.IsSuccessStatusCode && dto is { Success: true };
                // Retryable when the server sends the header with "true" (any casing), on 5xx,
                // 408, 425 or 429, or on a 2xx whose body could not be read. For example, 503 is
                // retryable, while 400 without the header is not.
                bool retryable =
                    (response.Headers.TryGetValues("X-Idempotency-Retryable", out var retryableHeaderValues)
                     && retryableHeaderValues.Any(value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)))
                    || statusCode >= 500
                    || statusCode == 408
                    || statusCode == 425
                    || statusCode == 429
                    || (response.IsSuccessStatusCode && dto is null);

                // Stored before any fallback DTO is built, so the store keeps the server's raw
                // body and status rather than the synthesized result.
                this._durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    rawContent,
                    success,
                    retryable);

                // Builds a result from the status alone. For example, 502 with an HTML body gives
                // Error "HTTP 502: Bad Gateway", Code DB_RETRY and Retryable true; 404 gives
                // HTTP_ERROR with Retryable false.
                if (dto is null)
                {
                    dto = new OrdenPagoAtomicoResultDto
                    {
                        Success = false,
                        Error = "HTTP " + statusCode + ": " + response.ReasonPhrase,
                        Code = retryable ? "DB_RETRY" : "HTTP_ERROR",
                        Retryable = retryable,
                        PasoQueFallo = "http_response"
                    };
                }

                // Every returned result carries the operation id, which callers pass to
                // ConfirmarAplicacionDurable.
                dto.IdempotencyKey = operation.OperationId;
                return dto;
            }
            catch (HttpRequestException ex)
            {
                // No response was received, so a transport failure is recorded and the result is
                // always retryable.
                this._durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                return new OrdenPagoAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = operation.OperationId,
                    Error = "Error de red: " + ex.Message,
                    Code = "DB_RETRY",
                    Retryable = true,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient timeouts surface as TaskCanceledException and are mapped to
                // http_timeout with the same retry handling as a network error.
                this._durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                return new OrdenPagoAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = operation.OperationId,
                    Error = "Timeout: " + ex.Message,
                    Code = "DB_RETRY",
                    Retryable = true,
                    PasoQueFallo = "http_timeout"
                };
            }
        }

        /// <summary>
        /// Returns MarkApplied's result; any exception becomes false, so a caller cannot tell a
        /// store failure from a false result.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try { return this._durableOperations.MarkApplied(idempotencyKey); }
            catch { return false; }
        }

        public async Task Modificar(OrdenPagoModificarInputDto input)
        {
            using var resp = await this._http.PostAsJsonAsync("api/ordenpago/modificar", input ?? new OrdenPagoModificarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The parameters travel in the query string and the POST has no body.
        /// </summary>
        public async Task Eliminar(int codorden, int codempresa)
        {
            using var resp = await this._http.PostAsync($"api/ordenpago/eliminar?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularOrdenPago(int codorden, int codempresa)
        {
            // Unlike the other state-change calls, this one is sent through the client
            // HttpFactory.GuardadoPara returns for _http, not through _http directly.
            using var resp = await HttpFactory.GuardadoPara(this._http).PostAsync($"api/ordenpago/anular?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The only state-change call that reads a result body; a JSON "null" body yields an empty
        /// DTO.
        /// </summary>
        public async Task<OrdenPagoActivarResultDto> ActivarOrdenPago(int codorden, int codempresa)
        {
            using var resp = await this._http.PostAsync($"api/ordenpago/activar?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenPagoActivarResultDto>().ConfigureAwait(false) ?? new OrdenPagoActivarResultDto();
        }

        public async Task PagarOrdenPago(int codorden, int codempresa)
        {
            using var resp = await this._http.PostAsync($"api/ordenpago/pagar?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AutorizarOrdenPago(int codorden, int codempresa, string usuarioAutoriza)
        {
            // The authorizing user is escaped for the query string, and a null user is sent as an
            // empty value.
            using var resp = await this._http.PostAsync($"api/ordenpago/autorizar?codorden={codorden}&codempresa={codempresa}&usuario={Uri.EscapeDataString(usuarioAutoriza ?? string.Empty)}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task RevertirOrdenPago(int codorden, int codempresa)
        {
            using var resp = await this._http.PostAsync($"api/ordenpago/revertir?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
