/*
 * Implements IPagoSolicitudService over HTTP, sending one request under api/pago-solicitud per
 * service method. Keys go in the query string; paging input and saves go as a JSON body. Each
 * method awaits its request and lets EnsureSuccessStatusCode raise HttpRequestException on a
 * non-success status. It then reads the JSON body into the return type, and the response is
 * disposed when the method exits. Only Top1 treats some error statuses as a normal result, and the
 * list and paged calls replace a null body with an empty result.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class PagoSolicitudApiClient : IPagoSolicitudService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client. The relative paths below only resolve if
        /// that client has a BaseAddress set.
        /// </summary>
        public PagoSolicitudApiClient() : this(HttpFactory.Instance) { }

        public PagoSolicitudApiClient(HttpClient http)
        {
            // Rejects a null client at construction, so the failure shows here rather than on the
            // first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<PagoSolicitudDto> Top1(int codigo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/top1?codigo={codigo}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // Both 404 and 400 map to null, which the PagoSolicitud loaders treat as no record and
            // keep their defaults. For example, Top1(999, 1) answered with 404 returns null
            // instead of throwing. Any other failure status still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PagoSolicitudDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int codigo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/existe?codigo={codigo}&codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> SiguienteCodigo(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/siguiente-codigo?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PagoSolicitudListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can enumerate the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<PagoSolicitudListaDto>>().ConfigureAwait(false)
                   ?? new List<PagoSolicitudListaDto>();
        }

        public async Task<List<PagoSolicitudDto>> ObtenerPorProveedor(string codproveedor, int codempresa)
        {
            // Uri.EscapeDataString percent-encodes the value, so a code containing spaces or '&'
            // stays one parameter. A null code is sent as an empty value.
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/obtener-por-proveedor?codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PagoSolicitudDto>>().ConfigureAwait(false)
                   ?? new List<PagoSolicitudDto>();
        }

        public async Task<List<PagoSolicitudDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/pago-solicitud/obtener-todos-criterio?criterio={System.Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PagoSolicitudDto>>().ConfigureAwait(false)
                   ?? new List<PagoSolicitudDto>();
        }

        public async Task<PagoSolicitudPaginadoResultDto> ObtenerTodosPaginado(PagoSolicitudPaginadoInputDto input)
        {
            // Paging input goes as a JSON POST body rather than as query parameters.
            using var resp = await _http
                .PostAsJsonAsync("api/pago-solicitud/obtener-todos-paginado", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            var result = await resp.Content.ReadFromJsonAsync<PagoSolicitudPaginadoResultDto>().ConfigureAwait(false);
            // A null body yields zero pages and an empty row list, which ToDataTable turns into an
            // empty table.
            return result ?? new PagoSolicitudPaginadoResultDto { totalPaginas = 0, filas = new List<PagoSolicitudDto>() };
        }

        public async Task Agregar(PagoSolicitudDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/pago-solicitud/agregar", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(PagoSolicitudDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/pago-solicitud/modificar", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codigo, int codempresa)
        {
            // The keys travel in the query string, and the POST has no body.
            using var resp = await _http
                .PostAsync($"api/pago-solicitud/eliminar?codigo={codigo}&codempresa={codempresa}", null)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }
    }
}
