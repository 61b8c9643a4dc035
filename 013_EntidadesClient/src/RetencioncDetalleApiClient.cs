/*
 * Implements IRetencioncDetalleService over HTTP. Each method builds a relative URL under
 * api/retencionc-detalle, sends a GET or POST through one shared HttpClient and reads any JSON
 * body. Reads pass their arguments as query parameters, escaping only the string ones. Agregar and
 * Modificar post the DTO as JSON, while the two delete calls post an empty body with their keys in
 * the query. A non-success status throws from EnsureSuccessStatusCode, except that Top1 first
 * turns 404 and 400 into null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RetencioncDetalleApiClient : IRetencioncDetalleService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Uses HttpFactory.Instance. Its BaseAddress must be set, because every request below uses
        /// a relative path, which HttpClient rejects without one.
        /// </summary>
        public RetencioncDetalleApiClient() : this(HttpFactory.Instance) { }
        public RetencioncDetalleApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }



        public async Task<RetencioncDetalleDto> Top1(int registro, int codRetencion, int codempresa)
{
    // using var disposes each response once its body has been read.
    using var resp = await _http.GetAsync($"api/retencionc-detalle/top1?registro={registro}&codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
    // Treats 404 and 400 as "no record" and returns null, which leaves a RetencioncDetalle at its
    // defaults. Every other failure status still throws below.
    if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
        return null;
    resp.EnsureSuccessStatusCode();
    // A success response whose body is JSON null also yields null.
    return await resp.Content.ReadFromJsonAsync<RetencioncDetalleDto>().ConfigureAwait(false);
}

public async Task<int> CantReg(int codRetencion, int codempresa)
{
    using var resp = await _http.GetAsync($"api/retencionc-detalle/cant-reg?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    // ReadFromJsonAsync<int> throws JsonException when the body is not a JSON number, for example
    // when it is empty.
    return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
}

public async Task<List<RetencioncDetalleListaDto>> ObtenerTodos(int codRetencion, int codempresa)
{
    using var resp = await _http.GetAsync($"api/retencionc-detalle/obtener-todos?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    // A JSON null body is replaced by an empty list, so callers can enumerate without a null
    // check.
    return await resp.Content.ReadFromJsonAsync<List<RetencioncDetalleListaDto>>().ConfigureAwait(false) ?? new List<RetencioncDetalleListaDto>();
}

public async Task<List<RetencioncDetallePendienteDto>> ObtenerTodosPendientes(int codRetencion, int codempresa)
{
    using var resp = await _http.GetAsync($"api/retencionc-detalle/obtener-todos-pendientes?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    return await resp.Content.ReadFromJsonAsync<List<RetencioncDetallePendienteDto>>().ConfigureAwait(false) ?? new List<RetencioncDetallePendienteDto>();
}

public async Task<bool> ExisteReg(int registro, string codRetencion, int codempresa)
{
    // The string is null-coalesced and escaped. For example, "A&B" is sent as A%26B, so the
    // ampersand does not start a new parameter.
    using var resp = await _http.GetAsync($"api/retencionc-detalle/existe?registro={registro}&codRetencion={Uri.EscapeDataString(codRetencion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
}

public async Task<bool> ExisteDocumReg(string tipodoc, int numero, int codempresa)
{
    using var resp = await _http.GetAsync($"api/retencionc-detalle/existe-docum?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
}

public async Task<List<RetencioncDetalleDocPendienteISLRDto>> ObtenerDocumentosPendientesISLR(int codRetencion, string codcliente, int codempresa)
{
    using var resp = await _http.GetAsync($"api/retencionc-detalle/obtener-documentos-pendientes-islr?codRetencion={codRetencion}&codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    return await resp.Content.ReadFromJsonAsync<List<RetencioncDetalleDocPendienteISLRDto>>().ConfigureAwait(false) ?? new List<RetencioncDetalleDocPendienteISLRDto>();
}

public async Task<double> MontoDoc(int codRetencion, string tipodoc, int numero, int codempresa)
{
    using var resp = await _http.GetAsync($"api/retencionc-detalle/monto-doc?codRetencion={codRetencion}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
    return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
}

public async Task Agregar(RetencioncDetalleDto input)
{
    // The DTO is serialized as the JSON body; the response body is ignored and only the status is
    // checked.
    using var resp = await _http.PostAsJsonAsync("api/retencionc-detalle/agregar", input).ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
}

public async Task Modificar(RetencioncDetalleDto input)
{
    using var resp = await _http.PostAsJsonAsync("api/retencionc-detalle/modificar", input).ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
}

public async Task Eliminar(int codRetencion, int codempresa)
{
    // Sends no content; the keys travel in the query string, and only the status is checked.
    using var resp = await _http.PostAsync($"api/retencionc-detalle/eliminar?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
}

public async Task EliminarRevertir(int codRetencion, int codempresa)
{
    using var resp = await _http.PostAsync($"api/retencionc-detalle/eliminar-revertir?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
    resp.EnsureSuccessStatusCode();
}
    }
}
