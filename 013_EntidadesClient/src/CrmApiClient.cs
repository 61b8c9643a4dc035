/*
 * Wraps the CRM routes of Entidades.Api in typed async methods. Each method builds a relative
 * route with its query string, sends it through an HttpClient, and deserializes the JSON body into
 * a contract DTO. Reads issue a GET directly or through GetCrmAsync. Writes go through
 * SendJsonAsync or SendCrmAsync, which serialize the input, hand the idempotency key to
 * IdempotencyKeyHelper.Apply, and send the request. Two error paths coexist: the earlier methods
 * call EnsureSuccessStatusCode and throw HttpRequestException, while the later ones call
 * LanzarSiErrorAsync and throw CrmApiException built from the server's error body. Collection
 * results fall back to an empty list when the body deserializes to null, but single-object results
 * can come back null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client;

/// <summary>
/// Cliente HTTP de los endpoints CRM expuestos por Entidades.Api. Usa el HttpClient autenticado
/// del cliente (<see cref="HttpFactory.Instance"/>).
/// </summary>
public sealed class CrmApiClient
{
    /// <summary>
    /// Every call uses this client except ImportarClienteAsync. Routes are relative, so they
    /// resolve against the BaseAddress of whichever client sends them.
    /// </summary>
    private readonly HttpClient _http;

    /// <summary>
    /// Instances built this way share HttpFactory.Instance instead of each holding a separate
    /// client.
    /// </summary>
    public CrmApiClient() : this(HttpFactory.Instance) { }

    public CrmApiClient(HttpClient http)
    {
        // Null is rejected here so that later calls cannot fail on a missing client. The class
        // never disposes the client, so its lifetime belongs to whoever supplied it.
        _http = http ?? throw new ArgumentNullException(nameof(http));
    }

    public async Task<CrmEstadoDto> EstadoAsync(int codEmpresa)
    {
        // The using declaration disposes the response after the body has been read.
        // ConfigureAwait(false) resumes the continuation without capturing the caller's
        // synchronization context, and every await in the class does the same.
        using var response = await _http
            .GetAsync($"api/crm/estado?codempresa={codEmpresa}")
            .ConfigureAwait(false);
        // A non-2xx status throws HttpRequestException here, before the body is read, so any error
        // body from the server is lost. Every method that calls EnsureSuccessStatusCode behaves
        // this way.
        response.EnsureSuccessStatusCode();
        // If the body is the JSON literal null, the result is null. Single-object methods do not
        // substitute a default.
        return await response.Content
            .ReadFromJsonAsync<CrmEstadoDto>()
            .ConfigureAwait(false);
    }

    public async Task<CrmResumenDto> ResumenAsync(int codEmpresa)
    {
        using var response = await _http
            .GetAsync($"api/crm/resumen?codempresa={codEmpresa}")
            .ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content
            .ReadFromJsonAsync<CrmResumenDto>()
            .ConfigureAwait(false);
    }

    public async Task<CrmPagedResultDto<CrmCuentaListaDto>> CuentasAsync(
        int codEmpresa, string texto, int pagina = 1, int tamanoPagina = 100)
    {
        // Null text becomes an empty value, so texto is always present. Uri.EscapeDataString keeps
        // reserved characters from splitting the query; for example, "a&b" is sent as texto=a%26b.
        // With the defaults the query ends in pagina=1&tamanoPagina=100.
        var url = $"api/crm/cuentas?codempresa={codEmpresa}&texto={Uri.EscapeDataString(texto ?? "")}&pagina={pagina}&tamanoPagina={tamanoPagina}";
        using var response = await _http.GetAsync(url).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content
            .ReadFromJsonAsync<CrmPagedResultDto<CrmCuentaListaDto>>()
            .ConfigureAwait(false);
    }

    public async Task<CrmCuentaDetalleDto> CuentaAsync(int codEmpresa, Guid cuentaId)
    {
        // The Guid is interpolated in its default 36-character hyphenated form, which is the same
        // format used by every Guid route segment in this class.
        using var response = await _http.GetAsync($"api/crm/cuentas/{cuentaId}?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmCuentaDetalleDto>().ConfigureAwait(false);
    }

    public async Task<List<CrmEntidadVersionDto>> CuentaVersionesAsync(int codEmpresa, Guid cuentaId)
    {
        using var response = await _http.GetAsync($"api/crm/cuentas/{cuentaId}/versiones?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        // The ?? new() turns a null body into an empty list, so callers can enumerate without a
        // null check. The other list-returning methods repeat this pattern.
        return await response.Content.ReadFromJsonAsync<List<CrmEntidadVersionDto>>().ConfigureAwait(false) ?? new();
    }

    /// <summary>
    /// Importa un cliente del sistema legado como cuenta CRM.
    /// </summary>
    public Task<CrmCuentaListaDto> ImportarClienteAsync(CrmImportarClienteInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmCuentaListaDto>(HttpMethod.Post, "api/crm/cuentas/importar-cliente", input, idempotencyKey, HttpFactory.GuardadoPara(_http));

    public async Task<List<CrmLeadDto>> LeadsAsync(int codEmpresa, string estado = "")
    {
        // The limit is fixed at 250 and callers cannot change it. An empty or null estado is still
        // sent, as estado= with no value.
        var url = $"api/crm/leads?codempresa={codEmpresa}&estado={Uri.EscapeDataString(estado ?? "")}&limite=250";
        using var response = await _http.GetAsync(url).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmLeadDto>>().ConfigureAwait(false) ?? new();
    }

    /// <summary>
    /// Creation goes through SendJsonAsync, so a failure surfaces as HttpRequestException rather
    /// than CrmApiException.
    /// </summary>
    public Task<CrmLeadDto> CrearLeadAsync(CrmLeadCrearInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmLeadDto>(HttpMethod.Post, "api/crm/leads", input, idempotencyKey);

    public Task<CrmOportunidadDto> ConvertirLeadAsync(Guid leadId, CrmLeadConvertirInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmOportunidadDto>(HttpMethod.Post, $"api/crm/leads/{leadId}/convertir", input, idempotencyKey);

    /// <summary>
    /// Uses the same route as PipelinesTipadoAsync. The two differ only in how an error status is
    /// reported.
    /// </summary>
    public async Task<List<CrmPipelineDto>> PipelinesAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/pipelines?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmPipelineDto>>().ConfigureAwait(false) ?? new();
    }

    /// <summary>
    /// Uses the same route as OportunidadesTipadoAsync. Here an error throws HttpRequestException
    /// and carries none of the server's error details.
    /// </summary>
    public async Task<List<CrmOportunidadDto>> OportunidadesAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/oportunidades?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmOportunidadDto>>().ConfigureAwait(false) ?? new();
    }

    /// <summary>
    /// Uses the same PUT route as CambiarEtapaTipadoAsync. On failure this version loses the
    /// server's code and currentVersion, because EnsureSuccessStatusCode discards the body.
    /// </summary>
    public Task<CrmOportunidadDto> CambiarEtapaAsync(Guid oportunidadId, CrmOportunidadCambiarEtapaInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmOportunidadDto>(HttpMethod.Put, $"api/crm/oportunidades/{oportunidadId}/etapa", input, idempotencyKey);

    public async Task<CrmPrivacidadResumenDto> PrivacidadAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/privacidad/resumen?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmPrivacidadResumenDto>().ConfigureAwait(false);
    }

    public async Task<List<CrmSolicitudTitularDto>> SolicitudesAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/privacidad/solicitudes?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmSolicitudTitularDto>>().ConfigureAwait(false) ?? new();
    }

    public Task<CrmSolicitudTitularDto> CrearSolicitudAsync(CrmSolicitudTitularInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmSolicitudTitularDto>(HttpMethod.Post, "api/crm/privacidad/solicitudes", input, idempotencyKey);

    /// <summary>
    /// This is the only read in the class that sends no codempresa parameter.
    /// </summary>
    public async Task<CrmAutomotrizEstadoDto> AutomotrizEstadoAsync()
    {
        using var response = await _http.GetAsync("api/crm/automotriz/estado").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmAutomotrizEstadoDto>().ConfigureAwait(false);
    }

    public async Task<CrmAutomotrizResumenDto> AutomotrizResumenAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/automotriz/resumen?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmAutomotrizResumenDto>().ConfigureAwait(false);
    }

    public async Task<CrmAutomotrizCatalogosDto> AutomotrizCatalogosAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/automotriz/catalogos?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmAutomotrizCatalogosDto>().ConfigureAwait(false);
    }

    /// <summary>
    /// The default limit is 50. The value is passed to the server unchanged, so any range checking
    /// on it happens there.
    /// </summary>
    public async Task<List<CrmRepuestoDto>> RepuestosAsync(int codEmpresa, string texto, int limite = 50)
    {
        var url = $"api/crm/automotriz/repuestos?codempresa={codEmpresa}&texto={Uri.EscapeDataString(texto ?? "")}&limite={limite}";
        using var response = await _http.GetAsync(url).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmRepuestoDto>>().ConfigureAwait(false) ?? new();
    }

    public async Task<List<CrmVehiculoDto>> VehiculosAsync(int codEmpresa, string texto, Guid? cuentaId = null, int limite = 200)
    {
        // cuentaId is appended only when it has a value, so a null filter omits the parameter
        // instead of sending an empty one. With a value, the URL ends in &limite=200&cuentaId=
        // followed by the hyphenated Guid.
        var url = $"api/crm/vehiculos?codempresa={codEmpresa}&texto={Uri.EscapeDataString(texto ?? "")}&limite={limite}" + (cuentaId.HasValue ? $"&cuentaId={cuentaId}" : "");
        using var response = await _http.GetAsync(url).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmVehiculoDto>>().ConfigureAwait(false) ?? new();
    }

    public async Task<CrmVehiculoDetalleDto> VehiculoAsync(int codEmpresa, Guid vehiculoId)
    {
        using var response = await _http.GetAsync($"api/crm/vehiculos/{vehiculoId}?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmVehiculoDetalleDto>().ConfigureAwait(false);
    }

    /// <summary>
    /// Creation POSTs to the collection, while ActualizarVehiculoAsync PUTs to the item route. Both
    /// take the same input DTO and return the saved detail.
    /// </summary>
    public Task<CrmVehiculoDetalleDto> CrearVehiculoAsync(CrmVehiculoGuardarInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmVehiculoDetalleDto>(HttpMethod.Post, "api/crm/vehiculos", input, idempotencyKey);

    public Task<CrmVehiculoDetalleDto> ActualizarVehiculoAsync(Guid vehiculoId, CrmVehiculoGuardarInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmVehiculoDetalleDto>(HttpMethod.Put, $"api/crm/vehiculos/{vehiculoId}", input, idempotencyKey);

    /// <summary>
    /// A change of owner is a POST to its own sub-route, not part of the general update.
    /// </summary>
    public Task<CrmVehiculoDetalleDto> CambiarPropietarioVehiculoAsync(Guid vehiculoId, CrmVehiculoPropietarioInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmVehiculoDetalleDto>(HttpMethod.Post, $"api/crm/vehiculos/{vehiculoId}/propietario", input, idempotencyKey);

    public async Task<List<CrmOrdenTrabajoDto>> OrdenesTrabajoAsync(int codEmpresa, string estado, string texto, int limite = 200)
    {
        // estado and texto are escaped separately and always sent, and each is empty when null.
        var url = $"api/crm/ordenes-trabajo?codempresa={codEmpresa}&estado={Uri.EscapeDataString(estado ?? "")}&texto={Uri.EscapeDataString(texto ?? "")}&limite={limite}";
        using var response = await _http.GetAsync(url).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<CrmOrdenTrabajoDto>>().ConfigureAwait(false) ?? new();
    }

    /// <summary>
    /// The detail read returns the same DTO type as the list entries.
    /// </summary>
    public async Task<CrmOrdenTrabajoDto> OrdenTrabajoAsync(int codEmpresa, Guid ordenId)
    {
        using var response = await _http.GetAsync($"api/crm/ordenes-trabajo/{ordenId}?codempresa={codEmpresa}").ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CrmOrdenTrabajoDto>().ConfigureAwait(false);
    }

    public Task<CrmOrdenTrabajoDto> CrearOrdenTrabajoAsync(CrmOrdenTrabajoCrearInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmOrdenTrabajoDto>(HttpMethod.Post, "api/crm/ordenes-trabajo", input, idempotencyKey);

    public Task<CrmOrdenTrabajoDto> CambiarEstadoOrdenTrabajoAsync(Guid ordenId, CrmOrdenTrabajoEstadoInputDto input, string idempotencyKey)
        => SendJsonAsync<CrmOrdenTrabajoDto>(HttpMethod.Put, $"api/crm/ordenes-trabajo/{ordenId}/estado", input, idempotencyKey);

    /// <summary>
    /// This is the write path for the earlier methods. The input is always serialized as the body,
    /// the key is applied before sending, and the http parameter overrides _http only when
    /// supplied. The only caller that supplies it is ImportarClienteAsync, which passes the client
    /// returned by HttpFactory.GuardadoPara.
    /// </summary>
    private async Task<T> SendJsonAsync<T>(HttpMethod method, string ruta, object input, string idempotencyKey, HttpClient http = null)
    {
        // The request message is disposed when the method returns, which happens after the
        // response body has been read.
        using var request = new HttpRequestMessage(method, ruta);
        request.Content = JsonContent.Create(input);
        IdempotencyKeyHelper.Apply(request, idempotencyKey);
        // When the override is null, the shared _http client is used.
        using var response = await (http ?? _http).SendAsync(request).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
    }

    // ---------------- Cliente unificado CRM <-> legado ----------------

    public async Task<List<CrmClienteLegacyDto>> ClientesLegacyAsync(int codEmpresa, string texto, int limite = 30)
    {
        // The default limit is 30. From here on, most reads go through GetCrmAsync, so errors
        // arrive as CrmApiException.
        var url = $"api/crm/clientes-legacy?codempresa={codEmpresa}&texto={Uri.EscapeDataString(texto ?? "")}&limite={limite}";
        return await GetCrmAsync<List<CrmClienteLegacyDto>>(url).ConfigureAwait(false) ?? new();
    }

    /// <summary>
    /// codCliente is trimmed and then escaped into the path. For example, " 001 " becomes 001, and
    /// a slash becomes %2F instead of starting a new segment. A null or blank code leaves the
    /// segment empty. The request carries no body because input is null.
    /// </summary>
    public Task<CrmCuentaListaDto> AsegurarCuentaClienteAsync(int codEmpresa, string codCliente, string idempotencyKey)
        => SendCrmAsync<CrmCuentaListaDto>(HttpMethod.Post,
            $"api/crm/clientes/{Uri.EscapeDataString((codCliente ?? "").Trim())}/asegurar-cuenta?codempresa={codEmpresa}",
            null, idempotencyKey);

    /// <summary>
    /// The default window is 12 months, sent unchanged as meses.
    /// </summary>
    public Task<CrmFichaClienteDto> FichaClienteAsync(int codEmpresa, string codCliente, int meses = 12)
        => GetCrmAsync<CrmFichaClienteDto>($"api/crm/clientes/{Uri.EscapeDataString((codCliente ?? "").Trim())}/ficha?codempresa={codEmpresa}&meses={meses}");

    public async Task<List<CrmVendedorDto>> VendedoresAsync(int codEmpresa)
        => await GetCrmAsync<List<CrmVendedorDto>>($"api/crm/vendedores?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    public Task<CrmCuentaListaDto> AsignarResponsableAsync(Guid cuentaId, CrmAsignarResponsableInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmCuentaListaDto>(HttpMethod.Put, $"api/crm/cuentas/{cuentaId}/responsable", input, idempotencyKey);

    public Task<CrmCuentaListaDto> VincularClienteAsync(Guid cuentaId, CrmVincularClienteInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmCuentaListaDto>(HttpMethod.Post, $"api/crm/cuentas/{cuentaId}/vincular-cliente", input, idempotencyKey);

    public Task<CrmContactoDto> ActualizarContactoAsync(Guid contactoId, CrmContactoActualizarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmContactoDto>(HttpMethod.Put, $"api/crm/contactos/{contactoId}", input, idempotencyKey);

    public Task<CrmContactoDto> CambiarEstadoContactoAsync(Guid contactoId, CrmContactoEstadoInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmContactoDto>(HttpMethod.Put, $"api/crm/contactos/{contactoId}/estado", input, idempotencyKey);

    /// <summary>
    /// The read helper converts an error status through LanzarSiErrorAsync before deserializing, so
    /// a returned value always comes from a 2xx response. It can still be null if the body is JSON
    /// null, and an empty 2xx body makes ReadFromJsonAsync throw.
    /// </summary>
    private async Task<T> GetCrmAsync<T>(string ruta)
    {
        using var response = await _http.GetAsync(ruta).ConfigureAwait(false);
        await LanzarSiErrorAsync(response).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike SendJsonAsync, a null input sends the request with no content at all.
    /// AsegurarCuentaClienteAsync and MarcarRecordatoriosVistosAsync rely on this. This helper
    /// always uses _http.
    /// </summary>
    private async Task<T> SendCrmAsync<T>(HttpMethod method, string ruta, object input, string idempotencyKey)
    {
        using var request = new HttpRequestMessage(method, ruta);
        if (input != null) request.Content = JsonContent.Create(input);
        // The caller's key is passed to IdempotencyKeyHelper.Apply before sending. Most callers
        // supply their own key, while VistaPreviaSegmentoAsync and WhatsAppEnlaceAsync create a
        // new one for every call.
        IdempotencyKeyHelper.Apply(request, idempotencyKey);
        using var response = await _http.SendAsync(request).ConfigureAwait(false);
        await LanzarSiErrorAsync(response).ConfigureAwait(false);
        // For MarcarRecordatoriosVistosAsync, T is int, so the body must be a bare JSON number.
        return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
    }

    /// <summary>
    /// Traduce un HttpResponseMessage no satisfactorio en <see cref="CrmApiException"/>, extrayendo el cuerpo
    /// de error de los endpoints CRM (ProblemDetails con propiedades extra <c>code</c>/<c>currentVersion</c>).
    /// </summary>
    internal static async Task LanzarSiErrorAsync(HttpResponseMessage response)
    {
        // On success the method returns without touching the content, leaving the body for the
        // caller's deserialization.
        if (response.IsSuccessStatusCode) return;
        // These defaults (no message, empty code, no version) remain if the body is missing,
        // blank, unreadable, or lacks the fields.
        string mensaje = null;
        string codigo = "";
        int? versionActual = null;
        try
        {
            // Content is checked for null before reading, so a response without content falls
            // through to the generic message.
            var raw = response.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
            if (!string.IsNullOrWhiteSpace(raw))
            {
                // System.Text.Json matches property names case-sensitively by default. That is why
                // CrmErrorCuerpo names its properties exactly as the JSON fields are written.
                var body = JsonSerializer.Deserialize<CrmErrorCuerpo>(raw);
                if (body != null)
                {
                    // The message is taken from error, then detail, then title, skipping blank
                    // values. For example, {"title":"Conflict","detail":" "} yields Conflict, and
                    // if all three are blank the message stays empty.
                    mensaje = !string.IsNullOrWhiteSpace(body.error) ? body.error : (!string.IsNullOrWhiteSpace(body.detail) ? body.detail : body.title);
                    // The code is trimmed and never null. For example, " X1 " becomes X1, and a
                    // missing code becomes "".
                    codigo = (body.code ?? "").Trim();
                    // The version is passed to the exception unchanged, and stays null when the
                    // field is absent.
                    versionActual = body.currentVersion;
                }
            }
        }
        catch { /* cuerpo ilegible: se usa mensaje genérico */ }
        // If reading or deserializing throws, the catch leaves all three defaults in place,
        // because the fields are assigned only after Deserialize succeeds. The fallback then uses
        // the status: 404 with reason "Not Found" gives "HTTP 404: Not Found", and a null reason
        // phrase gives "HTTP 404: error".
        if (string.IsNullOrWhiteSpace(mensaje)) mensaje = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase ?? "error"}";
        // Reaching this line always throws. The exception carries the numeric status, the trimmed
        // code (possibly empty), the trimmed message, and the version (possibly null).
        throw new CrmApiException((int)response.StatusCode, codigo, mensaje.Trim(), versionActual);
    }

    /// <summary>
    /// Holds the error body shape: the ProblemDetails fields title and detail, plus error, code and
    /// currentVersion. Because currentVersion is nullable, an absent field stays null, while a
    /// non-numeric value makes Deserialize throw and the catch above absorbs it.
    /// </summary>
    private sealed class CrmErrorCuerpo
    {
        public string error { get; set; }
        public string code { get; set; }
        public string detail { get; set; }
        public string title { get; set; }
        public int? currentVersion { get; set; }
    }

    // ---------------- marketing, etiquetas, segmentos, campañas y WhatsApp ----------------

    public Task<CrmMarketingConfiguracionDto> MarketingConfiguracionAsync(int codEmpresa)
        => GetCrmAsync<CrmMarketingConfiguracionDto>($"api/crm/marketing/configuracion?codempresa={codEmpresa}");

    /// <summary>
    /// Writes with PUT to the same route that MarketingConfiguracionAsync reads, without an id in
    /// the path.
    /// </summary>
    public Task<CrmMarketingConfiguracionDto> GuardarMarketingConfiguracionAsync(CrmMarketingConfiguracionInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmMarketingConfiguracionDto>(HttpMethod.Put, "api/crm/marketing/configuracion", input, idempotencyKey);

    /// <summary>
    /// Booleans are written as lowercase true and false on purpose, because bool.ToString() would
    /// produce True and False.
    /// </summary>
    public async Task<List<CrmEtiquetaDto>> EtiquetasAsync(int codEmpresa, bool incluirInactivas = false)
        => await GetCrmAsync<List<CrmEtiquetaDto>>($"api/crm/etiquetas?codempresa={codEmpresa}&incluirInactivas={(incluirInactivas ? "true" : "false")}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// A null id creates the tag with a POST to the collection; a value updates it with a PUT to
    /// that item. For example, etiquetaId 7 targets api/crm/etiquetas/7. Tags use int ids, while
    /// segments and campaigns use Guid ids.
    /// </summary>
    public Task<CrmEtiquetaDto> GuardarEtiquetaAsync(int? etiquetaId, CrmEtiquetaInputDto input, string idempotencyKey)
        => etiquetaId.HasValue
            ? SendCrmAsync<CrmEtiquetaDto>(HttpMethod.Put, $"api/crm/etiquetas/{etiquetaId.Value}", input, idempotencyKey)
            : SendCrmAsync<CrmEtiquetaDto>(HttpMethod.Post, "api/crm/etiquetas", input, idempotencyKey);

    /// <summary>
    /// Assignment returns a result DTO rather than the tag itself.
    /// </summary>
    public Task<CrmEtiquetaAsignarResultadoDto> AsignarEtiquetaAsync(CrmEtiquetaAsignarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmEtiquetaAsignarResultadoDto>(HttpMethod.Post, "api/crm/etiquetas/asignar", input, idempotencyKey);

    /// <summary>
    /// Reads the tags of a single account, with the empty-list fallback.
    /// </summary>
    public async Task<List<CrmEtiquetaDto>> EtiquetasDeCuentaAsync(int codEmpresa, Guid cuentaId)
        => await GetCrmAsync<List<CrmEtiquetaDto>>($"api/crm/cuentas/{cuentaId}/etiquetas?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// Uses the same lowercase boolean formatting as EtiquetasAsync, under the parameter name
    /// incluirInactivos.
    /// </summary>
    public async Task<List<CrmSegmentoDto>> SegmentosAsync(int codEmpresa, bool incluirInactivos = false)
        => await GetCrmAsync<List<CrmSegmentoDto>>($"api/crm/segmentos?codempresa={codEmpresa}&incluirInactivos={(incluirInactivos ? "true" : "false")}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// Uses the same create-or-update split as GuardarEtiquetaAsync, keyed by a nullable Guid.
    /// </summary>
    public Task<CrmSegmentoDto> GuardarSegmentoAsync(Guid? segmentoId, CrmSegmentoInputDto input, string idempotencyKey)
        => segmentoId.HasValue
            ? SendCrmAsync<CrmSegmentoDto>(HttpMethod.Put, $"api/crm/segmentos/{segmentoId.Value}", input, idempotencyKey)
            : SendCrmAsync<CrmSegmentoDto>(HttpMethod.Post, "api/crm/segmentos", input, idempotencyKey);

    /// <summary>Solo vista previa (sin guardar): cuenta destinatarios aplicables con los criterios actuales.</summary>
    public Task<CrmSegmentoVistaPreviaDto> VistaPreviaSegmentoAsync(CrmSegmentoVistaPreviaInputDto input)
        => SendCrmAsync<CrmSegmentoVistaPreviaDto>(HttpMethod.Post, "api/crm/segmentos/vista-previa", input, IdempotencyKeyHelper.NewKey());

    /// <summary>
    /// Returns the preview DTO for a saved segment. It requests at most limite members, 200 by
    /// default.
    /// </summary>
    public Task<CrmSegmentoVistaPreviaDto> MiembrosSegmentoAsync(int codEmpresa, Guid segmentoId, int limite = 200)
        => GetCrmAsync<CrmSegmentoVistaPreviaDto>($"api/crm/segmentos/{segmentoId}/miembros?codempresa={codEmpresa}&limite={limite}");

    /// <summary>
    /// An empty estado is still sent, so the parameter is always present.
    /// </summary>
    public async Task<List<CrmCampaniaDto>> CampaniasAsync(int codEmpresa, string estado = "")
        => await GetCrmAsync<List<CrmCampaniaDto>>($"api/crm/campanias?codempresa={codEmpresa}&estado={Uri.EscapeDataString(estado ?? "")}").ConfigureAwait(false) ?? new();

    public Task<CrmCampaniaDto> CampaniaAsync(int codEmpresa, Guid campaniaId)
        => GetCrmAsync<CrmCampaniaDto>($"api/crm/campanias/{campaniaId}?codempresa={codEmpresa}");

    /// <summary>
    /// Uses the same create-or-update split: a null campaniaId POSTs, a value PUTs to the item
    /// route.
    /// </summary>
    public Task<CrmCampaniaDto> GuardarCampaniaAsync(Guid? campaniaId, CrmCampaniaInputDto input, string idempotencyKey)
        => campaniaId.HasValue
            ? SendCrmAsync<CrmCampaniaDto>(HttpMethod.Put, $"api/crm/campanias/{campaniaId.Value}", input, idempotencyKey)
            : SendCrmAsync<CrmCampaniaDto>(HttpMethod.Post, "api/crm/campanias", input, idempotencyKey);

    public Task<CrmCampaniaDto> CambiarEstadoCampaniaAsync(Guid campaniaId, CrmCampaniaEstadoInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmCampaniaDto>(HttpMethod.Put, $"api/crm/campanias/{campaniaId}/estado", input, idempotencyKey);

    /// <summary>
    /// Attribution is a POST that returns the updated campaign.
    /// </summary>
    public Task<CrmCampaniaDto> AtribuirCampaniaAsync(Guid campaniaId, CrmCampaniaAtribuirInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmCampaniaDto>(HttpMethod.Post, $"api/crm/campanias/{campaniaId}/atribuir", input, idempotencyKey);

    /// <summary>
    /// The send preview is a plain GET, so it needs no idempotency key, unlike EnviarCampaniaAsync.
    /// </summary>
    public Task<CrmCampaniaEnvioPreviaDto> VistaPreviaEnvioAsync(int codEmpresa, Guid campaniaId)
        => GetCrmAsync<CrmCampaniaEnvioPreviaDto>($"api/crm/campanias/{campaniaId}/envios/vista-previa?codempresa={codEmpresa}");

    /// <summary>
    /// Sending uses the caller's key and returns a result DTO, not the campaign.
    /// </summary>
    public Task<CrmCampaniaEnvioResultadoDto> EnviarCampaniaAsync(Guid campaniaId, CrmCampaniaEnviarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmCampaniaEnvioResultadoDto>(HttpMethod.Post, $"api/crm/campanias/{campaniaId}/envios", input, idempotencyKey);

    /// <summary>
    /// The default limit is 500, the largest default of any method in the class.
    /// </summary>
    public async Task<List<CrmCampaniaEnvioDto>> EnviosCampaniaAsync(int codEmpresa, Guid campaniaId, int limite = 500)
        => await GetCrmAsync<List<CrmCampaniaEnvioDto>>($"api/crm/campanias/{campaniaId}/envios?codempresa={codEmpresa}&limite={limite}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// A new key from IdempotencyKeyHelper.NewKey is created on every call, as in
    /// VistaPreviaSegmentoAsync, so two calls never share a key and callers cannot supply one.
    /// </summary>
    public Task<CrmWhatsAppEnlaceDto> WhatsAppEnlaceAsync(Guid contactoId, CrmWhatsAppEnlaceInputDto input)
        => SendCrmAsync<CrmWhatsAppEnlaceDto>(HttpMethod.Post, $"api/crm/contactos/{contactoId}/whatsapp", input, IdempotencyKeyHelper.NewKey());

    // ---------------- Gaps funcionales: actividades, cotización, kilometraje, avisos, correo y ficha ----------------

    /// <summary>Actividades ligadas a una entidad del CRM.</summary>
    public async Task<List<CrmActividadDetalleDto>> ActividadesDeEntidadAsync(int codEmpresa, string entidadTipo, Guid entidadId, bool incluirRelacionadas = false)
        => await GetCrmAsync<List<CrmActividadDetalleDto>>($"api/crm/actividades?codempresa={codEmpresa}&entidadTipo={Uri.EscapeDataString(entidadTipo ?? "")}&entidadId={entidadId}" + (incluirRelacionadas ? "&incluirRelacionadas=true" : "")).ConfigureAwait(false) ?? new();

    // ---------------- actividades comerciales, aprobaciones y timeline ----------------

    public Task<CrmActividadRegistroResultadoDto> RegistrarActividadAsync(CrmActividadRegistrarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadRegistroResultadoDto>(HttpMethod.Post, "api/crm/actividades/registrar", input, idempotencyKey);

    /// <summary>
    /// Closing an activity returns a registration result DTO, while the state, reschedule and
    /// reassign operations below return the activity detail.
    /// </summary>
    public Task<CrmActividadRegistroResultadoDto> CerrarActividadAsync(Guid actividadId, CrmActividadCerrarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadRegistroResultadoDto>(HttpMethod.Put, $"api/crm/actividades/{actividadId}/cerrar", input, idempotencyKey);

    public Task<CrmActividadDetalleDto> CambiarEstadoActividadAsync(Guid actividadId, CrmActividadEstadoInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadDetalleDto>(HttpMethod.Put, $"api/crm/actividades/{actividadId}/estado", input, idempotencyKey);

    public Task<CrmActividadDetalleDto> ReprogramarActividadAsync(Guid actividadId, CrmActividadReprogramarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadDetalleDto>(HttpMethod.Put, $"api/crm/actividades/{actividadId}/reprogramar", input, idempotencyKey);

    /// <summary>
    /// Reassignment targets are expected to come from UsuariosCrmAsync.
    /// </summary>
    public Task<CrmActividadDetalleDto> ReasignarActividadAsync(Guid actividadId, CrmActividadReasignarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadDetalleDto>(HttpMethod.Put, $"api/crm/actividades/{actividadId}/reasignar", input, idempotencyKey);

    /// <summary>"Mis pendientes" del usuario del cliente en la empresa.</summary>
    public Task<CrmMisPendientesDto> MisPendientesAsync(int codEmpresa)
        => GetCrmAsync<CrmMisPendientesDto>($"api/crm/actividades/mias?codempresa={codEmpresa}");

    /// <summary>Conteo de pendientes "para mí".</summary>
    public Task<CrmPendientesConteoDto> ConteoPendientesAsync(int codEmpresa)
        => GetCrmAsync<CrmPendientesConteoDto>($"api/crm/actividades/mias/conteo?codempresa={codEmpresa}");

    /// <summary>Marca recordatorios vencidos como vistos. Devuelve cuántos pasaron a visto.</summary>
    public Task<int> MarcarRecordatoriosVistosAsync(int codEmpresa, string idempotencyKey)
        => SendCrmAsync<int>(HttpMethod.Post, $"api/crm/actividades/recordatorios/vistos?codempresa={codEmpresa}", null, idempotencyKey);

    /// <summary>Usuarios del mismo CodEmpresa disponibles para reasignar.</summary>
    public async Task<List<CrmUsuarioDto>> UsuariosCrmAsync(int codEmpresa)
        => await GetCrmAsync<List<CrmUsuarioDto>>($"api/crm/usuarios?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    /// <summary>Línea de tiempo paginada de un cliente legacy.</summary>
    public Task<CrmLineaTiempoDto> LineaTiempoClienteAsync(int codEmpresa, string codCliente, DateTime? desde, DateTime? hasta, string tipos, int pagina, int tamano)
    {
        // Paging values are sent as given, and each optional filter is appended only when present.
        var url = $"api/crm/clientes/{Uri.EscapeDataString((codCliente ?? "").Trim())}/linea-tiempo?codempresa={codEmpresa}&pagina={pagina}&tamano={tamano}";
        // Dates are formatted with the invariant culture as yyyy-MM-dd, so the time of day is
        // dropped and the digits do not depend on the thread culture.
        if (desde.HasValue) url += "&desde=" + desde.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        if (hasta.HasValue) url += "&hasta=" + hasta.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        // tipos is skipped when null or whitespace and escaped otherwise, so commas in a list
        // arrive as %2C.
        if (!string.IsNullOrWhiteSpace(tipos)) url += "&tipos=" + Uri.EscapeDataString(tipos);
        return GetCrmAsync<CrmLineaTiempoDto>(url);
    }

    /// <summary>Expediente de un cliente legacy.</summary>
    public Task<CrmExpedienteDto> ExpedienteClienteAsync(int codEmpresa, string codCliente)
        => GetCrmAsync<CrmExpedienteDto>($"api/crm/clientes/{Uri.EscapeDataString((codCliente ?? "").Trim())}/expediente?codempresa={codEmpresa}");

    /// <summary>Búsqueda de clientes por texto.</summary>
    public async Task<List<CrmClienteBusquedaDto>> BuscarClientesAsync(int codEmpresa, string texto, int limite = 15)
        => await GetCrmAsync<List<CrmClienteBusquedaDto>>($"api/crm/clientes/buscar?codempresa={codEmpresa}&texto={Uri.EscapeDataString(texto ?? "")}&limite={limite}").ConfigureAwait(false) ?? new();

    /// <summary>Convierte un mensaje en actividad ligada.</summary>
    public Task<CrmActividadDetalleDto> CrearActividadDesdeMensajeAsync(CrmActividadDesdeMensajeInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadDetalleDto>(HttpMethod.Post, "api/crm/actividades/desde-mensaje", input, idempotencyKey);

    /// <summary>Registra el envío de una cotización de la oportunidad.</summary>
    public Task<CrmActividadDto> RegistrarEnvioCotizacionAsync(Guid oportunidadId, CrmRegistrarEnvioCotizacionInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmActividadDto>(HttpMethod.Post, $"api/crm/oportunidades/{oportunidadId}/envios-cotizacion", input, idempotencyKey);

    /// <summary>
    /// entidadId is a string here and is escaped, unlike the Guid entity id sent by
    /// ActividadesDeEntidadAsync.
    /// </summary>
    public async Task<List<CrmAprobacionDto>> AprobacionesAsync(int codEmpresa, string entidadTipo, string entidadId)
        => await GetCrmAsync<List<CrmAprobacionDto>>($"api/crm/aprobaciones?codempresa={codEmpresa}&entidadTipo={Uri.EscapeDataString(entidadTipo ?? "")}&entidadId={Uri.EscapeDataString(entidadId ?? "")}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// Requesting an approval is a POST; resolving one is a PUT on its resolver sub-route.
    /// </summary>
    public Task<CrmAprobacionDto> SolicitarAprobacionAsync(CrmAprobacionSolicitarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmAprobacionDto>(HttpMethod.Post, "api/crm/aprobaciones", input, idempotencyKey);

    public Task<CrmAprobacionDto> ResolverAprobacionAsync(Guid aprobacionId, CrmAprobacionResolverInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmAprobacionDto>(HttpMethod.Put, $"api/crm/aprobaciones/{aprobacionId}/resolver", input, idempotencyKey);

    /// <summary>Registra un kilometraje del vehículo.</summary>
    public Task<CrmVehiculoDetalleDto> RegistrarKilometrajeVehiculoAsync(Guid vehiculoId, CrmVehiculoKilometrajeInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmVehiculoDetalleDto>(HttpMethod.Post, $"api/crm/vehiculos/{vehiculoId}/kilometraje", input, idempotencyKey);

    /// <summary>
    /// Repeats the GetCrmAsync steps inline, with the same LanzarSiErrorAsync check before
    /// deserialization.
    /// </summary>
    public async Task<CrmReparacionAvisoConfigDto> AvisosReparacionConfiguracionAsync(int codEmpresa)
    {
        using var response = await _http.GetAsync($"api/crm/reparaciones/avisos/configuracion?codempresa={codEmpresa}").ConfigureAwait(false);
        await LanzarSiErrorAsync(response).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<CrmReparacionAvisoConfigDto>().ConfigureAwait(false);
    }

    /// <summary>
    /// The same DTO type serves as both input and result.
    /// </summary>
    public Task<CrmReparacionAvisoConfigDto> GuardarAvisosReparacionConfiguracionAsync(CrmReparacionAvisoConfigDto input, string idempotencyKey)
        => SendCrmAsync<CrmReparacionAvisoConfigDto>(HttpMethod.Put, "api/crm/reparaciones/avisos/configuracion", input, idempotencyKey);

    /// <summary>
    /// The id is a long and is interpolated as plain digits in the path.
    /// </summary>
    public async Task<CrmCorreoDetalleDto> CorreoActividadAsync(int codEmpresa, long correoSolicitudId)
    {
        using var response = await _http.GetAsync($"api/crm/correos/{correoSolicitudId}?codempresa={codEmpresa}").ConfigureAwait(false);
        await LanzarSiErrorAsync(response).ConfigureAwait(false);
        // A JSON null body gives a null result here.
        return await response.Content.ReadFromJsonAsync<CrmCorreoDetalleDto>().ConfigureAwait(false);
    }

    // ---------------- Edición tipada de Lead / Oportunidad / Pipelines ----------------

    public Task<CrmLeadDto> ActualizarLeadAsync(Guid leadId, CrmLeadActualizarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmLeadDto>(HttpMethod.Put, $"api/crm/leads/{leadId}", input, idempotencyKey);

    /// <summary>
    /// State changes use their own sub-route, separate from the full update above.
    /// </summary>
    public Task<CrmLeadDto> CambiarEstadoLeadAsync(Guid leadId, CrmLeadEstadoInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmLeadDto>(HttpMethod.Put, $"api/crm/leads/{leadId}/estado", input, idempotencyKey);

    /// <summary>
    /// The full update uses the item route with PUT.
    /// </summary>
    public Task<CrmOportunidadDto> ActualizarOportunidadAsync(Guid oportunidadId, CrmOportunidadActualizarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmOportunidadDto>(HttpMethod.Put, $"api/crm/oportunidades/{oportunidadId}", input, idempotencyKey);

    /// <summary>
    /// Uses the same route as CambiarEtapaAsync, but errors become CrmApiException, so the server's
    /// code and currentVersion reach the caller.
    /// </summary>
    public Task<CrmOportunidadDto> CambiarEtapaTipadoAsync(Guid oportunidadId, CrmOportunidadCambiarEtapaInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmOportunidadDto>(HttpMethod.Put, $"api/crm/oportunidades/{oportunidadId}/etapa", input, idempotencyKey);

    // ---------------- "Mis oportunidades" ----------------

    /// <summary>Oportunidades del usuario del cliente en la empresa.</summary>
    public async Task<List<CrmOportunidadDto>> MisOportunidadesAsync(int codEmpresa)
        => await GetCrmAsync<List<CrmOportunidadDto>>($"api/crm/oportunidades/mias?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// Uses the same route as OportunidadesAsync, but errors are reported through
    /// LanzarSiErrorAsync.
    /// </summary>
    public async Task<List<CrmOportunidadDto>> OportunidadesTipadoAsync(int codEmpresa)
        => await GetCrmAsync<List<CrmOportunidadDto>>($"api/crm/oportunidades?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    // ---------------- documentos legacy ligados a la oportunidad ----------------

    public Task<CrmOportunidadDocumentosDto> DocumentosOportunidadAsync(int codEmpresa, Guid oportunidadId)
        => GetCrmAsync<CrmOportunidadDocumentosDto>($"api/crm/oportunidades/{oportunidadId}/documentos?codempresa={codEmpresa}");

    /// <summary>
    /// tipo is escaped and always sent, and is empty when null.
    /// </summary>
    public async Task<List<CrmOportunidadDocumentoDto>> CandidatosOportunidadAsync(int codEmpresa, Guid oportunidadId, string tipo)
        => await GetCrmAsync<List<CrmOportunidadDocumentoDto>>($"api/crm/oportunidades/{oportunidadId}/documentos/candidatos?codempresa={codEmpresa}&tipo={Uri.EscapeDataString(tipo ?? "")}").ConfigureAwait(false) ?? new();

    /// <summary>
    /// Linking and unlinking both return the whole document set of the opportunity.
    /// </summary>
    public Task<CrmOportunidadDocumentosDto> VincularDocumentoAsync(Guid oportunidadId, CrmVincularDocumentoInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmOportunidadDocumentosDto>(HttpMethod.Post, $"api/crm/oportunidades/{oportunidadId}/documentos", input, idempotencyKey);

    /// <summary>
    /// Unlinking is a POST to a desligar sub-route with an input body, keyed by the relation id
    /// rather than the document id.
    /// </summary>
    public Task<CrmOportunidadDocumentosDto> DesligarDocumentoAsync(Guid oportunidadId, Guid relacionDocumentoId, CrmDesligarDocumentoInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmOportunidadDocumentosDto>(HttpMethod.Post, $"api/crm/oportunidades/{oportunidadId}/documentos/{relacionDocumentoId}/desligar", input, idempotencyKey);

    /// <summary>
    /// The configuration view of pipelines uses its own route, separate from the plain list.
    /// </summary>
    public async Task<List<CrmPipelineDto>> PipelinesConfiguracionAsync(int codEmpresa)
        => await GetCrmAsync<List<CrmPipelineDto>>($"api/crm/pipelines/configuracion?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    public Task<CrmPipelineDto> CrearPipelineAsync(CrmPipelineGuardarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmPipelineDto>(HttpMethod.Post, "api/crm/pipelines", input, idempotencyKey);

    public Task<CrmPipelineDto> ActualizarPipelineAsync(int pipelineId, CrmPipelineGuardarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmPipelineDto>(HttpMethod.Put, $"api/crm/pipelines/{pipelineId}", input, idempotencyKey);

    /// <summary>
    /// Creating or updating a stage returns the whole pipeline DTO.
    /// </summary>
    public Task<CrmPipelineDto> CrearEtapaAsync(int pipelineId, CrmEtapaGuardarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmPipelineDto>(HttpMethod.Post, $"api/crm/pipelines/{pipelineId}/etapas", input, idempotencyKey);

    /// <summary>
    /// Stages are updated by their own int id at api/crm/etapas, without the pipeline id in the
    /// route.
    /// </summary>
    public Task<CrmPipelineDto> ActualizarEtapaAsync(int etapaId, CrmEtapaGuardarInputDto input, string idempotencyKey)
        => SendCrmAsync<CrmPipelineDto>(HttpMethod.Put, $"api/crm/etapas/{etapaId}", input, idempotencyKey);

    /// <summary>
    /// Uses the same route as PipelinesAsync, but errors go through LanzarSiErrorAsync.
    /// </summary>
    public async Task<List<CrmPipelineDto>> PipelinesTipadoAsync(int codEmpresa)
        => await GetCrmAsync<List<CrmPipelineDto>>($"api/crm/pipelines?codempresa={codEmpresa}").ConfigureAwait(false) ?? new();

    // ---------------- reportes del módulo ventas ----------------

    /// <summary>Reporte de ventas de la empresa para los últimos <paramref name="meses"/>.
    /// <paramref name="soloMias"/>: solo oportunidades del usuario.</summary>
    public Task<CrmReporteVentasDto> ReporteVentasAsync(int codEmpresa, bool soloMias, int meses)
        => GetCrmAsync<CrmReporteVentasDto>($"api/crm/reportes/ventas?codempresa={codEmpresa}&soloMias={(soloMias ? "true" : "false")}&meses={meses}");
}
