/*
 * Implements IListaPrecioService over HTTP. Each method sends one GET or POST to a route under
 * api/lista-precio on the held HttpClient, disposes the response when it returns, and reads the
 * JSON body into the contract DTOs. The routes are relative, so the HttpClient must have a
 * BaseAddress. A non-success status throws HttpRequestException from EnsureSuccessStatusCode,
 * except in Top1, where 404 and 400 mean no record. List results are never null, because a JSON
 * null body becomes an empty list.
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
    /// HTTP hacia /api/lista-precio.
    /// </summary>
    public class ListaPrecioApiClient : IListaPrecioService
    {
        /// <summary>
        /// Every call uses this client, and this class never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Parameterless form for callers without injection. It delegates with
        /// HttpFactory.Instance, so a null there fails the same null check as an explicit argument.
        /// </summary>
        public ListaPrecioApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public ListaPrecioApiClient(HttpClient http)
        {
            // Rejects null here, so a missing client fails at construction rather than at the
            // first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<ListaPrecioDto?> Top1(string codlista, int codempresa)
        {
            // codlista is percent-escaped, and a null one is sent as empty. For example "A&B" goes
            // out as "A%26B", so the ampersand cannot split the query string.
            using var resp = await _http.GetAsync(
                    $"api/lista-precio/top1?codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // 404 and 400 are both read as no matching list and return null before
            // EnsureSuccessStatusCode runs. Any other failure status still throws.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            // Also yields null if the server answers 200 with a JSON null body.
            return await resp.Content.ReadFromJsonAsync<ListaPrecioDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/lista-precio/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<ListaPrecioListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/lista-precio/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body is replaced with an empty list, so callers can iterate without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<ListaPrecioListaDto>>().ConfigureAwait(false) ?? new List<ListaPrecioListaDto>();
        }

        public async Task<List<ListaPrecioCboDto>> ObtenerTodosCbo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/lista-precio/obtener-todos-cbo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same empty-list fallback as ObtenerTodos.
            return await resp.Content.ReadFromJsonAsync<List<ListaPrecioCboDto>>().ConfigureAwait(false) ?? new List<ListaPrecioCboDto>();
        }

        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/lista-precio/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Parsed as a bare JSON number, as in CantReg.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<ListaPrecioListaDto>> ObtenerTodos2(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/lista-precio/obtener-todos2?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same empty-list fallback as ObtenerTodos.
            return await resp.Content.ReadFromJsonAsync<List<ListaPrecioListaDto>>().ConfigureAwait(false) ?? new List<ListaPrecioListaDto>();
        }

        public async Task<bool> ExisteReg(string codlista, int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/lista-precio/existe?codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON true or false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(ListaPrecioDto input)
        {
            using var _ = await _http.PostAsJsonAsync("api/lista-precio/agregar", input).ConfigureAwait(false);
            // Only the status is checked, and any success body is ignored.
            _.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ListaPrecioDto input)
        {
            using var _ = await _http.PostAsJsonAsync("api/lista-precio/modificar", input).ConfigureAwait(false);
            _.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codlista, int codempresa)
        {
            // Both keys travel in the query string with the same escaping as Top1, and the POST
            // carries no content.
            using var _ = await _http
                .PostAsync(
                    $"api/lista-precio/eliminar?codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}",
                    null)
                .ConfigureAwait(false);
            _.EnsureSuccessStatusCode();
        }

        public async Task<List<ListaPrecioListaDto>> Buscar(ListaPrecioBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/lista-precio/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The search filters go as a JSON body, and a JSON null reply becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<ListaPrecioListaDto>>().ConfigureAwait(false) ?? new List<ListaPrecioListaDto>();
        }
    }
}
