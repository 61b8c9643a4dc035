/*
 * Implements IDetalleCompraImpService over HTTP by mapping each operation to a relative path under
 * api/detalle-compra-imp and reading or writing JSON with System.Net.Http.Json. One HttpClient
 * serves every call; it is either passed in or taken from HttpFactory.Instance.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleCompraImpApiClient : IDetalleCompraImpService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// The paths are relative, so the client used must carry a BaseAddress.
        /// </summary>
        public DetalleCompraImpApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<DetalleCompraImpDto> Top1Async(int registro, int codcompra, int codempresa)
        {
            var r = await _http.GetAsync(
                $"api/detalle-compra-imp/top1?registro={registro}&codcompra={codcompra}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // Not found and bad request both give null. Any other non-success status throws
            // HttpRequestException.
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<DetalleCompraImpDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws on any non-success status; there is no null-on-404 case as in
        /// Top1Async.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codcompra, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/detalle-compra-imp/obtener-todos?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosPorDUIAsync(string dui, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/detalle-compra-imp/obtener-todos-por-dui?dui={Uri.EscapeDataString(dui ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task AgregarAsync(DetalleCompraImpDto input)
        {
            var r = await _http.PostAsJsonAsync("api/detalle-compra-imp/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codcompra, int codempresa)
        {
            // The POST carries no body; both keys travel in the query string.
            var r = await _http.PostAsync(
                $"api/detalle-compra-imp/eliminar?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }
    }
}
