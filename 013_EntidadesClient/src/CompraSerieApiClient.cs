/*
 * Calls the HTTP endpoints under api/compra-serie to implement ICompraSerieService, using one
 * injected HttpClient with relative URLs, so that client needs a BaseAddress. Each query sends a
 * GET with its arguments in the query string, throws HttpRequestException through
 * EnsureSuccessStatusCode on any non-2xx status, and then deserializes the JSON body into a list,
 * a bool or an int. Each command posts its input DTO as JSON and only checks the status. The
 * response body is ignored. The methods share no state beyond the client and can be called in any
 * order.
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
    public class CompraSerieApiClient : ICompraSerieService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Passes HttpFactory.Instance to the injecting constructor, so both constructors end in
        /// the same null check.
        /// </summary>
        public CompraSerieApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public CompraSerieApiClient(HttpClient http)
        {
            // Rejecting null here makes a missing client fail at construction instead of at the
            // first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<CompraSerieDto>> ObtenerTodosPorCompra(string codarticulo, int codempresa, int codcompra)
        {
            // Uri.EscapeDataString keeps a code such as "A&B" from splitting the query, since it
            // is sent as "A%26B". A null code is sent as an empty value. The integers need no
            // escaping, and the using block disposes the response on every path, including when
            // EnsureSuccessStatusCode throws.
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/obtener-todos-por-compra?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&codcompra={codcompra}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // ReadFromJsonAsync yields null for a JSON "null" body. That null is replaced by
                // an empty list, so callers can iterate the result without a null check.
                return await resp.Content.ReadFromJsonAsync<List<CompraSerieDto>>().ConfigureAwait(false) ?? new List<CompraSerieDto>();
            }
        }

        public async Task<List<CompraSerieDto>> ObtenerTodosLibres(string codarticulo, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/obtener-todos-libres?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Same empty-list fallback as ObtenerTodosPorCompra. Every list query in this
                // class returns a non-null list once the status is a success.
                return await resp.Content.ReadFromJsonAsync<List<CompraSerieDto>>().ConfigureAwait(false) ?? new List<CompraSerieDto>();
            }
        }

        public async Task<List<CompraSerieDto>> ObtenerTodos2(string codarticulo, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/obtener-todos2?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<CompraSerieDto>>().ConfigureAwait(false) ?? new List<CompraSerieDto>();
            }
        }

        /// <summary>
        /// Both text arguments are escaped and null-coalesced, so a null serie reaches the server
        /// as an empty serie parameter.
        /// </summary>
        public async Task<bool> ExisteSerie(string codarticulo, int codempresa, string serie)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/existe-serie?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&serie={Uri.EscapeDataString(serie ?? "")}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // bool is a value type, so there is no null fallback. The body must be a JSON true
                // or false, and a null or non-boolean body makes deserialization throw instead of
                // returning false.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteReg(string codarticulo, int codempresa, int codcompra)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&codcompra={codcompra}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// random is sent unchanged as an integer query value, exactly like codcompra in ExisteReg.
        /// </summary>
        public async Task<bool> ExisteRegFactura(string codarticulo, int codempresa, int random)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/existe-factura?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&random={random}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteRegLibre(string codarticulo, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/existe-libre?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantRegFactura(string codarticulo, int codempresa, int codfactura)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-serie/cant-reg-factura?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&codfactura={codfactura}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The server must answer with a bare JSON number. As with the bool queries, there
                // is no default value when the body is null.
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The DTO is serialized as the POST body. After the status check nothing is read back, so
        /// the caller only learns success or an exception.
        /// </summary>
        public async Task Agregar(CompraSerieAgregarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-serie/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ModificarFactura(CompraSerieModificarFacturaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-serie/modificar-factura", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ModificarFacturaRandom(CompraSerieModificarFacturaRandomInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-serie/modificar-factura-random", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
