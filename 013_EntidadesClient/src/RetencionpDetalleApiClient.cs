/*
 * HTTP implementation of IRetencionpDetalleService. Each method maps to one relative path under
 * api/retencionp-detalle, using query-string parameters for reads and deletion and a JSON body for
 * inserts and updates. Responses are checked with EnsureSuccessStatusCode and then read as JSON.
 * The one exception is Top1, which turns 404 and 400 into null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

public class RetencionpDetalleApiClient : IRetencionpDetalleService
{
    private readonly HttpClient _http;

    /// <summary>
    /// The parameterless constructor uses the shared HttpFactory.Instance client. Relative request
    /// paths resolve against that client's BaseAddress.
    /// </summary>
    public RetencionpDetalleApiClient() : this(HttpFactory.Instance)
    {
    }

    public RetencionpDetalleApiClient(HttpClient http)
    {
        // A null client is rejected at construction, so no request can fail later because the
        // client is missing.
        _http = http ?? throw new ArgumentNullException(nameof(http));
    }

    public async Task<RetencionpDetalleDto?> Top1(int registro, int codRetencion, int codempresa)
    {
        var url = $"api/retencionp-detalle/top1?registro={registro}&codRetencion={codRetencion}&codempresa={codempresa}";
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        // Only 404 and 400 are treated as "no such line" and return null. Any other non-success
        // status reaches EnsureSuccessStatusCode and throws HttpRequestException.
        if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
        {
            return null;
        }

        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RetencionpDetalleDto>().ConfigureAwait(false);
    }

    public async Task<int> CantReg(int codRetencion, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/retencionp-detalle/cant-reg?codRetencion={codRetencion}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task<List<RetencionpDetalleListaDto>> ObtenerTodos(int codRetencion, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/retencionp-detalle/obtener-todos?codRetencion={codRetencion}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // A JSON body of null deserializes to null, and the ?? turns it into an empty list.
        // Callers can therefore loop over the result without checking for null. The same pattern
        // is used in the three list methods below.
        return await resp.Content.ReadFromJsonAsync<List<RetencionpDetalleListaDto>>().ConfigureAwait(false)
               ?? new List<RetencionpDetalleListaDto>();
    }

    public async Task<List<RetencionpDetalleListaDto>> ObtenerRetenFuente(int codRetencion, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/retencionp-detalle/obtener-reten-fuente?codRetencion={codRetencion}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<List<RetencionpDetalleListaDto>>().ConfigureAwait(false)
               ?? new List<RetencionpDetalleListaDto>();
    }

    public async Task<List<RetencionpDetalleCompraDto>> ObtenerTodosCompra(int codRetencion, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/retencionp-detalle/obtener-todos-compra?codRetencion={codRetencion}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<List<RetencionpDetalleCompraDto>>().ConfigureAwait(false)
               ?? new List<RetencionpDetalleCompraDto>();
    }

    public async Task<List<RetencionpDetallePendientesDto>> ObtenerTodosPendientes(int codRetencion, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/retencionp-detalle/obtener-todos-pendientes?codRetencion={codRetencion}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<List<RetencionpDetallePendientesDto>>().ConfigureAwait(false)
               ?? new List<RetencionpDetallePendientesDto>();
    }

    /// <summary>
    /// The integer keys are placed into the URL without escaping, since their decimal text contains
    /// only digits and an optional minus sign.
    /// </summary>
    public async Task<bool> ExisteReg(int registro, int codRetencion, int codempresa)
    {
        using var resp = await _http.GetAsync(
                $"api/retencionp-detalle/existe?registro={registro}&codRetencion={codRetencion}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    public async Task<bool> ExisteDocumReg(string tipodoc, int numero, int codempresa)
    {
        // tipodoc is free text, so it is percent-encoded. For example, "FC 01" is sent as FC%2001,
        // which keeps spaces, & or = from breaking the query string. A null value is sent as an
        // empty parameter.
        using var resp = await _http.GetAsync(
                $"api/retencionp-detalle/existe-doc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    public async Task<double> Montodoc(int codRetencion, string tipodoc, int numero, int codempresa)
    {
        using var resp = await _http.GetAsync(
                $"api/retencionp-detalle/montodoc?codRetencion={codRetencion}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
    }

    /// <summary>
    /// Posts the whole DTO as JSON. Nothing is read from the response, so a success status is the
    /// only confirmation.
    /// </summary>
    public async Task Agregar(RetencionpDetalleDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/retencionp-detalle/agregar", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task Modificar(RetencionpDetalleDto input)
    {
        using var resp = await _http.PostAsJsonAsync("api/retencionp-detalle/modificar", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task Eliminar(int codRetencion, int codempresa)
    {
        // Uses POST with no body (null content), and the keys are carried only in the query
        // string. The call removes all lines of the retention for that company.
        using var resp = await _http.PostAsync($"api/retencionp-detalle/eliminar?codRetencion={codRetencion}&codempresa={codempresa}", null)
            .ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }
}
