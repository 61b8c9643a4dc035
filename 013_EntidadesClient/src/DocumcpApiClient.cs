/*
 * Implements IDocumcpService as a thin HTTP client. Each method builds a relative URL under
 * api/documcp, sends a GET or POST through the HttpClient given at construction, checks the status
 * and reads the JSON body into a contract DTO or a primitive. String query values are sent as
 * empty when null and are percent-escaped, while integers go in as they are. Most calls throw on
 * any non-success status; only the table queries routed through GetTabla turn 404 and 400 into an
 * empty table. The two atomic writes post through HttpFactory.GuardadoPara instead, one of them
 * via the DurableHttpPostClient field.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client;

/// <summary>
/// Has no mutable state of its own; every method except AgregarAtomicoAsync issues one request and
/// disposes its response before returning.
/// </summary>
public class DocumcpApiClient : Entidades.Contracts.Services.IDocumcpService
{
    /// <summary>
    /// Every URL here is relative, so this client needs a BaseAddress; without one, HttpClient
    /// rejects the request with InvalidOperationException.
    /// </summary>
    private readonly HttpClient _http;

    /// <summary>
    /// Chains to the HttpClient overload with HttpFactory.Instance, so that instance goes through
    /// the same null check.
    /// </summary>
    public DocumcpApiClient() : this(HttpFactory.Instance) { }
    /// <summary>
    /// Field initializers run on both construction paths, so _durable is always set; only
    /// AgregarAtomicoAsync uses it.
    /// </summary>
    private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();


    public DocumcpApiClient(HttpClient http)
    {
        // A null client fails here at construction instead of later as a NullReferenceException on
        // the first request.
        _http = http ?? throw new System.ArgumentNullException(nameof(http));
    }

    /// <summary>
    /// Any non-2xx status throws HttpRequestException from EnsureSuccessStatusCode, and a JSON null
    /// body yields a default DocumcpDto, so callers never receive null.
    /// </summary>
    public async Task<Entidades.Contracts.Dtos.DocumcpDto> Top1ByTipoNumero(string tipodoc, int numero, int codempresa)
    {
        // EscapeDataString keeps reserved characters from breaking the query: "FACT PROV" is sent
        // as FACT%20PROV and "A&B" as A%26B, so the text after & is not read as a new parameter.
        var url = $"api/documcp/top1-by-tipo-numero?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}";
        // ConfigureAwait(false) lets the continuation run without the caller's synchronization
        // context; the using declaration disposes the response only after the body has been read.
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpDto();
    }

    /// <summary>
    /// Same error and null-body handling as Top1ByTipoNumero; in the query, codempresa comes before
    /// tipodoc, unlike the parameter order.
    /// </summary>
    public async Task<Entidades.Contracts.Dtos.DocumcpDto> Top1ByAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
    {
        var url = $"api/documcp/top1-by-asociado?tipodocaso={System.Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpDto();
    }

    /// <summary>
    /// There is no fallback for the int: a body that is JSON null or not a number makes
    /// ReadFromJsonAsync throw JsonException.
    /// </summary>
    public async Task<int> CantReg(int codempresa)
    {
        var url = $"api/documcp/cant-reg?codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// Returns a default DocumcpPosicionDto when the body is JSON null.
    /// </summary>
    public async Task<Entidades.Contracts.Dtos.DocumcpPosicionDto> ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina)
    {
        var url = $"api/documcp/obtener-posicion?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}&registrospagina={registrospagina}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpPosicionDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpPosicionDto();
    }

    /// <summary>
    /// Serves every method here that returns a DocumcpTablaDto; callers pass the fully built URL.
    /// </summary>
    private async Task<Entidades.Contracts.Dtos.DocumcpTablaDto> GetTabla(string url)
    {
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        // Treats 404 and 400 as no rows and returns an empty table without reading the body. This
        // check has to come before EnsureSuccessStatusCode, which would otherwise throw for both.
        if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            return new Entidades.Contracts.Dtos.DocumcpTablaDto();
        // Any other failure status, such as 500 or 401, still throws HttpRequestException.
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpTablaDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpTablaDto();
    }

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerTodos(int codempresa) =>
        GetTabla($"api/documcp/obtener-todos?codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerTodosTipoDoc(string tipo, int codempresa) =>
        GetTabla($"api/documcp/obtener-todos-tipodoc?tipo={System.Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}");

    /// <summary>
    /// The paged queries check the status themselves instead of going through GetTabla, so a 404 or
    /// 400 throws here rather than giving an empty result.
    /// </summary>
    public async Task<Entidades.Contracts.Dtos.DocumcpPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
    {
        var url = $"api/documcp/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpPaginadoResultDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpPaginadoResultDto();
    }

    /// <summary>
    /// strsql and strsql2 travel as escaped query-string values, so their whole text counts toward
    /// the URL length, and both are sent empty when null.
    /// </summary>
    public async Task<Entidades.Contracts.Dtos.DocumcpPaginadoResultDto> ObtenerTodosPaginadoBusqueda(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
    {
        var url = $"api/documcp/obtener-paginado-busqueda?strsql={System.Uri.EscapeDataString(strsql ?? "")}&strsql2={System.Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpPaginadoResultDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpPaginadoResultDto();
    }

    /// <summary>
    /// input is serialized as given, with no default object for null, unlike Agregar and the other
    /// write methods.
    /// </summary>
    public async Task<DocumcpVincularProveedorResultDto> VincularProveedorADELAsync(DocumcpVincularProveedorInputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/documcp/vincular-proveedor-adel", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<DocumcpVincularProveedorResultDto>().ConfigureAwait(false))
            ?? new DocumcpVincularProveedorResultDto();
    }

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerTodos2Tipo(int codempresa) =>
        GetTabla($"api/documcp/obtener-todos-2tipo?codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerPendientesGlobalFACT_PROVI(int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-global-fact-provi?codempresa={codempresa}");

    /// <summary>
    /// The pending-document queries share one pattern: integer keys go in unescaped, codproveedor
    /// is escaped and sent empty when null, and all of them go through GetTabla.
    /// </summary>
    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes?codpago={codpago}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesSP(int codpago, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-sp?codpago={codpago}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-placa-transporte?codpago={codpago}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-caja-chica?codpago={codpago}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-sin-factura?codpago={codpago}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-islr?codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-islr2?codretencion={codretencion}&codcompra={codcompra}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-islr3?codretencion={codretencion}&codcompra={codcompra}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-rimun?codrimun={codrimun}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    public Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa) =>
        GetTabla($"api/documcp/obtener-pendientes-riva?codriva={codriva}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

    /// <summary>
    /// A body that is missing or not a boolean throws JsonException instead of defaulting to false.
    /// </summary>
    public async Task<bool> ExisteReg(string tipodoc, int numero, int codempresa)
    {
        var url = $"api/documcp/existe?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    /// <summary>
    /// Three of the five keys are strings and are escaped; the int result is returned as the server
    /// sent it.
    /// </summary>
    public async Task<int> EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
    {
        var url = $"api/documcp/esta-repetido?codcompra={codcompra}&tipo={System.Uri.EscapeDataString(tipo ?? "")}&nrodoc={System.Uri.EscapeDataString(nrodoc ?? "")}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// Same query and result handling as EstaRepetido, on the esta-repetido-10 route.
    /// </summary>
    public async Task<int> EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
    {
        var url = $"api/documcp/esta-repetido-10?codcompra={codcompra}&tipo={System.Uri.EscapeDataString(tipo ?? "")}&nrodoc={System.Uri.EscapeDataString(nrodoc ?? "")}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// The two associated-existence checks send the same parameters and differ only in their route;
    /// a failure status throws rather than returning false.
    /// </summary>
    public async Task<bool> ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
    {
        var url = $"api/documcp/existe-reg-asociado?tipodocaso={System.Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    public async Task<bool> ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
    {
        var url = $"api/documcp/existe-reg-asociado2?tipodocaso={System.Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    /// <summary>
    /// A null input is replaced with a default DTO, so the body is always a JSON object; only the
    /// response status is checked.
    /// </summary>
    public async Task Agregar(Entidades.Contracts.Dtos.DocumcpAgregarInputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/documcp/agregar", input ?? new Entidades.Contracts.Dtos.DocumcpAgregarInputDto()).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Posts the whole list in one request.
    /// </summary>
    public async System.Threading.Tasks.Task<Entidades.Contracts.Dtos.ImportarCatalogoResultDto> ImportarAtomico(
        System.Collections.Generic.List<Entidades.Contracts.Dtos.DocumcpAgregarInputDto> items)
    {
        // Sends through HttpFactory.GuardadoPara(_http) instead of using _http directly, as
        // AgregarAtomicoAsync also does.
        using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/documcp/importar-atomico", items).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // No null fallback here: a JSON null body reaches the caller as null.
        return await resp.Content
            .ReadFromJsonAsync<Entidades.Contracts.Dtos.ImportarCatalogoResultDto>().ConfigureAwait(false);
    }

    public async Task Modificar(Entidades.Contracts.Dtos.DocumcpModificarInputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/documcp/modificar", input ?? new Entidades.Contracts.Dtos.DocumcpModificarInputDto()).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// The key goes in the query string, and the POST has no content.
    /// </summary>
    public async Task Eliminar(string tipodoc, int numero, int codempresa)
    {
        var url = $"api/documcp/eliminar?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}";
        using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Uses the same default for a null input as Agregar; only the status is checked.
    /// </summary>
    public async Task ActualizarSaldo(Entidades.Contracts.Dtos.DocumcpActualizarSaldoInputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/documcp/actualizar-saldo", input ?? new Entidades.Contracts.Dtos.DocumcpActualizarSaldoInputDto()).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Posting, status handling and deserialization are left to _durable.PostForResultAsync, and no
    /// default is substituted for a null result.
    /// </summary>
    public async Task<DocumcpAtomicoResultDto> AgregarAtomicoAsync(DocumcpAtomicoInputDto input)
    {
        var dest = HttpFactory.GuardadoPara(_http);
        return await _durable.PostForResultAsync<DocumcpAtomicoResultDto>(
            dest, "api/documcp/agregar-atomico",
            input ?? new DocumcpAtomicoInputDto()).ConfigureAwait(false);
    }

    /// <summary>
    /// ObtenerNumero_Otros below differs only in its route.
    /// </summary>
    public async Task<int> ObtenerNumero(string tipodoc, int codempresa)
    {
        var url = $"api/documcp/obtener-numero?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task<int> ObtenerNumero_Otros(string tipodoc, int codempresa)
    {
        var url = $"api/documcp/obtener-numero-otros?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// The documcc calls send tipodoc and numerodoc in a POST with no body; a failure status throws
    /// HttpRequestException.
    /// </summary>
    public async Task AnularDocumccAso(string tipodoc, int numerodoc, int codempresa)
    {
        var url = $"api/documcp/anular-documcc?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&numerodoc={numerodoc}&codempresa={codempresa}";
        using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ActivarDocumccAso(string tipodoc, int numerodoc, int codempresa)
    {
        var url = $"api/documcp/activar-documcc?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&numerodoc={numerodoc}&codempresa={codempresa}";
        using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Same bodiless POST as the documcc calls, keyed by tipodocaso and numerodocaso plus tipodoc.
    /// </summary>
    public async Task AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
    {
        var url = $"api/documcp/anular-documcp-aso?tipodocaso={System.Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}";
        using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
    {
        var url = $"api/documcp/activar-documcp-aso?tipodocaso={System.Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}";
        using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Unlike the anular and activar calls, this one reads a result back and returns an empty DTO
    /// when the body is JSON null.
    /// </summary>
    public async Task<Entidades.Contracts.Dtos.DocumcpCrearRetencionResultDto> spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa)
    {
        var url = $"api/documcp/crear-retencion-cxp?tipodoc={System.Uri.EscapeDataString(tipodoc ?? "")}&coddoc={coddoc}&codempresa={codempresa}";
        using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return (await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.DocumcpCrearRetencionResultDto>().ConfigureAwait(false)) ?? new Entidades.Contracts.Dtos.DocumcpCrearRetencionResultDto();
    }

    public async Task<int> ObtenerNumeroAdelanto(int codpago, int codempresa)
    {
        var url = $"api/documcp/obtener-numero-adelanto?codpago={codpago}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// Handles the input the same way as Agregar, but reads the reply as an int for the caller.
    /// </summary>
    public async Task<int> AgregarSP(Entidades.Contracts.Dtos.DocumcpAgregarInputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/documcp/agregar-sp", input ?? new Entidades.Contracts.Dtos.DocumcpAgregarInputDto()).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// Takes DocumcpAgregarInputDto, the same type as AgregarSP, not DocumcpModificarInputDto.
    /// </summary>
    public async Task ModificarSP(Entidades.Contracts.Dtos.DocumcpAgregarInputDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/documcp/modificar-sp", input ?? new Entidades.Contracts.Dtos.DocumcpAgregarInputDto()).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<string> CodigoImpuestoExento()
    {
        using var resp = await _http.GetAsync("api/documcp/codigo-impuesto-exento").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // A JSON null body becomes an empty string, so callers always get a non-null string.
        return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
    }
}
