/*
 * Implements IPagoService as an HTTP client over routes under api/pago. Reads send GET with
 * query-string parameters and deserialize JSON, falling back to an empty DTO when the body is JSON
 * null. Writes send POST and throw on a non-2xx status. The two atomic operations take a durable
 * path instead: the prepare step hashes the payload with every idempotency key blanked and gets or
 * creates a stored operation. It then stamps the operation id into the input, and
 * EnviarOperacionDurableAsync sends the stored payload, records the outcome in the store and
 * returns either the parsed result or a synthetic failure. ConfirmarAplicacionDurable lets the
 * caller mark that operation applied afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

/// <summary>
/// Apart from GetTabla, which maps 404 and 400 to an empty table, every method outside the durable
/// region calls EnsureSuccessStatusCode, so any other non-2xx status reaches the caller as an
/// HttpRequestException.
/// </summary>
public class PagoApiClient : IPagoService
{
    /// <summary>
    /// Used with relative routes by every method except the durable send, so it must carry a
    /// BaseAddress.
    /// </summary>
    private readonly HttpClient _http;
    /// <summary>
    /// Shared by both atomic operations and by ConfirmarAplicacionDurable for the lifetime of this
    /// instance.
    /// </summary>
    private readonly DurableHttpOperationStore _durableOperations;

    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading. The same options build the
    /// hashed body, the sent payload and the deserialized responses, which keeps the hash
    /// consistent between calls.
    /// </summary>
    private static readonly JsonSerializerOptions DurableJsonOptions =
        new JsonSerializerOptions(JsonSerializerDefaults.Web);
    /// <summary>
    /// With no arguments the client uses HttpFactory.Instance and its own new operation store.
    /// </summary>
    public PagoApiClient() : this(HttpFactory.Instance, new DurableHttpOperationStore()) { }

    public PagoApiClient(HttpClient http) : this(http, new DurableHttpOperationStore()) { }

    public PagoApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
    {
        // Both dependencies are required; a null argument throws at construction rather than on
        // the first request.
        _http = http ?? throw new ArgumentNullException(nameof(http));
        _durableOperations = durableOperations
            ?? throw new ArgumentNullException(nameof(durableOperations));
    }

    #region Consultas Basicas

    /// <summary>
    /// Returns a new, empty PagoDto when the server answers 2xx with a JSON null body.
    /// </summary>
    public async Task<PagoDto> Top1(int codpago, int codempresa)
    {
        using var resp = await _http
            .GetAsync($"api/pago/top1?codpago={codpago}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PagoDto>().ConfigureAwait(false)
               ?? new PagoDto();
    }

    public async Task<int> CantReg(int codempresa)
    {
        using var resp = await _http
            .GetAsync($"api/pago/cant-reg?codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// A 404 or 400 yields an empty PagoTablaDto instead of an exception, so a caller cannot tell a
    /// missing or rejected query from an empty result. Any other non-2xx status throws.
    /// </summary>
    private async Task<PagoTablaDto> GetTabla(string url)
    {
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        if (resp.StatusCode == HttpStatusCode.NotFound ||
            resp.StatusCode == HttpStatusCode.BadRequest)
            return new PagoTablaDto();
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PagoTablaDto>().ConfigureAwait(false)
               ?? new PagoTablaDto();
    }

    public Task<PagoTablaDto> ObtenerTodos(int codempresa) =>
        GetTabla($"api/pago/obtener-todos?codempresa={codempresa}");

    /// <summary>
    /// Only the string parameter is escaped, because the integer parameters interpolate to plain
    /// digits. A null codproveedor is sent as an empty value.
    /// </summary>
    public Task<PagoTablaDto> ObtenerAdelantos(int codempresa, string codproveedor) =>
        GetTabla($"api/pago/obtener-adelantos?codempresa={codempresa}" +
                 $"&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");

    public Task<PagoTablaDto> ObtenerTodosPaginado(int codempresa) =>
        GetTabla($"api/pago/obtener-todos-paginado?codempresa={codempresa}");

    public async Task<PagoPaginadoResultDto> ObtenerTodosPaginadoBusqueda(
        string strsql, string strsql2, int codempresa,
        int paginasolicitada, int registrospagina)
    {
        // Each string is escaped so that its content cannot split the query. For example, "a b&c"
        // becomes "a%20b%26c" and stays one parameter. A null value is sent as empty.
        var qs = $"strsql={Uri.EscapeDataString(strsql ?? "")}" +
                 $"&strsql2={Uri.EscapeDataString(strsql2 ?? "")}" +
                 $"&codempresa={codempresa}" +
                 $"&paginasolicitada={paginasolicitada}" +
                 $"&registrospagina={registrospagina}";
        using var resp = await _http
            .GetAsync($"api/pago/obtener-paginado-busqueda?{qs}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PagoPaginadoResultDto>()
               .ConfigureAwait(false) ?? new PagoPaginadoResultDto();
    }

    public async Task<bool> ExisteReg(int codpago, int codempresa)
    {
        using var resp = await _http
            .GetAsync($"api/pago/existe?codpago={codpago}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    public async Task<int> ObtenerNumero(int codempresa)
    {
        using var resp = await _http
            .GetAsync($"api/pago/obtener-numero?codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task<int> ObtenerNumeroAtomico(int codempresa)
    {
        using var resp = await _http
            .GetAsync($"api/pago/obtener-numero-atomico?codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// The page size is forwarded so that the server can compute the position; the client only
    /// deserializes the result.
    /// </summary>
    public async Task<PagoPosicionDto> ObtenerPosicion(
        int codpago, int codempresa, int registrospagina)
    {
        using var resp = await _http
            .GetAsync($"api/pago/obtener-posicion" +
                      $"?codpago={codpago}&codempresa={codempresa}" +
                      $"&registrospagina={registrospagina}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PagoPosicionDto>()
               .ConfigureAwait(false) ?? new PagoPosicionDto();
    }

    public Task<PagoTablaDto> PagosMultiplesFacturas(int numero, int codempresa) =>
        GetTabla($"api/pago/pagos-multiples-facturas?numero={numero}&codempresa={codempresa}");

    public Task<PagoTablaDto> ObtenerComprasAplicadasPago(int codpago, int codempresa) =>
        GetTabla($"api/pago/obtener-compras-aplicadas-pago" +
                 $"?codpago={codpago}&codempresa={codempresa}");

    public Task<PagoTablaDto> ObtenerFormasPagoPagoExtendido(int codpago, int codempresa) =>
        GetTabla($"api/pago/obtener-formas-pago-extendido" +
                 $"?codpago={codpago}&codempresa={codempresa}");

    public Task<PagoTablaDto> ObtenerRetencionesPago(int codpago, int codempresa) =>
        GetTabla($"api/pago/obtener-retenciones-pago" +
                 $"?codpago={codpago}&codempresa={codempresa}");

    #endregion

    #region MT

    /// <summary>
    /// A null input is replaced by an empty DTO, so the request body is never JSON null.
    /// </summary>
    public async Task Agregar(PagoAgregarInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/pago/agregar", input ?? new PagoAgregarInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task Modificar(PagoModificarInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/pago/modificar", input ?? new PagoModificarInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ModificarComentario(PagoModificarComentarioInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/pago/modificar-comentario",
                             input ?? new PagoModificarComentarioInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ModificarFecha(PagoModificarFechaInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/pago/modificar-fecha",
                             input ?? new PagoModificarFechaInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ActualizaMultiplesFacturas(PagoActualizaMultiplesFacturasInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/pago/actualiza-multiples-facturas",
                             input ?? new PagoActualizaMultiplesFacturasInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ActualizaExcedente(PagoActualizaExcedenteInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/pago/actualiza-excedente",
                             input ?? new PagoActualizaExcedenteInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// The request has no body; both identifiers travel in the query string.
    /// </summary>
    public async Task Eliminar(int codpago, int codempresa)
    {
        using var resp = await _http
            .PostAsync($"api/pago/eliminar?codpago={codpago}&codempresa={codempresa}",
                       content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Sent through the client returned by HttpFactory.GuardadoPara(_http) rather than _http
    /// directly. AnularPagoMovimientos and both integrated annulments do the same, while the revert
    /// and activation calls use _http.
    /// </summary>
    public async Task AnularPago(int codpago, int codempresa)
    {
        using var resp = await HttpFactory.GuardadoPara(_http)
            .PostAsync($"api/pago/anular-pago?codpago={codpago}&codempresa={codempresa}",
                       content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task AnularPagoMovimientos(int codpago, int codempresa)
    {
        using var resp = await HttpFactory.GuardadoPara(_http)
            .PostAsync($"api/pago/anular-pago-movimientos" +
                       $"?codpago={codpago}&codempresa={codempresa}",
                       content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task AnularPagoMovimientosRevertir(int codpago, int codempresa)
    {
        using var resp = await _http
            .PostAsync($"api/pago/anular-pago-movimientos-revertir" +
                       $"?codpago={codpago}&codempresa={codempresa}",
                       content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<PagoActivarResultDto> ActivarPago(int codpago, int codempresa)
    {
        using var resp = await _http
            .PostAsync($"api/pago/activar-pago?codpago={codpago}&codempresa={codempresa}",
                       content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PagoActivarResultDto>()
               .ConfigureAwait(false) ?? new PagoActivarResultDto();
    }

    public async Task AnularPagoIntegrado(int codpago, int codempresa, string motivo = null)
    {
        // El motivo de reversión viaja como query param opcional.
        var qs = $"?codpago={codpago}&codempresa={codempresa}";
        // A null, empty or whitespace motivo omits the parameter entirely. For example, "  " sends
        // only codpago and codempresa.
        if (!string.IsNullOrWhiteSpace(motivo))
            qs += "&motivo=" + Uri.EscapeDataString(motivo);

        using var resp = await HttpFactory.GuardadoPara(_http)
            .PostAsync($"api/pago/anular-pago-integrado{qs}", content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Anulación FORZADA: envía forzar=true junto con el motivo.
    /// </summary>
    public async Task AnularPagoIntegradoForzadoAsync(int codpago, int codempresa, string motivo)
    {
        // Unlike the non-forced variant, motivo is always appended, so a null motivo still sends
        // "&motivo=" with an empty value.
        var qs = $"?codpago={codpago}&codempresa={codempresa}"
                 + "&forzar=true&motivo=" + Uri.EscapeDataString(motivo ?? "");

        using var resp = await HttpFactory.GuardadoPara(_http)
            .PostAsync($"api/pago/anular-pago-integrado{qs}", content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<PagoActivarResultDto> ActivarPagoIntegrado(int codpago, int codempresa)
    {
        using var resp = await _http
            .PostAsync(
                $"api/pago/activar-pago-integrado?codpago={codpago}&codempresa={codempresa}",
                content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<PagoActivarResultDto>().ConfigureAwait(false)
               ?? new PagoActivarResultDto();
    }

    /// <summary>
    /// Activa el asiento(s) del pago y devuelve el resultado contable.
    /// </summary>
    public async Task<ActivacionContableResultDto> ActivarPagoIntegradoContable(int codpago, int codempresa)
    {
        using var resp = await _http
            .PostAsync(
                $"api/pago/activar-pago-integrado-contable?codpago={codpago}&codempresa={codempresa}",
                content: null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<ActivacionContableResultDto>().ConfigureAwait(false)
               ?? new ActivacionContableResultDto();
    }

    /// <summary>
    /// This route carries codpago in the path rather than in the query string.
    /// </summary>
    public async Task<MovimientosConciliadosResultDto> ObtenerMovimientosConciliadosAsync(int codpago, int codempresa)
    {
        using var resp = await _http.GetAsync(
            $"api/pago/{codpago}/conciliados?codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<MovimientosConciliadosResultDto>()
               .ConfigureAwait(false) ?? new MovimientosConciliadosResultDto();
    }
    #endregion

    #region Operaciones durables: GUID/200 tardía/retry

    // -----------------------------------------------------------------------
    // La llave se persiste antes de enviar, un retry reusa la operación
    // guardada y una respuesta confirmada se devuelve sin repetir el envío.
    // -----------------------------------------------------------------------

    private sealed class DurableFailure
    {
        /// <summary>
        /// These values are handed to the caller's createFailure lambda, which copies them into the
        /// result DTO of that operation.
        /// </summary>
        public string Key { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public bool Retryable { get; set; }
        public string Step { get; set; }
    }

    /// <summary>
    /// A null input becomes an empty DTO, and a result counts as confirmed only when Success is
    /// true.
    /// </summary>
    public Task<PagoStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(
        PagoStandaloneAtomicoInputDto input)
    {
        input ??= new PagoStandaloneAtomicoInputDto();
        var operacion = PrepararPagoStandaloneDurable(input);
        return EnviarOperacionDurableAsync(
            operacion,
            value => value?.Success == true,
            failure => new PagoStandaloneAtomicoResultDto
            {
                Success = false,
                IdempotencyKey = failure.Key,
                Error = failure.Error,
                Code = failure.Code,
                Retryable = failure.Retryable,
                PasoQueFallo = failure.Step
            });
    }

    public Task<PagoGlobalAtomicoResultDto> AgregarGlobalAtomicoAsync(
        PagoGlobalAtomicoInputDto input)
    {
        input ??= new PagoGlobalAtomicoInputDto();
        var operacion = PrepararPagoGlobalDurable(input);
        // The result counts as confirmed when it is non-null and has zero failures, no Resultados
        // list, or at least one successful item. For example, Fallidos=2 with one Success=true
        // item is confirmed, while Fallidos=1 with every item false is not.
        return EnviarOperacionDurableAsync(
            operacion,
            value => value != null && (value.Fallidos == 0 || value.Resultados == null ||
                                       value.Resultados.Any(r => r?.Success == true)),
            failure => new PagoGlobalAtomicoResultDto
            {
                IdempotencyKey = failure.Key,
                Fallidos = 1,
                Resultados = new List<PagoGlobalItemResultDto>
                {
                    new()
                    {
                        // An index of -1 marks a failure of the whole request rather than of any
                        // entry in Pagos.
                        Indice = -1,
                        Success = false,
                        Error = failure.Error,
                        Code = failure.Code,
                        Retryable = failure.Retryable,
                        PasoQueFallo = failure.Step
                    }
                }
            });
    }

    /// <summary>
    /// Any exception from MarkApplied is swallowed, so false means either that the store returned
    /// false or that it threw.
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

    private DurableHttpOperation PrepararPagoStandaloneDurable(
        PagoStandaloneAtomicoInputDto input)
    {
        // Both key fields are saved, blanked for serialization and restored in the finally block,
        // even if serialization throws. The hash therefore covers only the business data: two
        // calls with equal data but different keys produce the same hash.
        var originalFlat = input.IdempotencyKey ?? "";
        var originalExplicit = input.ClaveIdempotencia ?? "";

        input.IdempotencyKey = "";
        input.ClaveIdempotencia = "";
        string bodyBase;
        try
        {
            bodyBase = JsonSerializer.Serialize(input, DurableJsonOptions);
        }
        finally
        {
            input.IdempotencyKey = originalFlat;
            input.ClaveIdempotencia = originalExplicit;
        }

        // The store receives the method, route, payload hash and the caller's original key, plus a
        // factory that writes a given key into both key fields and serializes the input. The body
        // that is later sent is the returned operation's PayloadJson, not a fresh serialization.
        var operacion = _durableOperations.GetOrCreate(
            "POST",
            "api/pago/agregar-atomico",
            DurableHttpOperationStore.ComputePayloadHash(bodyBase),
            originalFlat,
            key =>
            {
                input.IdempotencyKey = key;
                input.ClaveIdempotencia = key;
                return JsonSerializer.Serialize(input, DurableJsonOptions);
            });
        // After this, the caller's object carries the operation id in both fields, which may
        // differ from the key it passed in.
        input.IdempotencyKey = operacion.OperationId;
        input.ClaveIdempotencia = operacion.OperationId;
        return operacion;
    }

    private DurableHttpOperation PrepararPagoGlobalDurable(PagoGlobalAtomicoInputDto input)
    {
        // Child keys are snapshotted by position, so the snapshot lists have the same length as
        // Pagos and the restore loop can index them directly. Null children contribute "" and are
        // skipped everywhere.
        var originalKey = input.IdempotencyKey ?? "";
        var originalChildFlat = (input.Pagos ?? new List<PagoStandaloneAtomicoInputDto>())
            .Select(value => value?.IdempotencyKey ?? "").ToList();
        var originalChildExplicit = (input.Pagos ?? new List<PagoStandaloneAtomicoInputDto>())
            .Select(value => value?.ClaveIdempotencia ?? "").ToList();
        input.IdempotencyKey = "";
        // The parent key and every non-null child's keys are blanked before hashing, as in the
        // standalone case.
        for (var index = 0; index < (input.Pagos?.Count ?? 0); index++)
        {
            if (input.Pagos![index] == null) continue;
            input.Pagos![index].IdempotencyKey = "";
            input.Pagos![index].ClaveIdempotencia = "";
        }

        string bodyBase;
        try
        {
            bodyBase = JsonSerializer.Serialize(input, DurableJsonOptions);
        }
        finally
        {
            input.IdempotencyKey = originalKey;
            // The restore runs in finally, so a serialization exception still leaves every
            // original key in place.
            for (var index = 0; index < (input.Pagos?.Count ?? 0); index++)
            {
                if (input.Pagos![index] == null) continue;
                input.Pagos![index].IdempotencyKey = originalChildFlat[index];
                input.Pagos![index].ClaveIdempotencia = originalChildExplicit[index];
            }
        }

        // The factory derives each child key from the parent key and the label "pago-global-" plus
        // the child's index (for example "pago-global-2" for the third entry), so moving an entry
        // within Pagos changes the key it receives.
        var operacion = _durableOperations.GetOrCreate(
            "POST",
            "api/pago/global-atomico",
            DurableHttpOperationStore.ComputePayloadHash(bodyBase),
            originalKey,
            key =>
            {
                input.IdempotencyKey = key;
                for (var index = 0; index < (input.Pagos?.Count ?? 0); index++)
                {
                    if (input.Pagos![index] == null) continue;
                    var child = IdempotencyKeyHelper.Derive(key, "pago-global-" + index);
                    input.Pagos![index].IdempotencyKey = child;
                    input.Pagos![index].ClaveIdempotencia = child;
                }

                return JsonSerializer.Serialize(input, DurableJsonOptions);
            });
        input.IdempotencyKey = operacion.OperationId;
        // Child keys are recomputed from the returned OperationId, so the caller's objects hold
        // keys derived from the id actually in use, whatever key the factory was given.
        for (var index = 0; index < (input.Pagos?.Count ?? 0); index++)
        {
            if (input.Pagos![index] == null) continue;
            var child = IdempotencyKeyHelper.Derive(
                operacion.OperationId, "pago-global-" + index);
            input.Pagos![index].IdempotencyKey = child;
            input.Pagos![index].ClaveIdempotencia = child;
        }

        return operacion;
    }

    /// <summary>
    /// Returns a stored confirmed result when one is usable. Otherwise it registers an attempt,
    /// sends the stored payload, records the response, and returns the parsed body or a synthetic
    /// failure. Network errors and timeouts become failure results instead of exceptions.
    /// </summary>
    private async Task<TResult> EnviarOperacionDurableAsync<TResult>(
        DurableHttpOperation operation,
        Func<TResult, bool> isBusinessConfirmed,
        Func<DurableFailure, TResult> createFailure) where TResult : class
    {
        try
        {
            // Si el registro ya está CONFIRMED no se repite: se devuelve el
            // resultado exitoso persistido del mismo OperationId.
            if (operation.State == DurableHttpOperationStates.Confirmed &&
                !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
            {
                var confirmedResult = JsonSerializer.Deserialize<TResult>(
                    operation.ConfirmedResponse, DurableJsonOptions);

                // A stored response that deserializes to null, or that fails the business
                // predicate, falls through and the operation is sent again.
                if (confirmedResult != null && isBusinessConfirmed(confirmedResult))
                {
                    SetResultKey(confirmedResult, operation.OperationId);
                    return confirmedResult;
                }
            }

            // The attempt is registered before the request is sent.
            _durableOperations.RegisterAttempt(operation.OperationId);
            // The route and body come from the stored operation, so a retry of the same operation
            // sends the same payload.
            using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route)
            {
                Content = new StringContent(
                    operation.PayloadJson,
                    Encoding.UTF8,
                    "application/json")
            };
            // The operation id is attached to the request through IdempotencyKeyHelper.ApplyExact.
            IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);

            // Durable sends go through HttpFactory.LongInstance, not _http, so the injected client
            // plays no part in this path.
            using var response = await HttpFactory.LongInstance
                .SendAsync(request).ConfigureAwait(false);
            // A response with no content is treated as an empty body.
            var body = response.Content == null
                ? ""
                : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Una respuesta no deserializable NO confirma el negocio,
            // aunque HTTP sea 2xx.
            TResult? parsedResult = null;
            // An empty or whitespace body leaves parsedResult null, just like an unparseable one.
            if (!string.IsNullOrWhiteSpace(body))
            {
                try
                {
                    parsedResult = JsonSerializer.Deserialize<TResult>(body, DurableJsonOptions);
                }
                catch (JsonException)
                {
                    // Se trata como respuesta no confirmatoria y se conserva el body.
                }
            }

            // Business confirmation requires all three conditions: a 2xx status, a parsed body,
            // and a body that passes the caller's predicate.
            var businessConfirmed =
                response.IsSuccessStatusCode &&
                parsedResult != null &&
                isBusinessConfirmed(parsedResult);
            // Because && binds tighter than ||, the header check is a single term. Retryable is
            // true for an X-Idempotency-Retryable: true header, any 5xx, 401, 408, 425, 429, or a
            // 2xx whose body did not parse. For example, 503 is retryable, while 400 without the
            // header is not.
            var retryable = response.Headers.TryGetValues(
                    "X-Idempotency-Retryable", out var retryableValues) &&
                retryableValues.Any(value => string.Equals(
                    value,
                    "true",
                    StringComparison.OrdinalIgnoreCase)) ||
                (int)response.StatusCode >= 500 ||
                response.StatusCode == HttpStatusCode.Unauthorized ||
                response.StatusCode == HttpStatusCode.RequestTimeout ||
                response.StatusCode == (HttpStatusCode)425 ||
                response.StatusCode == (HttpStatusCode)429 ||
                (response.IsSuccessStatusCode && parsedResult == null);

            // The raw body and content type are stored even when the body did not parse, together
            // with both flags.
            _durableOperations.RecordResponse(
                operation.OperationId,
                (int)response.StatusCode,
                response.Content?.Headers?.ContentType?.ToString(),
                body,
                businessConfirmed,
                retryable);

            // Any parsed body is returned, including a non-2xx one or one that failed the
            // predicate, so callers must inspect Success or Fallidos. Its IdempotencyKey is
            // overwritten with the operation id.
            if (parsedResult != null)
            {
                SetResultKey(parsedResult, operation.OperationId);
                return parsedResult;
            }

            // Reached only when no body parsed. For example, a 502 with an HTML body gives Code
            // "HTTP_502", with the status and reason phrase in Error.
            return createFailure(new DurableFailure
            {
                Key = operation.OperationId,
                Error = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase}",
                Code = $"HTTP_{(int)response.StatusCode}",
                Retryable = retryable,
                Step = "http_response_sin_body"
            });
        }
        catch (HttpRequestException ex)
        {
            // Network failures are always reported as retryable. Recording them is best effort and
            // cannot replace this result with a store exception.
            TryRecordTransportFailure(operation.OperationId, ex.Message);
            return createFailure(new DurableFailure
            {
                Key = operation.OperationId,
                Error = $"Error de red: {ex.Message}",
                Code = "NETWORK_ERROR",
                Retryable = true,
                Step = "network_error"
            });
        }
        catch (TaskCanceledException ex)
        {
            // HttpClient timeouts surface as TaskCanceledException and are treated like network
            // failures, also marked retryable.
            TryRecordTransportFailure(operation.OperationId, ex.Message);
            return createFailure(new DurableFailure
            {
                Key = operation.OperationId,
                Error = $"Timeout: {ex.Message}",
                Code = "HTTP_TIMEOUT",
                Retryable = true,
                Step = "http_timeout"
            });
        }
    }

    /// <summary>
    /// Uses reflection to find a public property named IdempotencyKey. If the type has none, or the
    /// property is read-only, nothing is set and no error is raised.
    /// </summary>
    private static void SetResultKey<TResult>(TResult result, string key)
    {
        var property = typeof(TResult).GetProperty("IdempotencyKey");
        if (property != null && property.CanWrite)
            property.SetValue(result, key);
    }

    /// <summary>
    /// Store exceptions are swallowed so that the caller still receives the transport failure
    /// result.
    /// </summary>
    private void TryRecordTransportFailure(string operationId, string error)
    {
        try
        {
            _durableOperations.RecordTransportFailure(operationId, error);
        }
        catch { }
    }

    #endregion
}
