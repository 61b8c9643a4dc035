/*
 * Implements IRhIngresosService as HTTP POSTs of JSON bodies, replacing any null input with an
 * empty DTO. Queries and the Agregar and GuardarAtomico writes go straight through _http and throw
 * on any non-success status. CrearV2, Anular, Activar and SembrarConceptos are handed to a
 * DurableHttpPostClient together with the HttpClient it should use. With the default constructor,
 * _http is HttpFactory.Instance and _atomicHttp is HttpFactory.LongInstance.
 */
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Threading.Tasks;

namespace Entidades.Client;

// ============================================================
//  RhIngresosApiClient — cliente HTTP para la API de RH-Ingresos
// ============================================================
public class RhIngresosApiClient : IRhIngresosService
{
    /// <summary>
    /// _atomicHttp serves only CrearV2, Anular and Activar; GuardarAtomico and SembrarConceptos use
    /// _http.
    /// </summary>
    private readonly System.Net.Http.HttpClient _http;
    private readonly System.Net.Http.HttpClient _atomicHttp;
    private readonly DurableHttpPostClient _durable;

    public RhIngresosApiClient()
        : this(HttpFactory.Instance, HttpFactory.LongInstance, null)
    {
    }

    /// <summary>
    /// A single client is used for both roles.
    /// </summary>
    public RhIngresosApiClient(System.Net.Http.HttpClient http, DurableHttpPostClient durable = null)
        : this(http, http, durable)
    {
    }

    public RhIngresosApiClient(
        System.Net.Http.HttpClient http,
        System.Net.Http.HttpClient atomicHttp,
        DurableHttpPostClient durable = null)
    {
        _http = http ?? throw new System.ArgumentNullException(nameof(http));
        _atomicHttp = atomicHttp ?? throw new System.ArgumentNullException(nameof(atomicHttp));
        // A null durable client is replaced by a default one, while null HttpClients are rejected.
        _durable = durable ?? new DurableHttpPostClient();
    }

    public async Task<int> ObtenerNumero(RhIngresosEmpresaInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/obtener-numero", input ?? new RhIngresosEmpresaInputDto())
            .ConfigureAwait(false);
        // EnsureSuccessStatusCode throws HttpRequestException on any non-2xx reply, so a failed
        // call never returns a default number.
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task<RhIngresosTablaDto> ObtenerConceptos(RhIngresosEmpresaInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/obtener-conceptos", input ?? new RhIngresosEmpresaInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // A JSON null body becomes an empty table DTO, which ToDt in RhIngresos turns into an
        // empty DataTable.
        return await resp.Content.ReadFromJsonAsync<RhIngresosTablaDto>().ConfigureAwait(false)
            ?? new RhIngresosTablaDto();
    }

    public async Task<RhIngresosTablaDto> ObtenerPorEmpleado(RhIngresosPorEmpleadoInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/obtener-por-empleado", input ?? new RhIngresosPorEmpleadoInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RhIngresosTablaDto>().ConfigureAwait(false)
            ?? new RhIngresosTablaDto();
    }

    public async Task<bool> ExisteConcepto(RhIngresosExisteConceptoInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/existe-concepto", input ?? new RhIngresosExisteConceptoInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    public async Task Agregar(RhIngresosDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/agregar", input ?? new RhIngresosDto())
            .ConfigureAwait(false);
        // Only the status is checked; any response body is ignored.
        resp.EnsureSuccessStatusCode();
    }

    public async Task<RhIngresosGuardarAtomicoResultDto> GuardarAtomico(RhIngresosDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/guardar-atomico", input ?? new RhIngresosDto())
            .ConfigureAwait(false);
        // Sent without durable handling, so a failed status throws here rather than coming back as
        // a result DTO with Success unset.
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RhIngresosGuardarAtomicoResultDto>().ConfigureAwait(false)
            ?? new RhIngresosGuardarAtomicoResultDto();
    }

    public Task<RhIngresosCrearV2ResultDto> CrearV2(RhIngresosCrearV2InputDto input)
    {
        input = input ?? new RhIngresosCrearV2InputDto();
        // Each durable call passes the HttpClient, the route, the body, the value 2 and the status
        // codes 400, 409 and 422; how these are used is decided inside DurableHttpPostClient.
        return _durable.PostForConfirmedResultAsync<RhIngresosCrearV2ResultDto>(
            _atomicHttp,
            "api/v2/rh-ingresos",
            input,
            2,
            new int[] { 400, 409, 422 });
    }

    /// <summary>
    /// Anular and Activar send the same DTO type to different routes, both on _atomicHttp.
    /// </summary>
    public Task<RhIngresosOperacionResultDto> Anular(RhIngresosAnularInputDto input)
    {
        return _durable.PostForConfirmedResultAsync<RhIngresosOperacionResultDto>(
            _atomicHttp,
            "api/rh-ingresos/anular",
            input ?? new RhIngresosAnularInputDto(),
            2,
            new int[] { 400, 409, 422 });
    }

    public Task<RhIngresosOperacionResultDto> Activar(RhIngresosAnularInputDto input)
    {
        return _durable.PostForConfirmedResultAsync<RhIngresosOperacionResultDto>(
            _atomicHttp,
            "api/rh-ingresos/activar",
            input ?? new RhIngresosAnularInputDto(),
            2,
            new int[] { 400, 409, 422 });
    }

    /// <summary>
    /// Unlike the other durable calls, SembrarConceptos uses _http, so the default constructor
    /// sends it through HttpFactory.Instance.
    /// </summary>
    public Task<RhIngresosOperacionResultDto> SembrarConceptos(RhIngresosEmpresaInputDto input)
    {
        return _durable.PostForConfirmedResultAsync<RhIngresosOperacionResultDto>(
            _http,
            "api/rh-ingresos/sembrar-conceptos",
            input ?? new RhIngresosEmpresaInputDto(),
            2,
            new int[] { 400, 409, 422 });
    }

    public async Task<double> SumaConcepto(RhIngresosSumaConceptoInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/suma-concepto", input ?? new RhIngresosSumaConceptoInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // Both sums are read as a bare JSON number after the status check.
        return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
    }

    public async Task<double> SumaGravable(RhIngresosSumaGravableInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ingresos/suma-gravable", input ?? new RhIngresosSumaGravableInputDto())
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
    }
}
