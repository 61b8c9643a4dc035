/*
 * Implements IArticuloCotizacionService over HTTP against relative api/articulo-cotizacion paths,
 * so the supplied HttpClient needs a BaseAddress. Reads are GET requests with the keys in the
 * query string. Writes are POST requests with a JSON body, except Eliminar, which puts the keys in
 * the query and sends no body. Single-record lookups return null on 404 or 400, lists come back
 * empty rather than null, and GuardarAtomico can return a failure result from the server instead
 * of throwing.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente API para ArticuloCotizacion.
    /// Endpoints: /api/articulo-cotizacion
    /// </summary>
    public class ArticuloCotizacionApiClient : IArticuloCotizacionService
    {
        private readonly System.Net.Http.HttpClient _http;

        public ArticuloCotizacionApiClient() : this(HttpFactory.Instance) { }

        public ArticuloCotizacionApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ArticuloCotizacionDto> Top1(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-cotizacion/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloCotizacionDto>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-cotizacion/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<ArticuloCotizacionGuardarAtomicoResultDto> GuardarAtomico(ArticuloCotizacionGuardarAtomicoInputDto input)
        {
            // Unlike every other call in this class, the save request goes through the client
            // returned by HttpFactory.GuardadoPara(_http) rather than through _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/articulo-cotizacion/guardar-atomico", input).ConfigureAwait(false);
            // On 500 or 400, the body is first read as a result DTO, so the caller receives the
            // server's failure result. EnsureSuccessStatusCode throws only when that body is JSON
            // null. A body that does not deserialize raises an exception from the read itself.
            if (resp.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                var fallido = await resp.Content.ReadFromJsonAsync<ArticuloCotizacionGuardarAtomicoResultDto>().ConfigureAwait(false);
                if (fallido != null) return fallido;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloCotizacionGuardarAtomicoResultDto>().ConfigureAwait(false);
        }

        public async Task<ArticuloCotizacionDto> Top1PorProveedor(string codarticulo, int codempresa, string codproveedor)
        {
            // Both string keys are escaped separately, and a null codproveedor is sent as an empty
            // value.
            using var resp = await _http.GetAsync(
                $"api/articulo-cotizacion/top1-proveedor?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloCotizacionDto>().ConfigureAwait(false);
        }

        public async Task<List<ArticuloCotizacionDto>> ObtenerTodos(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-cotizacion/obtener-todos?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<ArticuloCotizacionDto>>().ConfigureAwait(false) ?? new List<ArticuloCotizacionDto>();
        }

        public async Task Agregar(ArticuloCotizacionUpsertDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-cotizacion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codarticulo, int codempresa)
        {
            // Deletion is a POST with null content; the keys travel only in the query string.
            using var resp = await _http.PostAsync(
                $"api/articulo-cotizacion/eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
