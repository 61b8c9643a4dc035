/*
 * Implements IPedidoService over HTTP. Each method builds a relative URL under api/pedido, sends
 * it through one HttpClient, and calls EnsureSuccessStatusCode so that an unexpected non-success
 * status throws HttpRequestException. Reads use GET with query parameters. Agregar, Modificar and
 * the search and atomic calls POST a JSON body, while Eliminar, AnularPedido and ProcesarPedido
 * POST no body and put the keys in the query string. When a JSON body deserializes to null, list
 * and DTO methods return a fresh empty object instead of null. AnularPedido and
 * AgregarPedidoAtomica send through HttpFactory.GuardadoPara(_http) rather than _http directly.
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
    public class PedidoApiClient : IPedidoService
    {
        /// <summary>
        /// Every URL here is relative, so this client must have a BaseAddress; without one,
        /// HttpClient throws InvalidOperationException on the first request.
        /// </summary>
        private readonly HttpClient _http;
        public PedidoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client at construction time, so a missing client fails here instead of on
        /// the first request.
        /// </summary>
        public PedidoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<PedidoDto> Top1(int codpedido, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pedido/top1?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 count as "no such order" and return null, which callers treat as an
            // empty result. Any other failure status throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PedidoDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pedido/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PedidoCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Uri.EscapeDataString keeps the criterion intact in the query string; for example, "a
            // b&c" is sent as "a%20b%26c". A null criterion is sent as empty.
            using var resp = await _http.GetAsync($"api/pedido/obtener-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can loop over the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<PedidoCriterioDto>>().ConfigureAwait(false) ?? new List<PedidoCriterioDto>();
        }

        public async Task<PedidoPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/pedido/obtener-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PedidoPaginadoResultDto>().ConfigureAwait(false) ?? new PedidoPaginadoResultDto();
        }

        public async Task<bool> ExisteReg(int codpedido, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pedido/existe?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(PedidoDto input)
        {
            // Posts the DTO serialized as JSON; the response body is never read, so only the
            // status code decides success.
            using var resp = await _http.PostAsJsonAsync("api/pedido/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pedido/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<PedidoPosicionDto> ObtenerPosicion(int codpedido, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/pedido/obtener-posicion?codpedido={codpedido}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty position DTO, whose Pagina and Fila keep their
            // default values.
            return await resp.Content.ReadFromJsonAsync<PedidoPosicionDto>().ConfigureAwait(false) ?? new PedidoPosicionDto();
        }

        public async Task Modificar(PedidoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/pedido/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codpedido, int codempresa)
        {
            // Passing null as the content sends a POST with no body; the keys travel only in the
            // query string.
            using var resp = await _http.PostAsync($"api/pedido/eliminar?codpedido={codpedido}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularPedido(int codpedido, int codempresa)
        {
            // The request goes through HttpFactory.GuardadoPara(_http) instead of _http, with no
            // body and the keys in the query string.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/pedido/anular-pedido?codpedido={codpedido}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ProcesarPedido(int codpedido, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/pedido/procesar-pedido?codpedido={codpedido}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pedido/existe-cotizacion-relacionado?codcotizacion={codcotizacion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<PedidoAtomicoResultDto> AgregarPedidoAtomica(PedidoAtomicoInputDto input)
        {
            // A null input is replaced with an empty input DTO, so a body is always sent.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/pedido/agregar-atomico", input ?? new PedidoAtomicoInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // If the response deserializes to null, the caller still gets a failure result with
            // Success false, an error message and PasoQueFallo set to "commit", rather than null.
            return await resp.Content.ReadFromJsonAsync<PedidoAtomicoResultDto>().ConfigureAwait(false)
                   ?? new PedidoAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "commit" };
        }

        public async Task<PedidoPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(PedidoPaginadoBusquedaInputDto input)
        {
            // A null input is replaced with an empty search DTO, and a JSON null response becomes
            // an empty table DTO.
            using var resp = await _http.PostAsJsonAsync("api/pedido/obtener-paginado-busqueda", input ?? new PedidoPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PedidoPaginadoTablaDto>().ConfigureAwait(false) ?? new PedidoPaginadoTablaDto();
        }
    }
}
