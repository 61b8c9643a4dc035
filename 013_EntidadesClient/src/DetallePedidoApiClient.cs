/*
 * Implements the order-line service contract over HTTP, with one request to an api/detalle-pedido
 * endpoint per method. Reads are GETs with key values in the query string, and the returned JSON
 * is deserialized into DTOs. Writes POST either a JSON body or query parameters. Any non-success
 * status throws, except that Top1 treats not-found and bad-request as "no row".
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
    public class DetallePedidoApiClient : IDetallePedidoService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Uses the shared HttpClient from HttpFactory.Instance; the relative paths below resolve
        /// against that client's BaseAddress.
        /// </summary>
        public DetallePedidoApiClient() : this(HttpFactory.Instance) { }
        public DetallePedidoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<DetallePedidoDto?> Top1(int registro, int codpedido, int codempresa)
        {
            // The integer keys are formatted straight into the query; they need no escaping.
            using var resp = await _http.GetAsync($"api/detalle-pedido/top1?registro={registro}&codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            // A 404 or 400 answer becomes null, which the callers above take as "no such line".
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            // Any other failure status throws HttpRequestException here, before the body is read.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetallePedidoDto>().ConfigureAwait(false);
        }
        public async Task<int> CantReg(int codpedido, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pedido/cant-reg?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
        public async Task<List<DetallePedidoListaDto>> ObtenerTodos(int codpedido, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pedido/obtener-todos?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can enumerate the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<DetallePedidoListaDto>>().ConfigureAwait(false) ?? new List<DetallePedidoListaDto>();
        }
        public async Task<List<DetallePedidoBuscarDto>> ObtenerTodosParaBuscar(int codpedido, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pedido/obtener-buscar?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetallePedidoBuscarDto>>().ConfigureAwait(false) ?? new List<DetallePedidoBuscarDto>();
        }
        public async Task<bool> ExisteReg(int registro, string codpedido, int codempresa)
        {
            // The string order code is URL-escaped so that characters such as & or spaces cannot
            // break the query; a null code is sent as empty.
            using var resp = await _http.GetAsync($"api/detalle-pedido/existe?registro={registro}&codpedido={Uri.EscapeDataString(codpedido ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
        public async Task Agregar(DetallePedidoDto input)
        { using var resp = await _http.PostAsJsonAsync("api/detalle-pedido/agregar", input).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }
        public async Task Modificar(DetallePedidoDto input)
        { using var resp = await _http.PostAsJsonAsync("api/detalle-pedido/modificar", input).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }
        /// <summary>
        /// Sends a POST with no body; the keys travel only in the query string.
        /// </summary>
        public async Task Eliminar(int codpedido, int codempresa)
        { using var resp = await _http.PostAsync($"api/detalle-pedido/eliminar?codpedido={codpedido}&codempresa={codempresa}", null).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }
    }
}
