/*
 * Implements IDetalleRecepcionService over HTTP with a single HttpClient. Reads are GET requests
 * with their arguments in the query string, Agregar and Modificar POST the DTO as JSON, and
 * Eliminar POSTs with no body. Any non-success status makes EnsureSuccessStatusCode throw
 * HttpRequestException, except in Top1, where 404 and 400 are answered with null. The list reads
 * replace a JSON null body with an empty list, so callers can iterate the result directly.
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
    public class DetalleRecepcionApiClient : IDetalleRecepcionService
    {
        /// <summary>
        /// Every URL below is relative, so this client's BaseAddress decides which server is
        /// called.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Delegates to the checking constructor, so HttpFactory.Instance also goes through the
        /// null check.
        /// </summary>
        public DetalleRecepcionApiClient()
            : this(HttpFactory.Instance) { }

        public DetalleRecepcionApiClient(HttpClient http)
            => _http = http ?? throw new ArgumentNullException(nameof(http));

        // GET api/detalle-recepcion/top1?registro={r}&codrecepcion={cr}&codempresa={ce}
        // Returns null when the server answers 404 or 400.
        public async Task<DetalleRecepcionDto> Top1(int registro, int codrecepcion, int codempresa)
        {
            // The using declaration disposes the response when the method returns, after its body
            // has been read.
            using var resp = await _http.GetAsync(
                $"api/detalle-recepcion/top1?registro={registro}&codrecepcion={codrecepcion}&codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound
                || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            // Any other non-success status throws here instead of producing null.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleRecepcionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codrecepcion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-recepcion/cant-reg?codrecepcion={codrecepcion}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetalleRecepcionListaDto>> ObtenerTodos(int codrecepcion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-recepcion/obtener-todos?codrecepcion={codrecepcion}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null deserializes to null, which is replaced here with an empty list.
            return await resp.Content.ReadFromJsonAsync<List<DetalleRecepcionListaDto>>().ConfigureAwait(false)
                   ?? new List<DetalleRecepcionListaDto>();
        }

        public async Task<List<DetalleRecepcionBuscarDto>> ObtenerTodosParaBuscar(int codrecepcion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-recepcion/obtener-buscar?codrecepcion={codrecepcion}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same null-to-empty rule as ObtenerTodos.
            return await resp.Content.ReadFromJsonAsync<List<DetalleRecepcionBuscarDto>>().ConfigureAwait(false)
                   ?? new List<DetalleRecepcionBuscarDto>();
        }

        public async Task<bool> ExisteReg(int registro, string codrecepcion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/detalle-recepcion/existe?registro={registro}&codrecepcion={Uri.EscapeDataString(codrecepcion ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleRecepcionDto input)
        {
            // The DTO is serialized as the JSON request body; no response body is read.
            using var resp = await _http.PostAsJsonAsync("api/detalle-recepcion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleRecepcionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-recepcion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codrecepcion, int codempresa)
        {
            // No request body is sent; both arguments travel in the query string.
            using var resp = await _http.PostAsync(
                $"api/detalle-recepcion/eliminar?codrecepcion={codrecepcion}&codempresa={codempresa}",
                content: null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
