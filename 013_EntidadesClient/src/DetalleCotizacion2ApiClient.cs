/*
 * Implements IDetalleCotizacion2Service over HTTP with JSON. Reads are GET requests with their
 * arguments in the query string, writes POST a serialized DetalleCotizacion2Dto, and Eliminar
 * POSTs with no body. All URLs are relative, so the HttpClient must carry a BaseAddress. Top1 and
 * the table lookups treat 404 and 400 as no data; every other non-success status throws
 * HttpRequestException from EnsureSuccessStatusCode. The eight table lookups share GetTabla and
 * differ only in path, and each response is disposed by its using block.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

public class DetalleCotizacion2ApiClient : IDetalleCotizacion2Service
{
    /// <summary>
    /// Supplied by the caller or taken from HttpFactory.Instance. This class never disposes it.
    /// </summary>
    private readonly HttpClient _http;

    /// <summary>
    /// The parameterless form uses HttpFactory.Instance. The other constructor rejects null with
    /// ArgumentNullException.
    /// </summary>
    public DetalleCotizacion2ApiClient() : this(HttpFactory.Instance) { }
    public DetalleCotizacion2ApiClient(HttpClient http)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
    }

    /// <summary>
    /// Returns null for 404 or 400 instead of throwing, and other failures throw. A success
    /// response whose body is JSON null also deserializes to null.
    /// </summary>
    public async Task<DetalleCotizacion2Dto?> Top1(int registro, int codcotizacion, int codempresa)
    {
        using (var resp = await _http.GetAsync($"api/detalle-cotizacion2/top1?registro={registro}&codcotizacion={codcotizacion}&codempresa={codempresa}").ConfigureAwait(false))
        {
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCotizacion2Dto>().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// No failure status is tolerated here: 404 and 400 throw, unlike in Top1 and GetTabla.
    /// ExisteReg below behaves the same way.
    /// </summary>
    public async Task<int> CantReg(int codcotizacion, int codempresa)
    {
        using (var resp = await _http.GetAsync($"api/detalle-cotizacion2/cant-reg?codcotizacion={codcotizacion}&codempresa={codempresa}").ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Each table lookup only builds its path and query, then delegates to GetTabla.
    /// </summary>
    public Task<DetalleCotizacion2TablaDto> ObtenerTodos(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosN(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-n?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosM(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-m?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscar(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-para-buscar?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscar2(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-para-buscar2?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscar3(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-para-buscar3?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscarFactM(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-para-buscar-fact-m?codcotizacion={codcotizacion}&codempresa={codempresa}");

    public Task<DetalleCotizacion2TablaDto> ObtenerTodosSeleccion(int codcotizacion, int codempresa)
        => GetTabla($"api/detalle-cotizacion2/obtener-todos-seleccion?codcotizacion={codcotizacion}&codempresa={codempresa}");

    /// <summary>
    /// Never returns null: a 404, a 400 and a JSON null body all become a new, empty
    /// DetalleCotizacion2TablaDto.
    /// </summary>
    private async Task<DetalleCotizacion2TablaDto> GetTabla(string url)
    {
        using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
        {
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return new DetalleCotizacion2TablaDto();
            }

            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<DetalleCotizacion2TablaDto>().ConfigureAwait(false);
            return dto ?? new DetalleCotizacion2TablaDto();
        }
    }

    /// <summary>
    /// codcotizacion is the only string argument, so it alone is escaped. Null is sent as empty,
    /// and for example "A&amp;B" becomes A%26B, so the ampersand cannot split the query.
    /// </summary>
    public async Task<bool> ExisteReg(int registro, string codcotizacion, int codempresa)
    {
        using (var resp = await _http.GetAsync($"api/detalle-cotizacion2/existe?registro={registro}&codcotizacion={Uri.EscapeDataString(codcotizacion ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Only the status is checked, and any response body is discarded. AgregarM, AgregarFM and
    /// Modificar follow the same pattern with their own paths.
    /// </summary>
    public async Task Agregar(DetalleCotizacion2Dto input)
    {
        using (var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion2/agregar", input).ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
        }
    }

    public async Task AgregarM(DetalleCotizacion2Dto input)
    {
        using (var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion2/agregar-m", input).ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
        }
    }

    public async Task AgregarFM(DetalleCotizacion2Dto input)
    {
        using (var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion2/agregar-fm", input).ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
        }
    }

    public async Task Modificar(DetalleCotizacion2Dto input)
    {
        using (var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion2/modificar", input).ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
        }
    }

    /// <summary>
    /// The arguments travel in the query string and the request content is null, so nothing is
    /// serialized.
    /// </summary>
    public async Task Eliminar(int codcotizacion, int codempresa)
    {
        using (var resp = await _http.PostAsync($"api/detalle-cotizacion2/eliminar?codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false))
        {
            resp.EnsureSuccessStatusCode();
        }
    }
}
