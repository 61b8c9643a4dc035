/*
 * Calls a purchase-return HTTP API on behalf of IDevolucionCompraService: most methods send one
 * GET or POST through _http, throw on an unsuccessful status through EnsureSuccessStatusCode, and
 * read the JSON body, replacing a null body with an empty DTO where the return type allows it. The
 * atomic save, delete and cancel calls take a durable path instead. EnviarAtomico calls
 * EnviarDurableAsync, which calls PrepareDurableOperation to register the request in the
 * DurableHttpOperationStore under an idempotency key, then posts it over _atomicHttp and records
 * the outcome. ReanudarOperacionesPendientes later reloads Pending or Confirmed operations from
 * that store and resends them with their stored key and payload, and ConfirmarAplicacionDurable
 * marks one as applied. The store is the only state these calls share, and an operation keeps the
 * same key from its first send through every resend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;

namespace Entidades.Client
{
    /// <summary>
    /// Every route is relative, so each HttpClient given to this class needs a BaseAddress for its
    /// requests to resolve.
    /// </summary>
    public class DevolucionCompraApiClient : IDevolucionCompraService
    {
        /// <summary>
        /// Client for the plain query and CRUD calls, including the call wrapped by
        /// HttpFactory.GuardadoPara.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client used only by EnviarDurableAsync for the atomic posts; the default constructor
        /// gives it HttpFactory.LongInstance, while the other constructors reuse the single client
        /// passed in.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Store that keeps each atomic request's key, payload, attempts and responses so that
        /// ReanudarOperacionesPendientes can resend them later.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Web defaults (camelCase names, case-insensitive reading) are shared by hashing,
        /// persisting and parsing durable payloads, so a request's hash and its stored payload come
        /// from the same serializer settings.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new(JsonSerializerDefaults.Web);

        /// <summary>
        /// Uses the shared factory clients and a new store built with its parameterless
        /// constructor.
        /// </summary>
        public DevolucionCompraApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// One client serves both the plain and the atomic calls.
        /// </summary>
        public DevolucionCompraApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        public DevolucionCompraApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException here, at
        /// construction, and not on the first call.
        /// </summary>
        public DevolucionCompraApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// A 404 and a 400 both come back as null, meaning no record, while any other error status
        /// throws HttpRequestException.
        /// </summary>
        public async Task<DevolucionCompraDto?> Top1(int coddevolucioncompra, int codempresa)
        {
            // The query values are all ints, so interpolating them needs no URL encoding.
            using var resp = await _http.GetAsync($"api/devolucion-compra/top1?coddevolucioncompra={coddevolucioncompra}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DevolucionCompraDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the record count for the company as a bare JSON integer.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// A null JSON body yields an empty list and never null.
        /// </summary>
        public async Task<List<DevolucionCompraDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<List<DevolucionCompraDto>>().ConfigureAwait(false);
            return r ?? new List<DevolucionCompraDto>();
        }

        /// <summary>
        /// Page number and page size are forwarded as query values without checks here; a null body
        /// gives an empty result DTO.
        /// </summary>
        public async Task<DevolucionCompraPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/obtener-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<DevolucionCompraPaginadoResultDto>().ConfigureAwait(false);
            return r ?? new DevolucionCompraPaginadoResultDto();
        }

        /// <summary>
        /// The filters travel in a POST body, not a query string; a null body gives an empty
        /// result.
        /// </summary>
        public async Task<DevolucionCompraHistorialResultDto> ObtenerHistorial(DevolucionCompraHistorialInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/devolucion-compra/obtener-historial", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<DevolucionCompraHistorialResultDto>().ConfigureAwait(false);
            return r ?? new DevolucionCompraHistorialResultDto();
        }

        /// <summary>
        /// The Existe* checks all follow one pattern: a GET with the ids in the query, a throw on
        /// any error status, and a bare JSON boolean read back.
        /// </summary>
        public async Task<bool> ExisteCompraRelacionado(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/existe-compra-relacionado?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int coddevolucioncompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/existe?coddevolucioncompra={coddevolucioncompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Nothing is read back, so success is signalled only by the absence of an exception.
        /// </summary>
        public async Task Agregar(DevolucionCompraDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/devolucion-compra/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Reads the number the server returns as a bare JSON integer.
        /// </summary>
        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Asks the server where a record falls for the given page size; a null body gives an empty
        /// DTO.
        /// </summary>
        public async Task<DevolucionCompraPosicionDto> ObtenerPosicion(int coddevolucioncompra, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/obtener-posicion?coddevolucioncompra={coddevolucioncompra}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<DevolucionCompraPosicionDto>().ConfigureAwait(false);
            return r ?? new DevolucionCompraPosicionDto();
        }

        public async Task Modificar(DevolucionCompraDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/devolucion-compra/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The ids go in the query string, and the POST carries no content.
        /// </summary>
        public async Task Eliminar(int coddevolucioncompra, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/devolucion-compra/eliminar?coddevolucioncompra={coddevolucioncompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Unlike the other plain calls, this request goes through the client that
        /// HttpFactory.GuardadoPara returns for _http.
        /// </summary>
        public async Task AnularDevolucionCompra(int coddevolucioncompra, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/devolucion-compra/anular-devolucion-compra?coddevolucioncompra={coddevolucioncompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Reads a bare JSON number as a double for the given origin line, origin number and
        /// company.
        /// </summary>
        public async Task<double> PendienteDevolverCompra(int renglonorigen, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/pendiente-devolver-compra?renglonorigen={renglonorigen}&nroorigen={nroorigen}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegPagoRelacionado(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/existe-reg-pago-relacionado?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/existe-reg-nota-credito-relacionada?codnotacredito={codnotacredito}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDevolucionCompraRelacionada(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-compra/existe-reg-devolucion-compra-relacionada?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// A null input becomes an empty DTO so the lambdas below always have an object whose
        /// IdempotencyKey they can read and write.
        /// </summary>
        public Task<DevolucionCompraGuardarAtomicoResultDto> GuardarDevolucionCompraAtomico(DevolucionCompraGuardarAtomicoInputDto input)
        {
            input ??= new DevolucionCompraGuardarAtomicoInputDto();
            // The lambdas tie the generic durable path to this DTO: they read and write the key in
            // the body, treat Success as business confirmation and Retryable as a retry hint,
            // stamp the final key on the result, and build a failure result tagged
            // "operacion_durable" when no result comes back.
            return EnviarAtomico(
                "api/devolucion-compra/guardar-atomico",
                input,
                () => input.IdempotencyKey,
                value => input.IdempotencyKey = value,
                result => result is { Success: true },
                result => result is { Retryable: true },
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new DevolucionCompraGuardarAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Not durable: one plain POST whose error responses are turned into
        /// InvalidOperationException with a readable message.
        /// </summary>
        public async Task<DevolucionNcPropuestaDto> PropuestaNotaCreditoAsync(DevolucionNcPropuestaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/devolucion-compra/propuesta-nc", input ?? new DevolucionNcPropuestaInputDto())
                .ConfigureAwait(false);
            // On a 2xx the parsed proposal is returned directly, and the body is not inspected for
            // error fields.
            if (resp.IsSuccessStatusCode)
                return await resp.Content.ReadFromJsonAsync<DevolucionNcPropuestaDto>()
                    .ConfigureAwait(false);
            // The raw body is the fallback message when it is not JSON or holds none of the known
            // fields.
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            var mensaje = body;
            // Invalid JSON throws JsonException, which is swallowed so the raw body stays as the
            // message.
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(body);
                // The fields are tried in this order and the first whose value is a JSON string
                // wins; for example {"error":"a","message":"b"} gives "b", because "message" is
                // tried before "error".
                foreach (var campo in new[] { "detail", "message", "mensaje", "error" })
                {
                    // The ValueKind check skips arrays and scalars at the root, since
                    // TryGetProperty throws on anything that is not an object.
                    if (doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object &&
                        doc.RootElement.TryGetProperty(campo, out var v) &&
                        v.ValueKind == System.Text.Json.JsonValueKind.String)
                    { mensaje = v.GetString(); break; }
                }
            }
            catch (System.Text.Json.JsonException) { }
            // A blank body, or a matching field holding only whitespace, falls back to a generic
            // text with the numeric status, such as "(422)".
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(mensaje)
                ? $"El servidor rechazo la propuesta ({(int)resp.StatusCode})."
                : mensaje);
        }

        /// <summary>
        /// Same durable flow as GuardarDevolucionCompraAtomico, differing only in the route and the
        /// DTO types.
        /// </summary>
        public Task<DevolucionCompraOpResultDto> EliminarDevolucionCompraAtomico(DevolucionCompraEliminarAtomicoInputDto input)
        {
            input ??= new DevolucionCompraEliminarAtomicoInputDto();
            return EnviarAtomico(
                "api/devolucion-compra/eliminar-atomico",
                input,
                () => input.IdempotencyKey,
                value => input.IdempotencyKey = value,
                result => result is { Success: true },
                result => result is { Retryable: true },
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new DevolucionCompraOpResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Same durable flow again, for the cancel route, with the same failure tag.
        /// </summary>
        public Task<DevolucionCompraOpResultDto> AnularDevolucionCompraAtomico(DevolucionCompraAnularAtomicoInputDto input)
        {
            input ??= new DevolucionCompraAnularAtomicoInputDto();
            return EnviarAtomico(
                "api/devolucion-compra/anular-atomico",
                input,
                () => input.IdempotencyKey,
                value => input.IdempotencyKey = value,
                result => result is { Success: true },
                result => result is { Retryable: true },
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new DevolucionCompraOpResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// A null input is replaced by an empty search DTO before posting, and a null body gives an
        /// empty table DTO.
        /// </summary>
        public async Task<DevolucionCompraPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(DevolucionCompraPaginadoBusquedaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/devolucion-compra/obtener-paginado-busqueda", input ?? new DevolucionCompraPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<DevolucionCompraPaginadoTablaDto>().ConfigureAwait(false);
            return r ?? new DevolucionCompraPaginadoTablaDto();
        }

        /// <summary>
        /// Resends this company's atomic operations left in the store and returns one entry for
        /// each operation it handles; operations of other companies, and payloads that deserialize
        /// to null, are skipped without an entry.
        /// </summary>
        public async Task<IReadOnlyList<DevolucionCompraOperacionRecuperadaDto>> ReanudarOperacionesPendientes(int codempresa)
        {
            var recuperadas = new List<DevolucionCompraOperacionRecuperadaDto>();
            // Only Pending or Confirmed operations on the three atomic routes qualify, ordered by
            // creation time so they are replayed oldest first.
            var operaciones = _durableOperations.LoadAll()
                .Where(item => item is { State: DurableHttpOperationStates.Pending or DurableHttpOperationStates.Confirmed })
                .Where(item => item.Route == "api/devolucion-compra/guardar-atomico"
                    || item.Route == "api/devolucion-compra/eliminar-atomico"
                    || item.Route == "api/devolucion-compra/anular-atomico")
                .OrderBy(item => item.CreatedAtUtc)
                .ToList();
            // Each operation has its own try, so one failure becomes a "RECUPERACION" entry and
            // the remaining operations still run.
            foreach (var operation in operaciones)
            {
                try
                {
                    if (operation.Route == "api/devolucion-compra/guardar-atomico")
                    {
                        // Deserialized with the same options that wrote the payload, so the stored
                        // camelCase names map back onto the DTO.
                        var input = JsonSerializer.Deserialize<DevolucionCompraGuardarAtomicoInputDto>(operation.PayloadJson, DurableJsonOptions);
                        // The company code inside the stored payload decides ownership; an
                        // operation of another company is left in the store, untouched, for that
                        // company's call.
                        if (input is null || input.Codempresa != codempresa) continue;
                        // When DurableReenvioConsulta.NoReenviarAsync answers true, the operation
                        // is reported as unconfirmed and is not resent.
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                            {
                                TipoOperacion = input.EsModificacion ? "MODIFICACION" : "ALTA",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        // Resent with the stored OperationId as the requested key, so
                        // PrepareDurableOperation checks it against the key inside the payload and
                        // the resend stays tied to the original key.
                        var send = await EnviarDurableAsync<DevolucionCompraGuardarAtomicoInputDto, DevolucionCompraGuardarAtomicoResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            value => input.IdempotencyKey = value,
                            value => value is { Success: true },
                            value => value is { Retryable: true })
                            .ConfigureAwait(false);
                        // The result is null when the response body was blank or not valid JSON.
                        var result = send.Result;
                        // The codes come from the server result and default to 0 without one. On
                        // success the result's own Error passes through; otherwise the entry takes
                        // the result's error or an "HTTP status: reason" text.
                        recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                        {
                            TipoOperacion = input.EsModificacion ? "MODIFICACION" : "ALTA",
                            IdempotencyKey = operation.OperationId,
                            Success = result is { Success: true },
                            Error = result is { Success: true } ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Coddevolucioncompra = result?.Coddevolucioncompra ?? 0,
                            Codnotacredito = result?.CodnotacreditoAsignado ?? 0,
                            Codpago = result?.CodpagoAsignado ?? 0,
                            PendienteContabilizacionId = result?.PendienteContabilizacionId ?? 0,
                            ContabilizacionPendiente = result?.ContabilizacionPendiente ?? false
                        });
                        continue;
                    }

                    if (operation.Route == "api/devolucion-compra/eliminar-atomico")
                    {
                        var input = JsonSerializer.Deserialize<DevolucionCompraEliminarAtomicoInputDto>(operation.PayloadJson, DurableJsonOptions);
                        if (input is null || input.Codempresa != codempresa) continue;
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                            {
                                TipoOperacion = "ELIMINACION",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        var send = await EnviarDurableAsync<DevolucionCompraEliminarAtomicoInputDto, DevolucionCompraOpResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            value => input.IdempotencyKey = value,
                            value => value is { Success: true },
                            value => value is { Retryable: true })
                            .ConfigureAwait(false);
                        var result = send.Result;
                        // Delete reports the ids from the stored input, not from the result.
                        recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                        {
                            TipoOperacion = "ELIMINACION",
                            IdempotencyKey = operation.OperationId,
                            Success = result is { Success: true },
                            Error = result is { Success: true } ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Coddevolucioncompra = input.Coddevolucioncompra,
                            Codnotacredito = input.Codnotacredito,
                            Codpago = input.Codpago
                        });
                        continue;
                    }

                    {
                        // Only the cancel route reaches this block, because the filter admits just
                        // three routes and the other two end with continue.
                        var input = JsonSerializer.Deserialize<DevolucionCompraAnularAtomicoInputDto>(operation.PayloadJson, DurableJsonOptions);
                        if (input is null || input.Codempresa != codempresa) continue;
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                            {
                                TipoOperacion = "ANULACION",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        var send = await EnviarDurableAsync<DevolucionCompraAnularAtomicoInputDto, DevolucionCompraOpResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            value => input.IdempotencyKey = value,
                            value => value is { Success: true },
                            value => value is { Retryable: true })
                            .ConfigureAwait(false);
                        var result = send.Result;
                        recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                        {
                            TipoOperacion = "ANULACION",
                            IdempotencyKey = operation.OperationId,
                            Success = result is { Success: true },
                            Error = result is { Success: true } ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Coddevolucioncompra = input.Coddevolucioncompra,
                            Codpago = input.Codpago
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Covers deserialization errors, store errors and the network and timeout
                    // errors that EnviarDurableAsync rethrows; the exception message becomes the
                    // entry's error.
                    recuperadas.Add(new DevolucionCompraOperacionRecuperadaDto
                    {
                        TipoOperacion = "RECUPERACION",
                        IdempotencyKey = operation.OperationId,
                        Success = false,
                        Error = ex.Message
                    });
                }
            }

            // The list is empty when no operation qualified or every one was skipped.
            return recuperadas;
        }

        /// <summary>
        /// For example, a 503 with reason "Service Unavailable" gives "HTTP 503: Service
        /// Unavailable", and a null reason is replaced by "respuesta sin cuerpo".
        /// </summary>
        private static string ErrorRespuestaDurable<TResult>(DurableSendResult<TResult> send) where TResult : class
        {
            return $"HTTP {send.StatusCode}: {send.ReasonPhrase ?? "respuesta sin cuerpo"}";
        }

        /// <summary>
        /// Wraps EnviarDurableAsync so callers never see an exception: every outcome is a TResult,
        /// either the server's result stamped with the operation id or one built by createError.
        /// </summary>
        private async Task<TResult> EnviarAtomico<TInput, TResult>(
            string endpoint,
            TInput input,
            Func<string> readBodyKey,
            Action<string> writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed,
            Func<TResult, bool> isRetryable,
            Action<TResult, string> writeResultKey,
            Func<string, string, TResult> createError)
            where TInput : class
            where TResult : class
        {
            try
            {
                // The current body key is passed both as the requested key and through
                // readBodyKey, so the key mismatch check in PrepareDurableOperation cannot fail on
                // a first send.
                var send = await EnviarDurableAsync(
                    endpoint,
                    input,
                    readBodyKey(),
                    readBodyKey,
                    writeBodyKey,
                    isBusinessConfirmed,
                    isRetryable).ConfigureAwait(false);

                // A parsed body is returned even when the server reported failure, so callers must
                // check Success themselves.
                if (send.Result is not null)
                {
                    // Overwrites whatever key the server echoed with the store's operation id.
                    writeResultKey(send.Result, send.OperationId);
                    return send.Result;
                }

                // With no parsable body, the failure carries the status and the reason text.
                return createError(send.OperationId, $"HTTP {send.StatusCode}: {send.ReasonPhrase ?? "respuesta sin cuerpo"}");
            }
            catch (HttpRequestException ex)
            {
                // Reports the key now in the input; once preparation has run, that is the
                // operation id, so the failure can still be matched to the stored operation.
                return createError(readBodyKey(), $"Error de red: {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                return createError(readBodyKey(), $"Timeout: {ex.Message}");
            }
            catch (Exception ex)
            {
                // Catches everything else, including the key mismatch from PrepareDurableOperation
                // and any store failure.
                return createError(readBodyKey(), "No se pudo preparar o confirmar la operacion durable: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends one durable attempt: it prepares the stored operation, registers the attempt,
        /// posts the stored payload with the key applied by IdempotencyKeyHelper.ApplyExact, and
        /// records the status, body and the confirmed and retryable flags. Network and timeout
        /// errors are recorded as transport failures and then rethrown.
        /// </summary>
        private async Task<DurableSendResult<TResult>> EnviarDurableAsync<TInput, TResult>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed,
            Func<TResult, bool> isRetryable)
            where TInput : class
            where TResult : class
        {
            var operation = PrepareDurableOperation(endpoint, input, requestedKey, readBodyKey, writeBodyKey);

            try
            {
                // The attempt is registered before sending, so an attempt that never gets a
                // response is still counted.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // The body is the stored PayloadJson, not a fresh serialization of the input, so a
                // resend posts exactly the payload kept in the store.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);

                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // The body is read as text first so it can be recorded verbatim even when it is
                // not valid TResult JSON.
                var responseBody = response.Content is null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                TResult? result = null;
                if (!string.IsNullOrWhiteSpace(responseBody))
                {
                    try
                    {
                        // Invalid JSON leaves result null, which counts as retryable on a 2xx and
                        // leads EnviarAtomico to build an error result.
                        result = JsonSerializer.Deserialize<TResult>(responseBody, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                    }
                }

                // An operation is confirmed only on a 2xx with a parsed result whose own flag says
                // success; a 200 carrying Success false is recorded as not confirmed.
                var businessConfirmed = response.IsSuccessStatusCode && result is not null && isBusinessConfirmed(result);
                // Retryable on a 5xx, 408, 425 or 429, when the result asks for a retry, or on a
                // 2xx without a parsable body. For example, a 503 is retryable; a 200 with an
                // empty body is retryable and not confirmed; a 409 with
                // {"success":false,"retryable":false} is neither.
                var retryable = ((int)response.StatusCode >= 500
                    || response.StatusCode == HttpStatusCode.RequestTimeout
                    || (int)response.StatusCode == 425
                    || (int)response.StatusCode == 429)
                    || (result is not null && isRetryable(result))
                    || (response.IsSuccessStatusCode && result is null);
                // The content type can be null when the response has no content headers.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    (int)response.StatusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    responseBody,
                    businessConfirmed,
                    retryable);

                return new DurableSendResult<TResult>
                {
                    OperationId = operation.OperationId,
                    StatusCode = (int)response.StatusCode,
                    ReasonPhrase = response.ReasonPhrase,
                    Result = result
                };
            }
            catch (HttpRequestException ex)
            {
                // Recording the failure is best-effort, so the original exception is the one
                // rethrown.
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
        /// Builds the durable record for an input: it checks that the requested key matches the
        /// body key, hashes the payload with the key blanked, lets the store supply the key, and
        /// leaves that key written in the input.
        /// </summary>
        private DurableHttpOperation PrepareDurableOperation<TInput>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey)
            where TInput : class
        {
            var currentBodyKey = readBodyKey() ?? "";
            // The check applies only when both keys parse as GUIDs; because the comparison is
            // ordinal, the same GUID written in different letter case also throws. A blank or
            // non-GUID key on either side skips the check.
            if (!string.IsNullOrWhiteSpace(requestedKey) &&
                Guid.TryParse(requestedKey, out _) &&
                Guid.TryParse(currentBodyKey, out _) &&
                !string.Equals(requestedKey, currentBodyKey, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("La clave solicitada no coincide exactamente con la clave del cuerpo.");
            }

            // El hash incluye una clave vacia a proposito: anyadir la clave no cambia la intencion del cliente.
            writeBodyKey("");
            string payloadWithoutKey;
            // The finally restores the caller's key even if serialization throws, so the input is
            // never left with a blank key.
            try
            {
                payloadWithoutKey = JsonSerializer.Serialize(input, DurableJsonOptions);
            }
            finally
            {
                writeBodyKey(currentBodyKey);
            }
            // The requested key wins; otherwise the body key is used, and it may be blank.
            var key = !string.IsNullOrWhiteSpace(requestedKey) ? requestedKey : currentBodyKey;
            // Identifies the operation by method, route, payload hash and key; the callback
            // receives the key the store assigns, writes it into the input and returns the
            // serialized payload with that key included.
            var operation = _durableOperations.GetOrCreate(
                "POST",
                endpoint,
                DurableHttpOperationStore.ComputePayloadHash(payloadWithoutKey),
                key,
                assignedKey =>
                {
                    writeBodyKey(assignedKey);
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });

            // Leaves the input holding the operation's id, which can differ from the key passed
            // in, so later reads of the body key return that id.
            writeBodyKey(operation.OperationId);
            return operation;
        }

        /// <summary>
        /// Any error from the store while recording a transport failure is swallowed here.
        /// </summary>
        private void TryRecordTransportFailure(string operationId, string error)
        {
            try
            {
                _durableOperations.RecordTransportFailure(operationId, error);
            }
            catch
            {
                // El error original de red es mas accionable que uno secundario de persistencia.
            }
        }

        /// <summary>
        /// Marks an operation applied in the store; an exception from the store becomes false, the
        /// same as a mark that did not succeed.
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

        /// <summary>
        /// Outcome of one durable send: the operation id, the status, the reason and the parsed
        /// result, which is null when the body was blank or invalid JSON.
        /// </summary>
        private sealed class DurableSendResult<TResult> where TResult : class
        {
            public string OperationId { get; set; } = "";
            public int StatusCode { get; set; }
            public string ReasonPhrase { get; set; } = "";
            public TResult? Result { get; set; }
        }
    }
}
