/*
 * Implements IArticuloMedidaService over an HttpClient, turning each call into a relative URL
 * under api/articulo-medida. Text parameters are escaped with Uri.EscapeDataString, with null sent
 * as "", and codempresa is written as a plain number. Queries use GET, and writes and deletes use
 * POST. Top1, GetBool and GetList treat 404 and 400 as "nothing found", returning null, false or
 * an empty list. ObtenerOrden, Agregar, the import and the deletes have no such mapping: any
 * unsuccessful status makes EnsureSuccessStatusCode throw HttpRequestException.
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
    public class ArticuloMedidaApiClient : IArticuloMedidaService
    {
        /// <summary>
        /// Every request uses a relative URL, so this client needs a BaseAddress; without one,
        /// HttpClient throws InvalidOperationException on the first send.
        /// </summary>
        private readonly HttpClient _http;

        public ArticuloMedidaApiClient() : this(HttpFactory.Instance) { }
        public ArticuloMedidaApiClient(HttpClient http)
        {
            // Rejecting null here means a missing client fails at construction instead of on the
            // first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Null codarticulo or codmedida becomes an empty parameter, for example codmedida= with
        /// nothing after it. A value such as "A B" is sent as "A%20B". Both 404 and 400 return
        /// null, which ArticuloMedida reads as "keep defaults".
        /// </summary>
        public async Task<ArticuloMedidaDto> Top1(string codarticulo, string codmedida, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-medida/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null, so callers receive null here as well as for 404
            // and 400.
            return await resp.Content.ReadFromJsonAsync<ArticuloMedidaDto>().ConfigureAwait(false);
        }

        public Task<List<ArticuloMedidaDto>> ObtenerTodos(string codarticulo, int codempresa)
            => GetList<ArticuloMedidaDto>(
                $"api/articulo-medida/obtener-todos?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloMedidaListaDto>> ObtenerMedidas(string codarticulo, int codempresa)
            => GetList<ArticuloMedidaListaDto>(
                $"api/articulo-medida/medidas?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// The only list query with no article filter; codempresa is its sole parameter.
        /// </summary>
        public Task<List<ArticuloMedidaFacturaDto>> ObtenerTodosFactura(int codempresa)
            => GetList<ArticuloMedidaFacturaDto>($"api/articulo-medida/factura?codempresa={codempresa}");

        public async Task<bool> ExisteReg(string codarticulo, string codmedida, int codempresa)
            => await GetBool(
                $"api/articulo-medida/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

        public async Task<bool> ExisteRegAlguno(string codarticulo, int codempresa)
            => await GetBool(
                $"api/articulo-medida/existe-alguno?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

        public Task<List<ArticuloMedidaPresentacionDto>> ObtenerPresentaciones(string codarticulo, int codempresa)
            => GetList<ArticuloMedidaPresentacionDto>(
                $"api/articulo-medida/presentaciones?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Unlike the list helpers, a 404 or 400 here throws, and a JSON null body is replaced by
        /// the string "0".
        /// </summary>
        public async Task<string> ObtenerOrden(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-medida/orden?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public Task<List<ArticuloMedidaPrecioDto>> ObtenerPrecios(string codarticulo, int codempresa)
            => GetList<ArticuloMedidaPrecioDto>(
                $"api/articulo-medida/precios?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloMedidaDto>> ObtenerPreciosFarma(string codarticulo, int codempresa)
            => GetList<ArticuloMedidaDto>(
                $"api/articulo-medida/precios-farma?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Serializes the DTO as the JSON request body. The response body is not read; only the
        /// status matters.
        /// </summary>
        public async Task Agregar(ArticuloMedidaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-medida/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Posts through the client returned by HttpFactory.GuardadoPara(_http) rather than through
        /// _http directly. The result is the deserialized body, which is null if the body is JSON
        /// null.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarArticuloMedidaAtomico(List<ArticuloMedidaImportItemDto> items)
        {
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/articulo-medida/importar-atomico", items).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// POST with no body: both parameters travel in the query string, and the route differs
        /// from the three-argument overload's eliminar-medida.
        /// </summary>
        public async Task Eliminar(string codarticulo, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/articulo-medida/eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}", content: null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codarticulo, string codmedida, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/articulo-medida/eliminar-medida?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}", content: null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Shared by ExisteReg and ExisteRegAlguno. A 404 or 400 answers false without reading the
        /// body, and other failures throw.
        /// </summary>
        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return false;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Never returns null: 404, 400 and a JSON null body all become an empty List&lt;T&gt;, so
        /// the callers' own null fallbacks in ArticuloMedida do not come into play through this
        /// client.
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
