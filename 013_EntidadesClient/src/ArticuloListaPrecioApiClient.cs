/*
 * Wraps the article price-list HTTP API behind IArticuloListaPrecioService. Each public method
 * builds a relative URL under api/articulo-lista-precio from escaped string keys and the company
 * code, sends a GET or POST, and maps the response to a DTO, a list, a scalar or nothing. Most
 * calls go through _http; ObtenerTodos uses _httpCatalogo, and the atomic import sends through
 * HttpFactory.GuardadoPara(_http). List reads share ObtenerListaRequeridaAsync, which logs a 404
 * and throws instead of returning an empty list. Other non-success statuses throw
 * HttpRequestException from EnsureSuccessStatusCode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ArticuloListaPrecioApiClient : IArticuloListaPrecioService
    {
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// Used only by ObtenerTodos. It holds the same client as _http unless the parameterless
        /// constructor replaces it.
        /// </summary>
        private readonly System.Net.Http.HttpClient _httpCatalogo;

        /// <summary>
        /// The chained constructor runs first and sets both fields to HttpFactory.Instance. Only
        /// after that does this body point _httpCatalogo at HttpFactory.LongInstance, so the
        /// override depends on that order.
        /// </summary>
        public ArticuloListaPrecioApiClient() : this(HttpFactory.Instance) { _httpCatalogo = HttpFactory.LongInstance; }

        public ArticuloListaPrecioApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            // With an injected client, both fields share that one instance, so ObtenerTodos uses
            // it too.
            _httpCatalogo = _http;
        }

        public async Task<ArticuloListaPrecioDto> Top1(string codarticulo, string codlista, int codempresa)
        {
            // A null key becomes an empty string before escaping, so it sends "codarticulo="
            // instead of failing. Reserved characters are percent-encoded, so "A&B" is sent as
            // "A%26B".
            var url = $"api/articulo-lista-precio/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Both 404 and 400 come back as null, so a missing record and a rejected argument look
            // the same to the caller. Every other failure status throws on the next line.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // A body that is JSON null also returns null.
            return await resp.Content.ReadFromJsonAsync<ArticuloListaPrecioDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            var url = $"api/articulo-lista-precio/cant-reg?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Expects the body to be a bare JSON number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<ArticuloListaPrecioConListaDto>> ObtenerTodosPorArticulo(string codarticulo, int codempresa)
        {
            var url = $"api/articulo-lista-precio/obtener-todos-por-articulo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            // A 404 from this route throws ApiFeatureUnavailableException through the helper and
            // never yields an empty list.
            return await ObtenerListaRequeridaAsync<ArticuloListaPrecioConListaDto>(
                url, "ArticuloListaPrecio.ObtenerTodosPorArticulo").ConfigureAwait(false);
        }

        public async Task<List<ArticuloListaPrecioObtenerTodosDto>> ObtenerTodos(int codempresa)
        {
            var url = $"api/articulo-lista-precio/obtener-todos?codempresa={codempresa}";
            // This is the only list read that passes _httpCatalogo instead of the default client.
            return await ObtenerListaRequeridaAsync<ArticuloListaPrecioObtenerTodosDto>(
                url, "ArticuloListaPrecio.ObtenerTodos", _httpCatalogo).ConfigureAwait(false);
        }

        public async Task<List<ArticuloListaPrecioObtenerTodosDto>> ObtenerTodosPrecio1(int codempresa)
        {
            var url = $"api/articulo-lista-precio/obtener-todos-precio1?codempresa={codempresa}";
            return await ObtenerListaRequeridaAsync<ArticuloListaPrecioObtenerTodosDto>(
                url, "ArticuloListaPrecio.ObtenerTodosPrecio1").ConfigureAwait(false);
        }

        public async Task<List<ArticuloListaPrecioCodLista_PrecioDto>> ObtenerPrecios(string codarticulo, int codempresa)
        {
            var url = $"api/articulo-lista-precio/obtener-precios?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            return await ObtenerListaRequeridaAsync<ArticuloListaPrecioCodLista_PrecioDto>(
                url, "ArticuloListaPrecio.ObtenerPrecios").ConfigureAwait(false);
        }

        public async Task<List<ArticuloListaPrecioPrecio_IceDto>> ObtenerPrecios2(string codarticulo, int codempresa)
        {
            var url = $"api/articulo-lista-precio/obtener-precios2?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            return await ObtenerListaRequeridaAsync<ArticuloListaPrecioPrecio_IceDto>(
                url, "ArticuloListaPrecio.ObtenerPrecios2").ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the given client, or _http when none is passed. It times the call, turns a 404 into
        /// a logged ApiFeatureUnavailableException and lets any other failure status throw. On
        /// success it deserializes the body as a JSON array. The ruta argument is relative, so it
        /// resolves against the client's base address.
        /// </summary>
        private async Task<List<T>> ObtenerListaRequeridaAsync<T>(
            string ruta,
            string operacion,
            System.Net.Http.HttpClient http = null)
        {
            var clienteHttp = http ?? _http;
            var reloj = System.Diagnostics.Stopwatch.StartNew();
            using var resp = await clienteHttp.GetAsync(ruta).ConfigureAwait(false);
            // GetAsync buffers the whole body by default, so the elapsed time covers the download
            // as well. That figure is only reported on the 404 path.
            reloj.Stop();

            // Un 404 desde esta API no representa una lista vacía; indica que
            // la ruta del servicio de precios no está disponible.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                var correlationId = ObtenerCorrelationId(resp);
                // Split('?')[0] strips the query string, so the exception carries only the path,
                // for example "api/articulo-lista-precio/obtener-precios", while the log call
                // below receives the full route.
                var error = new ApiFeatureUnavailableException(
                    "PRICE_SERVICE_ROUTE_NOT_FOUND",
                    operacion,
                    ruta.Split('?')[0],
                    (int)resp.StatusCode,
                    correlationId,
                    "El servicio de precios no está disponible en este momento. Para evitar una factura con valores incorrectos, esta ventana quedará bloqueada. Cierre la ventana e intente nuevamente. Si el problema continúa, comuníquese con soporte.");
                // Logging happens before the throw, and both share the same correlation id so the
                // two records can be matched.
                ApiClientLog.Log(
                    correlationId,
                    operacion,
                    "GET",
                    ruta,
                    (int)resp.StatusCode,
                    reloj.ElapsedMilliseconds,
                    null,
                    error);
                throw error;
            }

            resp.EnsureSuccessStatusCode();
            // A successful response whose body is JSON null gives an empty list rather than null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        /// <summary>
        /// Reads the correlation header from the request that produced the response and returns its
        /// first value that passes ApiLoggingHandler.IsValidCorrelationId. If no value passes or
        /// the header is missing, it returns a new GUID.
        /// </summary>
        private static string ObtenerCorrelationId(System.Net.Http.HttpResponseMessage response)
        {
            try
            {
                // The comparison with true is required because the null-conditional chain yields
                // bool?. A null response or request message skips straight to the GUID fallback.
                if (response?.RequestMessage?.Headers.TryGetValues(
                        ApiLoggingHandler.CorrelationHeader,
                        out var valores) == true)
                {
                    foreach (var valor in valores)
                    {
                        if (ApiLoggingHandler.IsValidCorrelationId(valor))
                            return valor;
                    }
                }
            }
            catch
            {
                // El diagnóstico nunca debe ocultar el error funcional.
            }

            // The "N" format gives 32 hex digits without hyphens, so the log and the exception
            // always get an id even when the header is absent.
            return Guid.NewGuid().ToString("N");
        }

        public async Task<bool> ExisteReg(string codarticulo, string codlista, int codempresa)
        {
            var url = $"api/articulo-lista-precio/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Expects the body to be a bare JSON boolean.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<ArticuloListaPrecioVerificaPreciosDto> VerificaPrecios(string codarticulo, double precio, int codempresa)
        {
            // InvariantCulture keeps a dot as the decimal separator, so 12.5 is sent as "12.5"
            // even under a culture that writes "12,5".
            var url = $"api/articulo-lista-precio/verifica-precios?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&precio={precio.ToString(CultureInfo.InvariantCulture)}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes a default DTO, so callers never receive null here.
            return await resp.Content.ReadFromJsonAsync<ArticuloListaPrecioVerificaPreciosDto>().ConfigureAwait(false)
                   ?? new ArticuloListaPrecioVerificaPreciosDto();
        }

        public async Task Agregar2(ArticuloListaPrecioAgregar2Dto input)
        {
            // The input is serialized as the JSON body. No response content is read, so success is
            // signalled only by a status without an exception.
            using var resp = await _http.PostAsJsonAsync("api/articulo-lista-precio/agregar2", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarPrecios(ArticuloListaPrecioAgregarPreciosDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-lista-precio/agregar-precios", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ArticuloListaPrecioModificarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-lista-precio/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<ImportarCatalogoResultDto> ImportarDetalleListaAtomico(List<ArticuloListaPrecioImportItemDto> items)
        {
            // The extension method is called in its static form, with the client returned by
            // HttpFactory.GuardadoPara(_http). The items travel as one JSON array in a single
            // request.
            using var resp = await System.Net.Http.Json.HttpClientJsonExtensions
                .PostAsJsonAsync(HttpFactory.GuardadoPara(_http), "api/articulo-lista-precio/importar-detalle-lista-atomico", items)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
        }

        public async Task Eliminar(string codarticulo, string codlista, int codempresa)
        {
            var url = $"api/articulo-lista-precio/eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}";
            // The delete is sent as a POST with no body, and the keys travel in the query string.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPorArticulo(string codarticulo, int codempresa)
        {
            // Only the article and company identify the rows, with no list code, so every price
            // list for that article is targeted.
            var url = $"api/articulo-lista-precio/eliminar-por-articulo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
