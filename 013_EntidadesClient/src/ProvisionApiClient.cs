/*
 * Implements the provision service over HTTP. Most methods map one to one to an api/provision
 * route: they send ids and escaped text in the query string or a JSON body, then either return the
 * decoded JSON or throw on a failing status. The atomic save, delete, state-change and correction
 * calls go through the durable operation store instead. The payload is hashed without its
 * idempotency key, a stored operation is fetched or created for that route and hash, and a
 * confirmed successful response is replayed without a network call. Otherwise the stored payload
 * is posted, and the reply is classified, recorded with a retryable flag and returned rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ProvisionApiClient : IProvisionService
    {
        /// <summary>
        /// Client used by every ordinary call and by the atomic delete, state-change and normal
        /// save.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// Client used only by GuardarProvisionAtomicaConTimeoutLargo and CorregirProvisionAtomica.
        /// </summary>
        private readonly System.Net.Http.HttpClient _guardarAtomicoHttp;
        /// <summary>
        /// Store shared by all atomic posts and by ConfirmarAplicacionDurable; it holds each
        /// operation's id, payload, state and last response across calls.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;
        public ProvisionApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }
        /// <summary>
        /// With a single client, both the ordinary and the long-running path use it, and a fresh
        /// store is created.
        /// </summary>
        public ProvisionApiClient(System.Net.Http.HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }
        public ProvisionApiClient(
            System.Net.Http.HttpClient http,
            DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        public ProvisionApiClient(
            System.Net.Http.HttpClient http,
            System.Net.Http.HttpClient guardarAtomicoHttp,
            DurableHttpOperationStore durableOperations)
        {
            // A null client falls back to the factory's instance rather than failing.
            _http = http ?? HttpFactory.Instance;
            // The long-running client prefers the ordinary one before the factory's long instance.
            // So with (null, null, store) the fields become HttpFactory.Instance and
            // HttpFactory.LongInstance, while with (c, null, store) both are c.
            _guardarAtomicoHttp = guardarAtomicoHttp ?? http ?? HttpFactory.LongInstance;
            // The store has no fallback, because the atomic methods cannot work without it.
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        public async Task<ProvisionDto?> Top1ByCtorAsync(int codprovision, int codempresa)
        {
            var r = await _http.GetAsync($"api/provision/top1-ctor?codprovision={codprovision}&codempresa={codempresa}").ConfigureAwait(false);
            // A missing or rejected key pair becomes null; any other failing status still throws
            // on the next line.
            if (r.StatusCode == System.Net.HttpStatusCode.NotFound || r.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<ProvisionDto?>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> Top1DataTableAsync(int codempresa, int codprovision)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so the
            // nullable result only covers a JSON null body.
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/top1-dt?codempresa={codempresa}&codprovision={codprovision}").ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/provision/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosCriteri2Async(string criterio, int codempresa)
        {
            // A null criterio is sent as an empty parameter, so the route always receives the key.
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-criteri2?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina, int inicio)
        {
            // All four paging values are passed through unchanged; this method does not validate
            // them.
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}&inicio={inicio}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosGridAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosGridCtasAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-grid-ctas?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosGridCtasUsuarioAsync(string usuario, int codempresa)
        {
            // The user name is escaped because it is free text placed in the query string.
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-grid-ctas-usuario?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosGridUsuarioAsync(string usuario, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/obtener-todos-grid-usuario?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codprovision, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/provision/existe?codprovision={codprovision}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<AsientoProvisionResultDto> PreviewAsientoAsync(AsientoProvisionPreviewInputDto input)
        {
            // A null input is replaced by an empty DTO so a body is always posted; a null result
            // body becomes an empty result instead of null.
            using var resp = await _http.PostAsJsonAsync("api/provision/asiento-preview", input ?? new AsientoProvisionPreviewInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<AsientoProvisionResultDto>().ConfigureAwait(false) ?? new AsientoProvisionResultDto();
        }

        public async Task AgregarAsync(ProvisionDto input)
        {
            var r = await _http.PostAsJsonAsync("api/provision/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/provision/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<int> UltimoNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/provision/ultimo-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<ProvisionPosicionDto> ObtenerPosicionAsync(int codprovision, int codempresa, int registrospagina)
        {
            // ProvisionPosicionDto is read with GetFromJsonAsync, so a failing status throws
            // rather than returning a default.
            return await _http.GetFromJsonAsync<ProvisionPosicionDto>($"api/provision/obtener-posicion?codprovision={codprovision}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        }

        public async Task ModificarAsync(ProvisionDto input)
        {
            var r = await _http.PostAsJsonAsync("api/provision/modificar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task ModificarDatosFacturaAsync(ProvisionModificarDatosFacturaInputDto input)
        {
            var r = await _http.PostAsJsonAsync("api/provision/modificar-datos-factura", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task ModificarComentarioAsync(int codprovision, int codempresa, string descripcion)
        {
            // The description travels escaped in the query string, and the POST has no body.
            var r = await _http.PostAsync($"api/provision/modificar-comentario?codprovision={codprovision}&codempresa={codempresa}&descripcion={Uri.EscapeDataString(descripcion ?? "")}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<ProvisionCorregirDiarioResultDto> CorregirDiarioConNumeroNuevoAsync(ProvisionCorregirDiarioInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/provision/corregir-diario", input ?? new ProvisionCorregirDiarioInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ProvisionCorregirDiarioResultDto>().ConfigureAwait(false);
            return dto ?? new ProvisionCorregirDiarioResultDto { Error = "La API no devolvio el resultado de la correccion." };
        }

        public async Task EliminarAsync(int codprovision, int codempresa)
        {
            var r = await _http.PostAsync($"api/provision/eliminar?codprovision={codprovision}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<bool> ExisteRegProvisionAsync(string codproveedor, string documento, int codempresa)
        {
            // Both supplier code and document are escaped, and null values become empty
            // parameters.
            return await _http.GetFromJsonAsync<bool>($"api/provision/existe-reg-provision?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&documento={Uri.EscapeDataString(documento ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AnularProvisionAsync(int codprovision, int codempresa)
        {
            var r = await _http.PostAsync($"api/provision/anular?codprovision={codprovision}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task AnularProvisionReversarAsync(int codprovision, int codempresa)
        {
            var r = await _http.PostAsync($"api/provision/anular-reversar?codprovision={codprovision}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task ActualizarSaldoAsync(double saldo, int codprovision, int codempresa)
        {
            // Invariant culture keeps a point as the decimal separator: 1234.5 is sent as
            // "1234.5", not "1234,5" as in comma-decimal cultures.
            var saldoText = saldo.ToString(CultureInfo.InvariantCulture);
            var r = await _http.PostAsync($"api/provision/actualizar-saldo?saldo={saldoText}&codprovision={codprovision}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<string?> ObtenerRetencionAsync(string nroprovision, int codempresa)
        {
            return await _http.GetFromJsonAsync<string?>($"api/provision/obtener-retencion?nroprovision={Uri.EscapeDataString(nroprovision ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<string?> ObtenerCodProvisionAsync(string nroprovision, int codempresa)
        {
            return await _http.GetFromJsonAsync<string?>($"api/provision/obtener-cod-provision?nroprovision={Uri.EscapeDataString(nroprovision ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<ProvisionNcOrigenDto> ResolverOrigenNotaCreditoAsync(
            int codempresa,
            string? codproveedor,
            string? ruc,
            string? numDocModificado)
        {
            // Each optional text argument is sent, possibly empty, so the server always receives
            // all four parameters.
            return await _http.GetFromJsonAsync<ProvisionNcOrigenDto>(
                $"api/provision/resolver-origen-nc?codempresa={codempresa}" +
                $"&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}" +
                $"&ruc={Uri.EscapeDataString(ruc ?? "")}" +
                $"&numDocModificado={Uri.EscapeDataString(numDocModificado ?? "")}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> BuscarOrigenNotaCreditoAsync(string? criterio, string? codproveedor, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>(
                $"api/provision/buscar-origen-nc?criterio={Uri.EscapeDataString(criterio ?? "")}" +
                $"&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}" +
                $"&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<string?> ObtenerCtaAsync(string codproveedor, int codempresa)
        {
            return await _http.GetFromJsonAsync<string?>($"api/provision/obtener-cta?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> IniciaProvisionAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto?>($"api/provision/inicia-provision?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerParaCalculoPagoAsync(int[] codprovisiones, int codempresa)
        {
            // A null id array is posted as an empty JSON array, and the company goes in the query
            // string.
            var m = await _http.PostAsJsonAsync($"api/provision/obtener-para-calculo-pago?codempresa={codempresa}", codprovisiones ?? new int[0]).ConfigureAwait(false);
            m.EnsureSuccessStatusCode();
            return await m.Content.ReadFromJsonAsync<GalvefenTablaDto?>().ConfigureAwait(false);
        }

        public async Task<ProvisionPaginadoResultDto> ObtenerPaginadoAsync(ProvisionPaginadoInputDto input)
        {
            var m = await _http.PostAsJsonAsync("api/provision/obtener-paginado", input).ConfigureAwait(false);
            m.EnsureSuccessStatusCode();
            return await m.Content.ReadFromJsonAsync<ProvisionPaginadoResultDto>().ConfigureAwait(false);
        }

        public async Task<List<ProvAtomActivoDto>> ObtenerActivosAsync(int codprovision, int codempresa)
        {
            var r = await _http.GetAsync($"api/provision/activos?codprovision={codprovision}&codempresa={codempresa}").ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can enumerate without a null
            // check.
            return await r.Content.ReadFromJsonAsync<List<ProvAtomActivoDto>>().ConfigureAwait(false) ?? new List<ProvAtomActivoDto>();
        }

        public async Task<int> AsegurarSustentosActivoFijoAsync(int codempresa)
        {
            var r = await _http.PostAsync($"api/provision/asegurar-sustentos-activo-fijo?codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
            // The response body is read as a bare JSON integer.
            return await r.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// The plain save and the long-timeout save hit the same route and differ only in which
        /// HTTP client sends them.
        /// </summary>
        public Task<ProvisionAtomicoResultDto> GuardarProvisionAtomica(ProvisionAtomicoInputDto input) =>
            PostAtomicoProvision("api/provision/guardar-atomico", input, _http);
        public Task<ProvisionAtomicoResultDto> GuardarProvisionAtomicaConTimeoutLargo(ProvisionAtomicoInputDto input) =>
            PostAtomicoProvision("api/provision/guardar-atomico", input, _guardarAtomicoHttp);
        public Task<ProvisionAtomicoResultDto> EliminarProvisionAtomica(ProvisionAtomicoInputDto input) =>
            PostAtomicoProvision("api/provision/eliminar-atomico", input, _http);
        public Task<ProvisionAtomicoResultDto> CambiarEstadoProvisionAtomica(ProvisionAtomicoInputDto input) =>
            PostAtomicoProvision("api/provision/cambiar-estado-atomico", input, _http);

        /// <summary>
        /// Posts a correction through the same durable path, but the key lives on both the wrapper
        /// and its nested provision, the long-running client is used, and the raw reply body is
        /// captured to recover the correction-specific field.
        /// </summary>
        public async Task<ProvisionCorregirAtomicoResultDto> CorregirProvisionAtomica(
            ProvisionCorregirAtomicoInputDto input)
        {
            // Null wrapper or nested provision is replaced so the key setters below never
            // dereference null.
            input ??= new ProvisionCorregirAtomicoInputDto();
            input.Provision ??= new ProvisionAtomicoInputDto();
            string? responseBody = null;
            var resultado = await PostAtomicoProvisionCore(
                "api/provision/corregir-atomico",
                () => input.IdempotencyKey,
                clave =>
                {
                    // Both keys are kept equal, so the blanked hash and the stored payload treat
                    // the wrapper and the nested provision alike.
                    input.IdempotencyKey = clave;
                    input.Provision.IdempotencyKey = clave;
                },
                () => JsonSerializer.Serialize(input, JsonOptions),
                _guardarAtomicoHttp,
                body => responseBody = body).ConfigureAwait(false);
            // The base result is copied into the correction DTO by a JSON round trip, carrying
            // every property whose JSON name matches.
            var dto = JsonSerializer.Deserialize<ProvisionCorregirAtomicoResultDto>(
                JsonSerializer.Serialize(resultado ?? new ProvisionAtomicoResultDto(), JsonOptions),
                JsonOptions) ?? new ProvisionCorregirAtomicoResultDto();
            // The body comes from the fresh response or from a replayed confirmed response, so
            // CorreccionRetencion is recovered in both cases.
            if (!string.IsNullOrWhiteSpace(responseBody))
            {
                try
                {
                    // Only CorreccionRetencion is taken from the raw body; the other fields keep
                    // the values already classified by the core method.
                    dto.CorreccionRetencion = JsonSerializer.Deserialize<ProvisionCorregirAtomicoResultDto>(
                        responseBody!,
                        JsonOptions)?.CorreccionRetencion;
                }
                catch (JsonException) { }
            }
            return dto;
        }

        /// <summary>
        /// Marks a stored operation as applied through the store. Any exception from the store is
        /// reported as false, so callers only see success or no success.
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
        /// Adapts a plain atomic input to the core method. Its IdempotencyKey is read and written
        /// in place, so after the call the caller's object holds the operation id.
        /// </summary>
        private Task<ProvisionAtomicoResultDto> PostAtomicoProvision(
            string url,
            ProvisionAtomicoInputDto input,
            System.Net.Http.HttpClient http)
        {
            input ??= new ProvisionAtomicoInputDto();
            return PostAtomicoProvisionCore(
                url,
                () => input.IdempotencyKey,
                clave => input.IdempotencyKey = clave,
                () => JsonSerializer.Serialize(input, JsonOptions),
                http);
        }

        /// <summary>
        /// Runs one durable atomic POST. The store decides the operation and the exact payload, and
        /// the response is interpreted into a result that never throws. Callers learn whether to
        /// retry from Retryable and must reuse the returned IdempotencyKey.
        /// </summary>
        private async Task<ProvisionAtomicoResultDto> PostAtomicoProvisionCore(
            string url,
            Func<string?> leerClave,
            Action<string> fijarClave,
            Func<string> serializar,
            System.Net.Http.HttpClient http,
            Action<string>? alRecibirCuerpo = null)
        {
            DurableHttpOperation? operation = null;
            try
            {
                // The key is blanked while serializing so the hash depends only on the business
                // content: the same input with key "a" or "b" hashes the same.
                var claveOriginal = leerClave() ?? "";
                fijarClave("");
                string payload;
                // The finally restores the caller's key even when serialization throws, so a
                // failure here does not leave the input with an empty key.
                try { payload = serializar(); }
                finally { fijarClave(claveOriginal); }
                // The factory receives the key the store chooses and embeds it in the JSON, so a
                // new operation's stored payload already carries its own id.
                operation = _durableOperations.GetOrCreate(
                    "POST",
                    url,
                    DurableHttpOperationStore.ComputePayloadHash(payload),
                    claveOriginal,
                    key =>
                    {
                        // La clave estable entra en el JSON, no solo cabecera.
                        fijarClave(key);
                        return serializar();
                    });
                // Whatever key the store returned is written back to the input, including for a
                // reused operation whose factory never ran.
                fijarClave(operation.OperationId);
                // A replay needs all of: Confirmed state, a non-blank stored body, valid JSON and
                // Success true. Otherwise the code falls through and sends again.
                if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    try
                    {
                        var confirmed = JsonSerializer.Deserialize<ProvisionAtomicoResultDto>(
                            operation.ConfirmedResponse!, JsonOptions);
                        if (confirmed?.Success == true)
                        {
                            alRecibirCuerpo?.Invoke(operation.ConfirmedResponse!);
                            confirmed.IdempotencyKey = operation.OperationId;
                            return confirmed;
                        }
                    }
                    catch (JsonException) { }
                }
                // The attempt is registered before sending, so it is counted even if the send then
                // throws.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // The route and body come from the stored operation, not from a fresh
                // serialization, so every retry sends the same bytes that were hashed.
                using var request = new System.Net.Http.HttpRequestMessage(
                    System.Net.Http.HttpMethod.Post,
                    operation.Route)
                {
                    Content = new System.Net.Http.StringContent(
                        operation.PayloadJson,
                        System.Text.Encoding.UTF8,
                        "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var resp = await http.SendAsync(request).ConfigureAwait(false);
                // The body is read as text once, so the same string can be parsed, passed to the
                // callback and stored.
                var body = resp.Content == null
                    ? string.Empty
                    : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                var dto = InterpretarRespuestaAtomica(resp, body);
                // The callback receives every body, including error replies, not only successful
                // ones.
                alRecibirCuerpo?.Invoke(body);
                var statusCode = (int)resp.StatusCode;
                var resultadoIncierto = dto == null ||
                    ProvisionAtomicoOperacionIdempotente.Clasificar(dto) ==
                        EstadoResultadoProvisionAtomica.TransporteIncierto;
                // A response is retryable if the server sends X-Idempotency-Retryable: true in any
                // case, or gets 401, 408, 425 or 429, or a 5xx with an uncertain result. For
                // example, a 429 is retryable whatever its body, while a 400 without that header
                // is not.
                var reintentable = (resp.Headers.TryGetValues(
                        "X-Idempotency-Retryable", out var retryableHeaders)
                    && retryableHeaders.Any(value => string.Equals(
                        value,
                        "true",
                        StringComparison.OrdinalIgnoreCase)))
                    || (statusCode >= 500 && resultadoIncierto)
                    || statusCode == 401
                    || statusCode == 408
                    || statusCode == 425
                    || statusCode == 429
                    || (resp.IsSuccessStatusCode && dto == null);
                var confirmado = resp.IsSuccessStatusCode && dto?.Success == true;
                // The status, content type, raw body and both flags are stored so a later call can
                // replay or reclassify this outcome.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    resp.Content?.Headers?.ContentType?.ToString(),
                    body,
                    confirmado,
                    reintentable);
                // Fallback for a response that produced no result object, so callers never receive
                // null.
                dto ??= CrearRespuestaIncierta(
                    "Respuesta sin contrato.",
                    "http_response_sin_contrato");
                // The returned key is always the operation id, which is what a retry must send to
                // reach the same stored operation.
                dto.IdempotencyKey = operation.OperationId;
                dto.RetryAfterSeconds = ObtenerRetryAfterSeconds(resp);
                // Local rules can only raise Retryable; a retryable flag already parsed from the
                // server's problem body is never cleared here.
                if (reintentable) dto.Retryable = true;
                return dto;
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // Transport failures are recorded against the operation only when it was already
                // created.
                RegistrarFalloTransporte(operation, ex.Message);
                var resultado = CrearRespuestaIncierta($"Error de red: {ex.Message}", "network_error");
                resultado.IdempotencyKey = operation?.OperationId ?? leerClave();
                resultado.Retryable = true;
                return resultado;
            }
            catch (TaskCanceledException ex)
            {
                RegistrarFalloTransporte(operation, ex.Message);
                // HttpClient timeouts surface as TaskCanceledException, so they are labelled as
                // timeouts and marked retryable.
                var resultado = CrearRespuestaIncierta($"Timeout: {ex.Message}", "http_timeout");
                resultado.IdempotencyKey = operation?.OperationId ?? leerClave();
                resultado.Retryable = true;
                return resultado;
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown by the store, is returned as an
                // uncertain retryable result and is not recorded in the store.
                var resultado = CrearRespuestaIncierta($"Operacion durable: {ex.Message}", "client_unexpected");
                resultado.IdempotencyKey = operation?.OperationId ?? leerClave();
                resultado.Retryable = true;
                return resultado;
            }
        }

        /// <summary>
        /// Converts Retry-After into whole seconds. A delta is used as is, an absolute date is
        /// measured from now, a past or zero delay gives 0, and a fraction rounds up: 1.2 s gives
        /// 2. Huge values clamp to int.MaxValue.
        /// </summary>
        private static int? ObtenerRetryAfterSeconds(System.Net.Http.HttpResponseMessage response)
        {
            if (response == null || response.Headers == null)
                return null;
            var retryAfter = response.Headers.RetryAfter;
            if (retryAfter == null)
                return null;
            TimeSpan delay;
            if (retryAfter.Delta != null)
                delay = retryAfter.Delta.Value;
            else if (retryAfter.Date != null)
                delay = retryAfter.Date.Value.UtcDateTime - DateTime.UtcNow;
            else
                return null;
            if (delay <= TimeSpan.Zero)
                return 0;
            var seconds = Math.Ceiling(delay.TotalSeconds);
            return seconds >= int.MaxValue ? int.MaxValue : (int)seconds;
        }

        /// <summary>
        /// Store errors while recording a transport failure are swallowed, so the caller still gets
        /// the network or timeout result.
        /// </summary>
        private void RegistrarFalloTransporte(DurableHttpOperation? operation, string error)
        {
            if (operation == null)
                return;
            try { _durableOperations.RecordTransportFailure(operation.OperationId, error); }
            catch { }
        }

        /// <summary>
        /// Turns the raw body into a result. A blank body and invalid JSON become uncertain results
        /// with distinct steps, and anything parseable goes to the root check.
        /// </summary>
        private static ProvisionAtomicoResultDto? InterpretarRespuestaAtomica(
            System.Net.Http.HttpResponseMessage response,
            string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return RespuestaHttpIncierta(response, "http_response_sin_body");

            try
            {
                using var json = JsonDocument.Parse(body);
                return InterpretarRaizAtomica(response, body, json.RootElement);
            }
            catch (JsonException)
            {
                return RespuestaHttpIncierta(response, "http_response_json_invalido");
            }
        }

        /// <summary>
        /// A non-object root such as an array or string has no contract. A root with a success
        /// property in any casing is a result; anything else is treated as a problem document.
        /// </summary>
        private static ProvisionAtomicoResultDto? InterpretarRaizAtomica(
            System.Net.Http.HttpResponseMessage response,
            string body,
            JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
                return RespuestaHttpIncierta(response, "http_response_sin_contrato");

            if (TryGetProperty(root, nameof(ProvisionAtomicoResultDto.Success), out var success))
                return DeserializarResultadoAtomico(response, body, success);

            return InterpretarProblemaIdempotencia(response, root);
        }

        private static ProvisionAtomicoResultDto? DeserializarResultadoAtomico(
            System.Net.Http.HttpResponseMessage response,
            string body,
            JsonElement success)
        {
            // Success must be a JSON boolean; "success":"true" as a string is treated as no
            // contract.
            if (success.ValueKind is not JsonValueKind.True and not JsonValueKind.False)
                return RespuestaHttpIncierta(response, "http_response_sin_contrato");

            try
            {
                var result = JsonSerializer.Deserialize<ProvisionAtomicoResultDto>(body, JsonOptions);
                if (result == null)
                    return RespuestaHttpIncierta(response, "http_response_sin_contrato");

                // A reported success without a positive provision id is downgraded to uncertain,
                // so it can never be recorded as confirmed.
                if (result.Success && result.Codprovision <= 0)
                {
                    return RespuestaHttpIncierta(
                        response,
                        "http_response_sin_contrato",
                        "El servidor indico exito sin identificar la provision.");
                }

                // A failure counts as a definite rejection only with an error, code or failed
                // step; a bare {"success":false} becomes uncertain.
                if (!result.Success && !TieneEvidenciaDeRechazo(result))
                {
                    return RespuestaHttpIncierta(
                        response,
                        "http_response_sin_contrato",
                        "El servidor rechazo la provision sin detalle contractual.");
                }

                return result;
            }
            catch (JsonException)
            {
                // Reached when the body parsed as JSON but a property did not match the DTO's
                // types.
                return RespuestaHttpIncierta(response, "http_response_json_invalido");
            }
        }

        /// <summary>
        /// Any one non-blank field among Error, Code and PasoQueFallo is enough evidence.
        /// </summary>
        private static bool TieneEvidenciaDeRechazo(ProvisionAtomicoResultDto result) =>
            !string.IsNullOrWhiteSpace(result.Error) ||
            !string.IsNullOrWhiteSpace(result.Code) ||
            !string.IsNullOrWhiteSpace(result.PasoQueFallo);

        /// <summary>
        /// Reads a problem document. The code comes from "code", and the message from "detail" or,
        /// when that is blank, "title". Known idempotency codes become definite failures, and any
        /// other code becomes uncertain with the detail as its message.
        /// </summary>
        private static ProvisionAtomicoResultDto? InterpretarProblemaIdempotencia(
            System.Net.Http.HttpResponseMessage response,
            JsonElement root)
        {
            var code = LeerString(root, nameof(ProvisionAtomicoResultDto.Code));
            var detail = LeerString(root, "detail");
            if (string.IsNullOrWhiteSpace(detail))
                detail = LeerString(root, "title");

            if (EsConflictoIdempotencia(code))
                return CrearProblemaIdempotencia(code, detail, "idempotency_conflict", root);
            if (EsRechazoIdempotencia(code))
                return CrearProblemaIdempotencia(code, detail, "idempotency_rejection", root);
            return RespuestaHttpIncierta(response, "http_response_sin_contrato", detail);
        }

        /// <summary>
        /// Retryable here is true only when the body has a literal JSON true under "retryable".
        /// </summary>
        private static ProvisionAtomicoResultDto CrearProblemaIdempotencia(
            string code,
            string detail,
            string step,
            JsonElement root) =>
            new()
            {
                Success = false,
                Code = code,
                Error = detail,
                PasoQueFallo = step,
                TraceId = LeerString(root, "traceId"),
                Retryable = LeerBool(root, "retryable")
            };

        /// <summary>
        /// Codes are compared without case; LeerString never returns null, so a missing code simply
        /// matches nothing.
        /// </summary>
        private static bool EsConflictoIdempotencia(string code) =>
            string.Equals(code, "IDEMPOTENCY_OUTCOME_UNKNOWN", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(code, "IDEMPOTENCY_KEY_PAYLOAD_MISMATCH", StringComparison.OrdinalIgnoreCase);

        private static bool EsRechazoIdempotencia(string code) =>
            string.Equals(code, "IDEMPOTENCY_KEY_REQUIRED", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(code, "IDEMPOTENCY_BODY_TOO_LARGE", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(code, "IDEMPOTENCY_HEADER_BODY_MISMATCH", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(code, "IDEMPOTENCY_KEY_INVALID", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Matches names without case, which JsonElement.TryGetProperty does not, and returns the
        /// first match. Callers must pass an object, since EnumerateObject throws on other kinds.
        /// </summary>
        private static bool TryGetProperty(JsonElement root, string name, out JsonElement value)
        {
            foreach (var property in root.EnumerateObject())
            {
                if (property.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    value = property.Value;
                    return true;
                }
            }

            value = default;
            return false;
        }

        private static string LeerString(JsonElement root, string name)
        {
            // A missing property or a non-string value such as 42 yields an empty string.
            if (!TryGetProperty(root, name, out var value) || value.ValueKind != JsonValueKind.String)
                return string.Empty;

            return value.GetString() ?? string.Empty;
        }

        /// <summary>
        /// False when the property is missing, false, or the string "true".
        /// </summary>
        private static bool LeerBool(JsonElement root, string name) =>
            TryGetProperty(root, name, out var value) && value.ValueKind == JsonValueKind.True;

        private static ProvisionAtomicoResultDto RespuestaHttpIncierta(
            System.Net.Http.HttpResponseMessage response,
            string paso,
            string? detalle = null)
        {
            // The message is chosen in order: the given detail, then the HTTP reason phrase, then
            // "SIN_RESPUESTA".
            var mensaje = detalle;
            if (string.IsNullOrWhiteSpace(mensaje))
                mensaje = response.ReasonPhrase;
            if (string.IsNullOrWhiteSpace(mensaje))
                mensaje = "SIN_RESPUESTA";

            return CrearRespuestaIncierta(mensaje, paso);
        }

        /// <summary>
        /// Builds a failure with only Error and PasoQueFallo set; Code stays unset.
        /// </summary>
        private static ProvisionAtomicoResultDto CrearRespuestaIncierta(
            string mensaje,
            string paso) =>
            new()
            {
                Success = false,
                Error = mensaje,
                PasoQueFallo = paso
            };

        /// <summary>
        /// These options serialize the payload that is hashed, so changing them changes every
        /// payload hash the store compares.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true
        };
    }
}
