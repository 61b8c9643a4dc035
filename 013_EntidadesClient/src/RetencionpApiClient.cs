/*
 * Acts as an HTTP client for the `api/retencionp` endpoints and exposes them through
 * `IRetencionpService`. Most methods send one GET or POST with the arguments in the query string
 * or as a JSON body. They throw when the status is not 2xx, and they replace a JSON null result
 * with an empty DTO or an empty string. The save, change-state and void-unauthorized operations
 * take a durable path instead. It hashes the payload without its key, gets or creates a stored
 * operation, and returns a confirmed cached success without sending again. Otherwise it sends with
 * the operation id over the atomic client and records the response, and it returns failures as
 * result objects instead of throwing. `TryObtenerOperacionDurablePendiente` finds a stored save
 * for resuming, and `ConfirmarAplicacionDurable` marks one as applied.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Proxy HTTP que implementa IRetencionpService.
    /// </summary>
    public class RetencionpApiClient : IRetencionpService
    {
        /// <summary>
        /// Client for every lookup and plain CRUD call; those methods let its exceptions reach the
        /// caller.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client for the durable sends in `GuardarAtomicoAsync` and `EnviarAnulacionDurableAsync`;
        /// the single-client constructors make it the same instance as `_http`.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Operation store shared by the durable save and void flows, the pending-operation search
        /// and `ConfirmarAplicacionDurable`, so all of them see the same records.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Built over `_durableOperations`, so the corrective atomic post records into the same
        /// store as the inline durable flows.
        /// </summary>
        private readonly DurableHttpPostClient _durable;
        /// <summary>
        /// Web defaults give camelCase property names and case-insensitive reading. Stored
        /// payloads, hashes and cached responses must all use these same options, or equal inputs
        /// would hash differently.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// Uses `HttpFactory.Instance` for ordinary calls, `HttpFactory.LongInstance` for the
        /// durable sends, and a new operation store.
        /// </summary>
        public RetencionpApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Sends ordinary and durable calls through the one given client.
        /// </summary>
        public RetencionpApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        public RetencionpApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// Each argument is required; null throws here, so later methods never check the fields
        /// again.
        /// </summary>
        public RetencionpApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
            _durable = new DurableHttpPostClient(_durableOperations);
        }

        // ── Lookups ──────────────────────────────────────────
        public async Task<RetencionpDto> Top1ByCodRetencion(int codRetencion, int codempresa)
        {
            // Every lookup follows this pattern: GET with query arguments, then
            // `EnsureSuccessStatusCode` throws `HttpRequestException` on any non-2xx status before
            // the body is read.
            using var resp = await _http.GetAsync($"api/retencionp/top1-by-cod-retencion?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null gives back an empty DTO instead of null, so callers can read
            // properties without checking.
            return await resp.Content.ReadFromJsonAsync<RetencionpDto>().ConfigureAwait(false) ?? new RetencionpDto();
        }

        public async Task<RetencionpDto> Top1ByNrodocCompra(string nrodoccompra, int codempresa)
        {
            // A null text argument is sent as an empty value, and escaping keeps characters such
            // as `&` or spaces from breaking the query string.
            using var resp = await _http.GetAsync($"api/retencionp/top1-by-nrodoc-compra?nrodoccompra={Uri.EscapeDataString(nrodoccompra ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpDto>().ConfigureAwait(false) ?? new RetencionpDto();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The result is a value type, so there is no empty fallback here; a 2xx body that is
            // not a number throws from the JSON reader.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<RetencionpTablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        public async Task<RetencionpTablaDto> Top1(int retencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/top1?retencion={retencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        public async Task<RetencionpTablaDto> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        public async Task<RetencionpTablaDto> ListadoRetenciones(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/listado-retenciones?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        public async Task<RetencionpTablaDto> ObtenerTodosPaginado(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        public async Task<RetencionpPaginadoResultDto> ObtenerTodosPaginadoBusqueda(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Both text filters are escaped separately. The page number and page size are sent
            // exactly as given, with no range check on this side.
            var url = $"api/retencionp/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&strsql2={Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpPaginadoResultDto>().ConfigureAwait(false) ?? new RetencionpPaginadoResultDto();
        }

        public async Task<bool> ExisteReg(int codRetencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/existe-reg?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The answer depends only on the JSON boolean in the body, and a non-2xx status throws
            // instead of returning false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegSer(string serie, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/existe-reg-ser?serie={Uri.EscapeDataString(serie ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCommp(string nrodoccompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/existe-reg-commp?nrodoccompra={Uri.EscapeDataString(nrodoccompra ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegPagoRelacionado(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/existe-reg-pago-relacionado?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegRetencion(string retencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/existe-reg-retencion?retencion={Uri.EscapeDataString(retencion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegRetencionExcepto(string retencion, int codempresa, int excepto)
        {
            using var resp = await _http.GetAsync($"api/retencionp/existe-reg-retencion-excepto?retencion={Uri.EscapeDataString(retencion ?? "")}&codempresa={codempresa}&excepto={excepto}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumero(string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-numero?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerTipoCorrelativo(string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-tipo-correlativo?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null string becomes an empty string, so callers never receive null from these
            // text lookups.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<string> Obtenerultimonumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-ultimo-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<string> ObtenerCorreoCliente(int codRetencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-correo-cliente?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<RetencionpPosicionDto> ObtenerPosicion(int codfactura, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/retencionp/obtener-posicion?codfactura={codfactura}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The position DTO falls back to an empty instance on a JSON null body, like the other
            // object lookups.
            return await resp.Content.ReadFromJsonAsync<RetencionpPosicionDto>().ConfigureAwait(false) ?? new RetencionpPosicionDto();
        }

        public async Task<RetencionpTablaDto> InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/info-serie-tipo-facturacion?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        public async Task<RetencionpTablaDto> InfoSerie_TipoFacturacionTEMPORAL(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp/info-serie-tipo-facturacion-temporal?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionpTablaDto>().ConfigureAwait(false) ?? new RetencionpTablaDto();
        }

        // ── CRUD ─────────────────────────────────────────────
        public async Task Agregar(RetencionpAgregarInputDto input)
        {
            // A null input is replaced with an empty DTO, so the server always receives a JSON
            // object and never the literal null.
            using var resp = await _http.PostAsJsonAsync("api/retencionp/agregar", input ?? new RetencionpAgregarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RetencionpModificarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/retencionp/modificar", input ?? new RetencionpModificarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarNroDoc(int codRetencion, int codempresa, string nrodoc)
        {
            // Sends no body at all. Every argument travels in the query string, and the text
            // argument is escaped.
            using var resp = await _http.PostAsync($"api/retencionp/modificar-nro-doc?codRetencion={codRetencion}&codempresa={codempresa}&nrodoc={Uri.EscapeDataString(nrodoc ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaClaveAcceso(int codRetencion, int codempresa, string nroautorizacion)
        {
            using var resp = await _http.PostAsync($"api/retencionp/actualiza-clave-acceso?codRetencion={codRetencion}&codempresa={codempresa}&nroautorizacion={Uri.EscapeDataString(nroautorizacion ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codRetencion, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/eliminar?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRIByClave(string status, string clave, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/actualizar-status-sri-by-clave?status={Uri.EscapeDataString(status ?? "")}&clave={Uri.EscapeDataString(clave ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRIByCodRetencion(string status, int codRetencion, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/actualizar-status-sri-by-cod-retencion?status={Uri.EscapeDataString(status ?? "")}&codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarProvision(int esProvision, int codRetencion, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/actualizar-provision?esProvision={esProvision}&codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarRetencion(RetencionpActualizarRetencionInputDto input)
        {
            // Same pattern as `Agregar`: a JSON body, with an empty DTO when the input is null,
            // and success judged only by the status code.
            using var resp = await _http.PostAsJsonAsync("api/retencionp/actualizar-retencion", input ?? new RetencionpActualizarRetencionInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task CorregirRetencion(RetencionpCorregirInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/retencionp/corregir-retencion", input ?? new RetencionpCorregirInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Unlike the other state changes, this one goes through the durable idempotent flow and
        /// returns a result object instead of throwing on failure.
        /// </summary>
        public Task<RetencionpCambiarEstadoResultDto> CambiarEstadoRetencionAtomica(RetencionpCambiarEstadoInputDto input)
        {
            return EnviarAnulacionDurableAsync("api/retencionp/cambiar-estado-atomico", input);
        }

        public async Task AnularRislrcp(int codRetencion, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/anular-rislrcp?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularRislrcp_Revertir(int codRetencion, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/anular-rislrcp-revertir?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task RetencionAnulada(int codretencion, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/retencionp/retencion-anulada?codretencion={codretencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns a result object in every path instead of throwing on HTTP failure. A parsed
        /// contract is returned when usable; otherwise a synthetic failure is built from the
        /// status, trace header and body.
        /// </summary>
        public async Task<RetencionpPrevalidarDiferenciaResultDto> PrevalidarDiferenciaAsync(
            RetencionpPrevalidarDiferenciaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/retencionp/prevalidar-diferencia", input ?? new RetencionpPrevalidarDiferenciaInputDto()).ConfigureAwait(false);
            // The numeric status is captured once and used both to pick the parse branch and in
            // the fallback message.
            var estado = (int)resp.StatusCode;
            // Un 409/422 puede traer el contrato estructurado: devolverlo para que la UI
            // muestre las acciones accionables (Autorizar sobrepago especial, prevalidar
            // sobre saldo, corregir datos) en vez de un error crudo.
            if (resp.IsSuccessStatusCode || estado == 409 || estado == 422)
            {
                // A 409 or 422 body may not be JSON. A parse failure leaves this null and falls
                // through to the generic failure instead of throwing.
                RetencionpPrevalidarDiferenciaResultDto parsed = null;
                try
                {
                    parsed = await resp.Content.ReadFromJsonAsync<RetencionpPrevalidarDiferenciaResultDto>().ConfigureAwait(false);
                }
                catch (JsonException)
                {
                    parsed = null;
                }

                // A body is accepted if it reports success or names a failure code. For example,
                // 422 with `{"success":false,"code":"X"}` is returned as is, while 409 with
                // `{"success":false}` and no code falls through.
                if (parsed != null && (parsed.Success || !string.IsNullOrWhiteSpace(parsed.Code)))
                {
                    return parsed;
                }
            }

            string traceId = "";
            // Only the first `X-Trace-Id` value is kept; if the header is missing, the trace id
            // stays empty and is left out of the message.
            if (resp.Headers.TryGetValues("X-Trace-Id", out var tids))
            {
                foreach (var t in tids) { traceId = t; break; }
            }

            string body = "";
            try
            {
                // Any error while reading the body is swallowed, so building the fallback result
                // cannot itself throw.
                body = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch { body = ""; }
            // Caps the detail at 300 characters; a 1,000-character error page contributes only its
            // first 300.
            if (body.Length > 300) body = body.Substring(0, 300);

            // The fixed code lets the UI tell that no prevalidation answer was obtained. The
            // message carries the status, plus the trace id and detail only when they are
            // non-empty.
            return new RetencionpPrevalidarDiferenciaResultDto
            {
                Success = false,
                Code = "RETENCIONP_PREVALIDACION_SIN_RESPUESTA",
                TraceId = traceId,
                Error = "El servidor no pudo prevalidar la retencion (HTTP " + estado + ")." +
                        (string.IsNullOrWhiteSpace(traceId) ? "" : " TraceId: " + traceId + ".") +
                        (string.IsNullOrWhiteSpace(body) ? "" : " Detalle: " + body)
            };
        }

        /// <summary>
        /// Durable, idempotent save. It serializes the input without its key to get a content hash,
        /// gets or creates a stored operation, and returns a cached confirmed success if one
        /// exists. Otherwise it registers an attempt and sends the stored payload with the
        /// operation id, then records status and body with accepted and unknown flags. Errors
        /// become result objects.
        /// </summary>
        public async Task<RetencionpAtomicoResultDto> GuardarAtomicoAsync(RetencionpAtomicoInputDto input)
        {
            input = input ?? new RetencionpAtomicoInputDto();
            DurableHttpOperation operation = null;
            try
            {
                // The caller's key is set aside and blanked before hashing, so the same retention
                // content hashes equally whatever key it carries.
                var originalKey = input.IdempotencyKey ?? "";
                input.IdempotencyKey = "";
                string basePayload;
                try
                {
                    basePayload = JsonSerializer.Serialize(input, DurableJsonOptions);
                }
                finally
                {
                    // Restored in `finally`, so a serialization exception still leaves the
                    // caller's object as it was.
                    input.IdempotencyKey = originalKey;
                }

                // The store receives the method, route, content hash, caller key and a factory.
                // Given a key, the factory writes it into the input and serializes the body with
                // the same JSON options.
                operation = _durableOperations.GetOrCreate(
                    "POST",
                    "api/retencionp/atomico",
                    DurableHttpOperationStore.ComputePayloadHash(basePayload),
                    originalKey,
                    key =>
                    {
                        input.IdempotencyKey = key;
                        return JsonSerializer.Serialize(input, DurableJsonOptions);
                    });
                // From here the caller's object holds the operation id, so a later retry with the
                // same object presents the same key.
                input.IdempotencyKey = operation.OperationId;

                // A confirmed operation with a stored response may be answered without a network
                // call; a blank stored response falls through to a new send.
                if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    try
                    {
                        var cached = JsonSerializer.Deserialize<RetencionpAtomicoResultDto>(
                            operation.ConfirmedResponse,
                            DurableJsonOptions);
                        // Only a cached success short-circuits. A cached failure, or a response
                        // that does not parse, leads to sending again under the same operation id.
                        if (cached?.Success == true)
                        {
                            cached.IdempotencyKey = operation.OperationId;
                            return cached;
                        }
                    }
                    catch (JsonException)
                    {
                        // Se reenvia solo si todavia no tenemos una respuesta valida. El servidor
                        // recupera o reclama el resultado por IdempotencyKey.
                    }
                }

                // The attempt is registered before sending, so a crash during the request still
                // leaves a trace of the try in the store.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // The body is the stored payload, not a new serialization of the input, so every
                // retry of one operation sends the same bytes.
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // The body is read as raw text instead of parsed directly, so it can be persisted
                // even when it is not valid JSON.
                var responseBody = response.Content == null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                RetencionpAtomicoResultDto parsed = null;
                if (!string.IsNullOrWhiteSpace(responseBody))
                {
                    try
                    {
                        parsed = JsonSerializer.Deserialize<RetencionpAtomicoResultDto>(responseBody, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        // El cuerpo crudo queda persistido junto con el codigo HTTP.
                    }
                }

                var statusCode = (int)response.StatusCode;
                // The server can mark any response as retryable. Only a header value equal to
                // `true`, ignoring case, counts, and a missing header means not retryable.
                response.Headers.TryGetValues("X-Idempotency-Retryable", out var retryableValues);
                var retryable = retryableValues?.Any(value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)) == true;
                // Accepted requires both a 2xx status and `Success` true in the parsed body; a 200
                // whose body reports failure is not accepted.
                var accepted = response.IsSuccessStatusCode && parsed?.Success == true;
                // Unknown means the server may or may not have applied the operation. For example,
                // 503 gives true, 200 with an empty or unreadable body gives true, and 400 with a
                // parsed failure contract and no retryable header gives false.
                var unknownResult = retryable ||
                    statusCode >= 500 ||
                    statusCode == 401 ||
                    statusCode == 408 ||
                    statusCode == 425 ||
                    statusCode == 429 ||
                    (response.IsSuccessStatusCode && parsed == null);
                // Records status, content type, raw body and both flags under the operation id
                // before any result is returned to the caller.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    responseBody,
                    accepted,
                    unknownResult);

                // When no contract could be read, this failure records the status and reason
                // phrase and copies the unknown flag into `Retryable`. For example, 502 gives the
                // code `HTTP_502`.
                if (parsed == null)
                {
                    parsed = new RetencionpAtomicoResultDto
                    {
                        Success = false,
                        Code = "HTTP_" + statusCode,
                        Error = "HTTP " + statusCode + ": " + response.ReasonPhrase,
                        PasoQueFallo = "http_response_sin_contrato",
                        Retryable = unknownResult
                    };
                }

                // The returned result always carries the operation id. An unknown outcome forces
                // `Retryable` to true, even if the server's own contract said false.
                parsed.IdempotencyKey = operation.OperationId;
                if (unknownResult) parsed.Retryable = true;
                return parsed;
            }
            catch (HttpRequestException ex)
            {
                // Transport failures are recorded against the operation when one exists and
                // returned as retryable. If the store call itself failed, the operation is null
                // and the input's key is used.
                RegistrarFalloTransporte(operation, ex.Message);
                return CrearFalloDurable(operation?.OperationId ?? input.IdempotencyKey, "NETWORK_ERROR", "Error de red: " + ex.Message, "network_error");
            }
            catch (TaskCanceledException ex)
            {
                RegistrarFalloTransporte(operation, ex.Message);
                return CrearFalloDurable(operation?.OperationId ?? input.IdempotencyKey, "HTTP_TIMEOUT", "Timeout: " + ex.Message, "http_timeout");
            }
            catch (InvalidOperationException ex)
            {
                // Reported as non-retryable key reuse, and no transport failure is recorded
                // because the request was never in flight.
                return new RetencionpAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = operation?.OperationId ?? input.IdempotencyKey ?? "",
                    Code = "CLIENT_IDEMPOTENCY_KEY_REUSE",
                    Error = ex.Message,
                    PasoQueFallo = "client_idempotency_validation",
                    Retryable = false
                };
            }
            catch (Exception ex)
            {
                // Any other error, such as a store failure after sending, is recorded if possible
                // and returned as retryable.
                RegistrarFalloTransporte(operation, ex.Message);
                return CrearFalloDurable(operation?.OperationId ?? input.IdempotencyKey, "CLIENT_DURABLE_ERROR", "Operacion durable: " + ex.Message, "client_durable_error");
            }
        }

        /// <summary>
        /// Turns any exception from `MarkApplied` into false, so a store error never interrupts the
        /// caller after a save has completed.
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

        public Task<RetencionpCambiarEstadoResultDto> AnularRetencionNoAutorizadaAtomicaAsync(RetencionpCambiarEstadoInputDto input)
        {
            return EnviarAnulacionDurableAsync("api/retencionp/anular-no-autorizada-atomico", input);
        }

        /// <summary>
        /// Shared durable flow for both state-change routes, the same sequence as
        /// `GuardarAtomicoAsync`. It differs in two ways: a parsed body with no success, code or
        /// error is treated as unreadable, and the fallback includes the raw body.
        /// </summary>
        private async Task<RetencionpCambiarEstadoResultDto> EnviarAnulacionDurableAsync(string route, RetencionpCambiarEstadoInputDto input)
        {
            input = input ?? new RetencionpCambiarEstadoInputDto();
            DurableHttpOperation operation = null;
            try
            {
                var originalKey = input.IdempotencyKey ?? "";
                input.IdempotencyKey = "";
                string basePayload;
                try
                {
                    basePayload = JsonSerializer.Serialize(input, DurableJsonOptions);
                }
                finally
                {
                    input.IdempotencyKey = originalKey;
                }

                operation = _durableOperations.GetOrCreate(
                    "POST",
                    route,
                    DurableHttpOperationStore.ComputePayloadHash(basePayload),
                    originalKey,
                    key =>
                    {
                        input.IdempotencyKey = key;
                        return JsonSerializer.Serialize(input, DurableJsonOptions);
                    });
                input.IdempotencyKey = operation.OperationId;

                // A cached success is returned without sending; anything else leads to resending
                // under the same operation id, with that id in both the header call and the stored
                // body.
                if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    try
                    {
                        var cached = JsonSerializer.Deserialize<RetencionpCambiarEstadoResultDto>(operation.ConfirmedResponse, DurableJsonOptions);
                        if (cached?.Success == true)
                        {
                            cached.IdempotencyKey = operation.OperationId;
                            return cached;
                        }
                    }
                    catch (JsonException)
                    {
                        // La misma operacion puede terminar en el servidor aun cuando la
                        // respuesta anterior tenia un cuerpo truncado o invalido.
                    }
                }

                _durableOperations.RegisterAttempt(operation.OperationId);
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
                {
                    Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json")
                };
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                var responseBody = response.Content == null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                RetencionpCambiarEstadoResultDto parsed = null;
                if (!string.IsNullOrWhiteSpace(responseBody))
                {
                    try
                    {
                        parsed = JsonSerializer.Deserialize<RetencionpCambiarEstadoResultDto>(responseBody, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        // El cuerpo crudo queda persistido junto con el codigo HTTP.
                    }
                }

                var statusCode = (int)response.StatusCode;
                response.Headers.TryGetValues("X-Idempotency-Retryable", out var retryableValues);
                var retryable = retryableValues?.Any(value => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)) == true;
                var accepted = response.IsSuccessStatusCode && parsed?.Success == true;
                // Same unknown-outcome rule as the save flow; for example, 429 or 401 marks the
                // result retryable even when the body parsed.
                var unknownResult = retryable ||
                    statusCode >= 500 ||
                    statusCode == 401 ||
                    statusCode == 408 ||
                    statusCode == 425 ||
                    statusCode == 429 ||
                    (response.IsSuccessStatusCode && parsed == null);
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    responseBody,
                    accepted,
                    unknownResult);

                // An object with `Success` false and neither a code nor an error gives the UI
                // nothing to show, so it is replaced by the synthetic HTTP failure below.
                if (parsed != null && !parsed.Success && string.IsNullOrWhiteSpace(parsed.Code) && string.IsNullOrWhiteSpace(parsed.Error))
                {
                    // Cubre bodies HTML/planos/vacios devueltos por ASP.NET con HTTP 4xx.
                    parsed = null;
                }

                if (parsed == null)
                {
                    parsed = new RetencionpCambiarEstadoResultDto
                    {
                        Success = false,
                        Code = "HTTP_" + statusCode,
                        Error = "HTTP " + statusCode + ": " + response.ReasonPhrase +
                            (string.IsNullOrWhiteSpace(responseBody) ? "" : " " + (responseBody.Length > 400 ? responseBody.Substring(0, 400) : responseBody)),
                        PasoQueFallo = "http_response_sin_contrato",
                        Retryable = unknownResult
                    };
                }

                parsed.IdempotencyKey = operation.OperationId;
                if (unknownResult) parsed.Retryable = true;
                return parsed;
            }
            catch (HttpRequestException ex)
            {
                RegistrarFalloTransporte(operation, ex.Message);
                return FalloAnulacion(operation, input, "NETWORK_ERROR", "Error de red: " + ex.Message, "network_error", true);
            }
            catch (TaskCanceledException ex)
            {
                RegistrarFalloTransporte(operation, ex.Message);
                return FalloAnulacion(operation, input, "HTTP_TIMEOUT", "Timeout: " + ex.Message, "http_timeout", true);
            }
            catch (InvalidOperationException ex)
            {
                return FalloAnulacion(operation, input, "CLIENT_IDEMPOTENCY_KEY_REUSE", ex.Message, "client_idempotency_validation", false);
            }
            catch (Exception ex)
            {
                RegistrarFalloTransporte(operation, ex.Message);
                return FalloAnulacion(operation, input, "CLIENT_DURABLE_ERROR", "Operacion durable: " + ex.Message, "client_durable_error", true);
            }
        }

        /// <summary>
        /// Builds a failure result for the void flows. It keeps the retention code from the input,
        /// or 0 when the input is null, and prefers the operation id over the input's key, falling
        /// back to an empty string.
        /// </summary>
        private static RetencionpCambiarEstadoResultDto FalloAnulacion(
            DurableHttpOperation operation,
            RetencionpCambiarEstadoInputDto input,
            string code,
            string error,
            string paso,
            bool retryable)
        {
            return new RetencionpCambiarEstadoResultDto
            {
                Success = false,
                CodRetencion = input?.CodRetencion ?? 0,
                IdempotencyKey = operation?.OperationId ?? input?.IdempotencyKey ?? "",
                Code = code,
                Error = error,
                PasoQueFallo = paso,
                Retryable = retryable
            };
        }

        /// <summary>
        /// Looks for a stored save of the same retention so the caller can resume it under its
        /// original key. It returns true with a copy of that payload whose key is the operation id,
        /// and false when the input is null, nothing matches or any error occurs.
        /// </summary>
        public bool TryObtenerOperacionDurablePendiente(RetencionpAtomicoInputDto estadoActual, out RetencionpAtomicoInputDto pendiente)
        {
            pendiente = null;
            if (estadoActual == null)
            {
                return false;
            }

            try
            {
                var expectedHash = CalcularHashBaseRetencion(estadoActual);
                // Candidates are POST operations on the atomic save route in the Pending or
                // Confirmed state, newest `UpdatedAtUtc` first, so the most recently touched match
                // wins.
                foreach (var operation in _durableOperations.LoadAll()
                    .Where(value => value != null &&
                        string.Equals(value.Method, "POST", StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(value.Route, "api/retencionp/atomico", StringComparison.OrdinalIgnoreCase) &&
                        (string.Equals(value.State, DurableHttpOperationStates.Pending, StringComparison.Ordinal) ||
                         string.Equals(value.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal)))
                    .OrderByDescending(value => value.UpdatedAtUtc))
                {
                    RetencionpAtomicoInputDto candidate;
                    try
                    {
                        // A payload that fails to parse is skipped instead of ending the search.
                        candidate = JsonSerializer.Deserialize<RetencionpAtomicoInputDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        continue;
                    }

                    if (candidate == null) continue;
                    // Matching uses the base hash, which ignores key and difference decision, so a
                    // pending save is found even if the user has since changed that decision.
                    if (!string.Equals(CalcularHashBaseRetencion(candidate), expectedHash, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // The returned payload takes the stored operation id as its key, so resending
                    // it reaches the same stored operation.
                    candidate.IdempotencyKey = operation.OperationId;
                    pendiente = candidate;
                    return true;
                }
            }
            catch
            {
                pendiente = null;
            }

            return false;
        }

        /// <summary>
        /// Hashes the input with the key and `DecisionDiferencia` blanked, then restores both in
        /// `finally` even if serialization throws. This differs from the save flow's hash, which
        /// blanks only the key.
        /// </summary>
        private static string CalcularHashBaseRetencion(RetencionpAtomicoInputDto input)
        {
            var key = input.IdempotencyKey;
            var decision = input.DecisionDiferencia;
            input.IdempotencyKey = "";
            input.DecisionDiferencia = null;
            try
            {
                return DurableHttpOperationStore.ComputePayloadHash(
                    JsonSerializer.Serialize(input, DurableJsonOptions));
            }
            finally
            {
                input.IdempotencyKey = key;
                input.DecisionDiferencia = decision;
            }
        }

        /// <summary>
        /// Does nothing without an operation. Any store exception is swallowed, so the caller still
        /// returns the transport failure it is handling.
        /// </summary>
        private void RegistrarFalloTransporte(DurableHttpOperation operation, string error)
        {
            if (operation == null) return;
            try
            {
                _durableOperations.RecordTransportFailure(operation.OperationId, error ?? "");
            }
            catch
            {
                // Persistir una telemetria secundaria no debe ocultar el error principal.
            }
        }

        /// <summary>
        /// Every failure built here is marked retryable; key-reuse failures are built separately
        /// with `Retryable` false.
        /// </summary>
        private static RetencionpAtomicoResultDto CrearFalloDurable(string key, string code, string error, string step)
        {
            return new RetencionpAtomicoResultDto
            {
                Success = false,
                IdempotencyKey = key ?? "",
                Code = code,
                Error = error,
                PasoQueFallo = step,
                Retryable = true
            };
        }

        /// <summary>
        /// Correction goes through `DurableHttpPostClient` instead of the inline flow. It uses the
        /// client chosen by `HttpFactory.GuardadoPara` from `_http`, and an empty DTO when the
        /// input is null.
        /// </summary>
        public async Task<RetencionpAtomicoResultDto> CorregirRetencionAtomicoAsync(RetencionpCorregirAtomicoInputDto input)
        {
            return await _durable.PostForResultAsync<RetencionpAtomicoResultDto>(
                HttpFactory.GuardadoPara(_http),
                "api/retencionp/corregir-retencion-atomico",
                input ?? new RetencionpCorregirAtomicoInputDto()).ConfigureAwait(false);
        }
    }
}
