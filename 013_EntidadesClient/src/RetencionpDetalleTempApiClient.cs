/*
 * Implements the retention-detail-temp service contract as HTTP calls to a REST API under
 * api/retencionp-detalle-temp, one request per method. Reads send their arguments as GET
 * query-string values and deserialize the JSON body. Writes POST the DTO serialized as JSON.
 * Single-row and list lookups treat 404 and 400 as "nothing found" and return null or an empty
 * list, while the scalar queries and the writes throw on any non-success status. Every await uses
 * ConfigureAwait(false), so continuations do not resume on the caller's synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RetencionpDetalleTempApiClient : IRetencionpDetalleTempService
    {
        /// <summary>
        /// All URLs below are relative, so this client must have a BaseAddress, otherwise
        /// HttpClient throws InvalidOperationException on the first request.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the HttpClient overload with HttpFactory.Instance, so the null check there
        /// covers this path too.
        /// </summary>
        public RetencionpDetalleTempApiClient() : this(HttpFactory.Instance) { }

        public RetencionpDetalleTempApiClient(HttpClient http)
        {
            // Rejects null right away, so no request method has to check _http.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RetencionpDetalleTempDto> Top1(int registro, int codRetencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp-detalle-temp/top1?registro={registro}&codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both mean "no such row" here, so the caller gets null instead of an
            // exception; any other failing status reaches EnsureSuccessStatusCode below and throws
            // HttpRequestException.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON body of literally null also yields null, so callers must null-check even
            // after a 200.
            return await resp.Content.ReadFromJsonAsync<RetencionpDetalleTempDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codRetencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp-detalle-temp/cant-reg?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            // Unlike Top1, a 404 or 400 here throws rather than producing a default count.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<RetencionpDetalleTempListaDto>> ObtenerTodos(int codRetencion, int codempresa)
            => await GetList<RetencionpDetalleTempListaDto>($"api/retencionp-detalle-temp/obtener-todos?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<RetencionpDetalleTempListaDto>> ObtenerRetenFuente(int codRetencion, int codempresa)
            => await GetList<RetencionpDetalleTempListaDto>($"api/retencionp-detalle-temp/reten-fuente?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<RetencionpDetalleTempCompraDto>> ObtenerTodosCompra(int codRetencion, int codempresa)
            => await GetList<RetencionpDetalleTempCompraDto>($"api/retencionp-detalle-temp/compra?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<RetencionpDetalleTempPendienteDto>> ObtenerTodosPendientes(int codRetencion, int codempresa)
            => await GetList<RetencionpDetalleTempPendienteDto>($"api/retencionp-detalle-temp/pendientes?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteReg(int registro, string codRetencion, int codempresa)
        {
            // codRetencion is a string in this call, so it is URL-escaped and a null is sent as an
            // empty value; the int arguments need no escaping.
            using var resp = await _http.GetAsync($"api/retencionp-detalle-temp/existe?registro={registro}&codRetencion={Uri.EscapeDataString(codRetencion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteDocumReg(string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp-detalle-temp/existe-docum?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<double> Montodoc(int codRetencion, string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionp-detalle-temp/montodoc?codRetencion={codRetencion}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task Agregar(RetencionpDetalleTempDto input)
        {
            // Any non-success status throws from the next line, so a completed task means the
            // server accepted the row.
            using var resp = await _http.PostAsJsonAsync("api/retencionp-detalle-temp/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RetencionpDetalleTempDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/retencionp-detalle-temp/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codempresa)
        {
            // Only codempresa travels in the query string, and the POST is sent with no body.
            using var resp = await _http.PostAsync($"api/retencionp-detalle-temp/eliminar?codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Shared by the four list methods. 404 or 400 give an empty list, other failures throw,
        /// and a null JSON body is replaced by an empty list, so this helper never returns null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
