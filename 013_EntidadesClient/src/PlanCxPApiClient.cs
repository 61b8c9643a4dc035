/*
 * Sends payment-plan operations to the REST API over HttpClient, turning each IPlanCxPService call
 * into a GET or POST that throws on a non-success status. Most writes build an operation string
 * from the input's identifying fields and attach an idempotency key taken from a static map that
 * all instances share. A key stays in that map until its call succeeds, so a retry after a failure
 * resends the same key. GuardarLoteV3Async instead stores the whole request in
 * DurableHttpOperationStore, records each attempt and response, and can answer from a stored
 * confirmed response without calling the server. ModificarPendientesV3Async and
 * SincronizarPagoV3Async take their key from the caller's input.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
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
    // Cliente REST de plan-de-pago.
    // Implementa IPlanCxPService para que el WinForm pueda operar
    // el plan de pagos contra la API en lugar de acceder directo a SQL.
    public class PlanCxPApiClient : IPlanCxPService
    {
        /// <summary>
        /// Client for most calls, and also the base passed to HttpFactory.GuardadoPara in
        /// AgregarPlanCxPAtomicoAsync.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by GuardarLoteV3Async; the default constructor supplies
        /// HttpFactory.LongInstance here, while the single-client overloads reuse the same client
        /// for both roles.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Pending keys by operation string; static, so every instance and thread shares them. An
        /// entry is added on first use and removed only after its call succeeds, so a failed call
        /// leaves the key for the next attempt of the same operation.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> ClavesPendientes =
            new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Web defaults plus case-insensitive names, used to build the stored payload and to read
        /// both stored and live V3 responses, so all three agree on shape.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Default wiring: the shared HttpFactory clients and a new durable store.
        /// </summary>
        public PlanCxPApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }
        public PlanCxPApiClient(HttpClient http) : this(http, http, new DurableHttpOperationStore()) { }
        public PlanCxPApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations) { }

        /// <summary>
        /// Every overload ends here, so a null argument throws ArgumentNullException at
        /// construction rather than on the first call.
        /// </summary>
        public PlanCxPApiClient(
            HttpClient http,
            HttpClient atomicHttp,
            DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// Inserta una cuota en plan de pago a traves de POST /api/plan-cxp/agregar.
        /// </summary>
        public async Task Agregar(PlanCxPDto input)
        {
            // A null input is replaced by a new empty DTO, so the call still posts a body and
            // builds an operation string.
            input = input ?? new PlanCxPDto();
            // Null parts concatenate as empty text; for example codempresa 1, tipo "FC" and
            // codcompra 25 give "agregar:1:FC:25".
            var operacion = "agregar:" + input.codempresa + ":" + input.tipo + ":" + input.codcompra;
            var clave = ObtenerClave(operacion);
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/agregar"))
            {
                req.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(req, clave);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                }
            }
            // Reached only when nothing threw, so a failed send or a non-success status keeps the
            // key for a retry.
            CompletarClave(operacion, clave);
        }

        /// <summary>
        /// Obtiene los planes de pago del grupo de un proveedor a traves de
        /// GET /api/plan-cxp/obtener-todos-grupo.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerTodosGrupo(int codempresa, string codproveedor)
        {
            var url = "api/plan-cxp/obtener-todos-grupo?codempresa=" + codempresa
                + "&codproveedor=" + Uri.EscapeDataString(codproveedor ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var result = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
                return result ?? new GalvefenTablaDto();
            }
        }

        public async Task PagoPlanificado(PlanCxPPagoPlanificadoInputDto input)
        {
            input = input ?? new PlanCxPPagoPlanificadoInputDto();
            // origen falls back to "PAGO", so a null origen and an explicit "PAGO" share one key;
            // for example codempresa 1, codpago 300 and codpagoDet 2 give "aplicar:1:PAGO:300:2".
            var operacion = "aplicar:" + input.codempresa + ":"
                + (input.origen ?? "PAGO") + ":"
                + input.codpago + ":" + input.codpagoDet;
            var clave = ObtenerClave(operacion);
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/pago-planificado"))
            {
                req.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(req, clave);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                }
            }
            CompletarClave(operacion, clave);
        }

        /// <summary>
        /// Revierte un pago planificado a traves de
        /// POST /api/plan-cxp/pago-planificado-edit?codempresa=X&amp;codpago=Y.
        /// </summary>
        public async Task PagoPlanificadoEdit(int codempresa, int codpago)
        {
            // No body is sent; both values travel in the query string and also form the key, for
            // example "revertir:1:300".
            var operacion = "revertir:" + codempresa + ":" + codpago;
            var clave = ObtenerClave(operacion);
            var url = "api/plan-cxp/pago-planificado-edit?codempresa=" + codempresa + "&codpago=" + codpago;
            using (var req = new HttpRequestMessage(HttpMethod.Post, url))
            {
                IdempotencyKeyHelper.Apply(req, clave);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                }
            }
            CompletarClave(operacion, clave);
        }

        // ------------------------------------------------------------------
        // Endpoint para anular cuota(s) de plan-cxp.
        // -> POST /api/plan-cxp/anular con body PlanCxPAnularInputDto.
        // ------------------------------------------------------------------
        public async Task Anular(PlanCxPAnularInputDto input)
        {
            input = input ?? new PlanCxPAnularInputDto();
            // The third part comes from input.compra, giving for example "anular:1:FC:25".
            var operacion = "anular:" + input.codempresa + ":" + input.tipo + ":" + input.compra;
            var clave = ObtenerClave(operacion);
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/anular"))
            {
                req.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(req, clave);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                }
            }
            CompletarClave(operacion, clave);
        }

        // ------------------------------------------------------------------
        // Atomico: delegado al servidor en una transaccion unica.
        // ------------------------------------------------------------------
        /// <summary>
        /// Agrega las cuotas de plan de pago en el servidor usando una
        /// transaccion unica (POST /api/plan-cxp/agregar-atomico).
        /// </summary>
        public async Task<PlanCxPAtomicoResultDto> AgregarPlanCxPAtomicoAsync(PlanCxPAtomicoInputDto input)
        {
            input = input ?? new PlanCxPAtomicoInputDto();
            // The null-conditional operators keep a missing Cabecera from throwing: tipo becomes
            // empty and codcompra 0, giving for example "agregar-atomico:1::0".
            var operacion = "agregar-atomico:" + input.Codempresa + ":"
                + input.Cabecera?.tipo + ":" + (input.Cabecera?.codcompra ?? 0);
            var clave = ObtenerClave(operacion);
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/agregar-atomico"))
            {
                req.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(req, clave);
                // Sent through the client that HttpFactory.GuardadoPara returns for _http, not
                // through _http itself.
                using (var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    var result = await resp.Content.ReadFromJsonAsync<PlanCxPAtomicoResultDto>()
                        .ConfigureAwait(false);
                    // The key is released only after the body has been read, so a failure while
                    // deserializing also keeps it for the retry.
                    CompletarClave(operacion, clave);
                    // A body that deserializes to null yields a new default result instead of
                    // null.
                    return result ?? new PlanCxPAtomicoResultDto();
                }
            }
        }

        public async Task<PlanCxPResultadoV3Dto> GuardarLoteV3Async(PlanCxPGuardarLoteV3InputDto input)
        {
            input = input ?? new PlanCxPGuardarLoteV3InputDto();
            // The caller's key is set aside and blanked so the payload hash covers only the
            // business data; the same lot with a different or missing key hashes the same.
            var declaredIdempotencyKey = input.ClaveIdempotencia ?? "";
            input.ClaveIdempotencia = "";
            var canonicalPayload = JsonSerializer.Serialize(input, DurableJsonOptions);
            // Restored before GetOrCreate so the store receives the declared key together with the
            // hash.
            input.ClaveIdempotencia = declaredIdempotencyKey;
            var operation = _durableOperations.GetOrCreate(
                "POST",
                "api/plan-cxp/guardar-lote-v3",
                DurableHttpOperationStore.ComputePayloadHash(canonicalPayload),
                declaredIdempotencyKey,
                operationId =>
                {
                    input.ClaveIdempotencia = operationId;
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // From here on, the caller's DTO carries the operation id, which may differ from the
            // key it declared.
            input.ClaveIdempotencia = operation.OperationId;

            // A confirmed operation with a stored body is answered locally, with no HTTP call; an
            // unreadable or null stored result falls through, and the request is sent again under
            // the same id.
            if (operation.State == DurableHttpOperationStates.Confirmed && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
            {
                try
                {
                    var cached = JsonSerializer.Deserialize<PlanCxPResultadoV3Dto>(
                        operation.ConfirmedResponse,
                        DurableJsonOptions);
                    if (cached != null)
                    {
                        return cached;
                    }
                }
                catch (JsonException)
                {
                    // La respuesta almacenada se descarta y se vuelve a consultar.
                }
            }

            // The attempt is logged before sending, so it is on record even if the request never
            // completes.
            _durableOperations.RegisterAttempt(operation.OperationId);

            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/guardar-lote-v3"))
            {
                // The stored payload is sent verbatim instead of reserializing input, so every
                // retry carries identical bytes.
                req.Content = new StringContent(
                    operation.PayloadJson,
                    Encoding.UTF8,
                    "application/json");
                IdempotencyKeyHelper.ApplyExact(req, operation.OperationId);
                try
                {
                    using (var resp = await _atomicHttp.SendAsync(req).ConfigureAwait(false))
                    {
                        // The body is read as text before any status check so that it can be
                        // stored even for error responses.
                        string responseBody = resp.Content == null
                            ? ""
                            : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                        PlanCxPResultadoV3Dto result = null;
                        if (!string.IsNullOrWhiteSpace(responseBody))
                        {
                            try
                            {
                                result = JsonSerializer.Deserialize<PlanCxPResultadoV3Dto>(
                                    responseBody,
                                    DurableJsonOptions);
                            }
                            catch (JsonException)
                            {
                                // El estado HTTP decide si una respuesta sin JSON es reintentable.
                            }
                        }

                        int statusCode = (int)resp.StatusCode;
                        // Confirmation needs both a 2xx status and a parseable, non-null result.
                        bool isConfirmed = resp.IsSuccessStatusCode && result != null;
                        bool retryableHeader = resp.Headers.TryGetValues(
                                "X-Idempotency-Retryable",
                                out var retryableValues)
                            && Enumerable.Any(retryableValues, value =>
                                string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));
                        // An operation is retryable when the server sets X-Idempotency-Retryable
                        // to true, on 5xx, 408, 425 or 429, or on a 2xx without a usable result.
                        // For example, 409 without the header is final, while 200 with an empty
                        // body is retryable.
                        bool isRetryable = retryableHeader
                            || statusCode >= 500
                            || statusCode == 408 || statusCode == 425 || statusCode == 429
                            || (resp.IsSuccessStatusCode && result == null);
                        // The outcome is recorded before any exception is thrown, so the store
                        // holds it even when the call then fails.
                        _durableOperations.RecordResponse(
                            operation.OperationId,
                            statusCode,
                            resp.Content?.Headers?.ContentType?.ToString(),
                            responseBody,
                            isConfirmed,
                            isRetryable);

                        if (!isConfirmed)
                        {
                            // Throws HttpRequestException for a non-2xx status. The catch below
                            // handles it, so such a response is also recorded as a transport
                            // failure carrying the exception message.
                            resp.EnsureSuccessStatusCode();
                        }

                        // Reached only on a 2xx status with no result, the retryable case above.
                        if (result == null)
                        {
                            throw new InvalidOperationException(
                                "El servidor no devolvio el resultado del plan de pagos.");
                        }
                        return result;
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Handles network errors and the non-2xx statuses thrown above; the message is
                    // recorded and the exception is rethrown unchanged.
                    _durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                    throw;
                }
                catch (TaskCanceledException ex)
                {
                    // HttpClient reports timeouts as TaskCanceledException, so these are recorded
                    // as transport failures too.
                    _durableOperations.RecordTransportFailure(operation.OperationId, ex.Message);
                    throw;
                }
            }
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try
            {
                // Returns the store's answer; any exception becomes false, so the caller only
                // learns whether marking worked.
                return _durableOperations.MarkApplied(idempotencyKey);
            }
            catch
            {
                // Una confirmacion de UI no puede romper el flujo.
                return false;
            }
        }

        public async Task<PlanCxPEdicionV3Dto> ObtenerEdicionV3Async(string tipo, int codcompra, int codempresa)
        {
            var url = "api/plan-cxp/obtener-edicion-v3?tipo=" + Uri.EscapeDataString(tipo ?? "")
                + "&codcompra=" + codcompra + "&codempresa=" + codempresa;
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // Unlike the other reads, 404 means there is no editable plan and returns null
                // instead of throwing.
                if (resp.StatusCode == HttpStatusCode.NotFound)
                    return null;
                resp.EnsureSuccessStatusCode();
                // The deserialized value is returned as is, so a null JSON body also yields null.
                return await resp.Content.ReadFromJsonAsync<PlanCxPEdicionV3Dto>().ConfigureAwait(false);
            }
        }

        public async Task<PlanCxPResultadoV3Dto> ModificarPendientesV3Async(PlanCxPModificarPendientesV3InputDto input)
        {
            input = input ?? new PlanCxPModificarPendientesV3InputDto();
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/modificar-pendientes-v3"))
            {
                req.Content = JsonContent.Create(input);
                // The key comes from the caller's DTO and nothing is tracked in ClavesPendientes,
                // so a retry reuses a key only if the caller keeps it.
                IdempotencyKeyHelper.Apply(req, input.ClaveIdempotencia);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    var result = await resp.Content.ReadFromJsonAsync<PlanCxPResultadoV3Dto>().ConfigureAwait(false);
                    return result ?? new PlanCxPResultadoV3Dto();
                }
            }
        }

        public async Task<PlanCxPResultadoV3Dto> SincronizarPagoV3Async(PlanCxPSincronizarPagoV3InputDto input)
        {
            input = input ?? new PlanCxPSincronizarPagoV3InputDto();
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/plan-cxp/sincronizar-pago-v3"))
            {
                req.Content = JsonContent.Create(input);
                // As in ModificarPendientesV3Async, the key is whatever the caller put in the
                // input.
                IdempotencyKeyHelper.Apply(req, input.ClaveIdempotencia);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    var result = await resp.Content.ReadFromJsonAsync<PlanCxPResultadoV3Dto>().ConfigureAwait(false);
                    return result ?? new PlanCxPResultadoV3Dto();
                }
            }
        }

        private static string ObtenerClave(string operacion)
        {
            // GetOrAdd returns the existing key while the same operation string is still pending,
            // so a repeat after a failure resends the original key; otherwise it stores a new one.
            return ClavesPendientes.GetOrAdd(operacion, _ => IdempotencyKeyHelper.NewKey());
        }

        private static void CompletarClave(string operacion, string clave)
        {
            string actual;
            // Removes the entry only if it still holds the key this call used, so finishing one
            // call cannot drop a newer key that another call added after an earlier removal.
            if (ClavesPendientes.TryGetValue(operacion, out actual)
                && string.Equals(actual, clave, StringComparison.Ordinal))
            {
                ClavesPendientes.TryRemove(operacion, out actual);
            }
        }
    }
}
