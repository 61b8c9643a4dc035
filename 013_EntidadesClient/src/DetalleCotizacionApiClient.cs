/*
 * Implements IDetalleCotizacionService over HTTP against api/detalle-cotizacion. Each method
 * builds a relative URL with its integer keys in the query string and sends a GET or POST through
 * a single HttpClient. Reads deserialize the JSON body into contract DTOs or lists. Writes post
 * the input DTO as JSON and only check the status code. Top1Async turns 404 and 400 into null; the
 * other calls throw HttpRequestException on a non-success status. Because the URLs are relative,
 * the HttpClient must have a BaseAddress.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP tipado para la API DetalleCotizacion.
    /// </summary>
    public class DetalleCotizacionApiClient : IDetalleCotizacionService
    {
        /// <summary>
        /// Every request goes through this client. The class never disposes it, so it stays owned
        /// by the caller that supplied it or by HttpFactory.
        /// </summary>
        private readonly HttpClient _http;

        public DetalleCotizacionApiClient(HttpClient http = null)
        {
            // If no client is passed, or null is passed explicitly, HttpFactory.Instance is used,
            // so instances built without arguments share that one client.
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<DetalleCotizacionDto> Top1Async(int registro, int codcotizacion, int codempresa)
        {
            // Keys are placed in the query string as they are. For example, registro 3,
            // codcotizacion 120 and codempresa 1 produce
            // api/detalle-cotizacion/top1?registro=3&codcotizacion=120&codempresa=1.
            var url = string.Format("api/detalle-cotizacion/top1?registro={0}&codcotizacion={1}&codempresa={2}", registro, codcotizacion, codempresa);
            // The response is disposed when the method returns, which happens after the body has
            // been read.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // 404 and 400 both yield null rather than an exception. This check must run before
            // EnsureSuccessStatusCode, which would otherwise throw for those codes.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            // Any other non-2xx status, such as 500, throws HttpRequestException here.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCotizacionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codcotizacion, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/cant-reg?codcotizacion={0}&codempresa={1}", codcotizacion, codempresa);
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so a failure
            // surfaces as an exception rather than as a count.
            return await _http.GetFromJsonAsync<int>(url).ConfigureAwait(false);
        }

        public async Task<List<DetalleCotizacionListaDto>> ObtenerTodosAsync(int codcotizacion, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/obtener-todos?codcotizacion={0}&codempresa={1}", codcotizacion, codempresa);
            // If the body is JSON null, the result is a null list, not an empty one.
            return await _http.GetFromJsonAsync<List<DetalleCotizacionListaDto>>(url).ConfigureAwait(false);
        }

        public async Task<List<DetalleCotizacionListaMDto>> ObtenerTodosMAsync(int codcotizacion, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/obtener-todos-m?codcotizacion={0}&codempresa={1}", codcotizacion, codempresa);
            return await _http.GetFromJsonAsync<List<DetalleCotizacionListaMDto>>(url).ConfigureAwait(false);
        }

        public async Task<List<DetalleCotizacionListaMDto>> ObtenerTodosM2Async(int codcotizacion, int registro, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/obtener-todos-m2?codcotizacion={0}&registro={1}&codempresa={2}", codcotizacion, registro, codempresa);
            // Returns the same item type as ObtenerTodosMAsync, with registro added as an extra
            // query key.
            return await _http.GetFromJsonAsync<List<DetalleCotizacionListaMDto>>(url).ConfigureAwait(false);
        }

        public async Task<List<DetalleCotizacionParaBuscarDto>> ObtenerTodosParaBuscarAsync(int codcotizacion, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/obtener-todos-para-buscar?codcotizacion={0}&codempresa={1}", codcotizacion, codempresa);
            return await _http.GetFromJsonAsync<List<DetalleCotizacionParaBuscarDto>>(url).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int registro, int codcotizacion, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/existe?registro={0}&codcotizacion={1}&codempresa={2}", registro, codcotizacion, codempresa);
            // A non-success status throws rather than returning false.
            return await _http.GetFromJsonAsync<bool>(url).ConfigureAwait(false);
        }

        public async Task AgregarAsync(DetalleCotizacionAgregarInputDto input)
        {
            // The DTO is serialized as the JSON body. Nothing is read back, so the only sign of
            // failure is the exception from EnsureSuccessStatusCode.
            using var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarMAsync(DetalleCotizacionAgregarMInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion/agregar-m", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(DetalleCotizacionModificarInputDto input)
        {
            // Modification also uses POST, not PUT. Only the endpoint path tells it apart from
            // agregar.
            using var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarMAsync(DetalleCotizacionModificarMInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cotizacion/modificar-m", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codcotizacion, int codempresa)
        {
            var url = string.Format("api/detalle-cotizacion/eliminar?codcotizacion={0}&codempresa={1}", codcotizacion, codempresa);
            // Sends a POST with no body. Only codcotizacion and codempresa are sent, with no
            // registro, unlike Top1Async and ExisteRegAsync.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
