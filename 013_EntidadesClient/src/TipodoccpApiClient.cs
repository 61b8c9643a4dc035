/*
 * Implements ITipodoccpService over HTTP: each method sends a GET to an api/tipodoccp route
 * through the HttpClient held in _http and deserializes the JSON reply. Top1 returns a full
 * TipodoccpDto, or null on 404 or 400. Both list methods return TipodoccpCboDto items through
 * GetList, which maps 404, 400 and a JSON null body to an empty list. ExisteReg returns the
 * server's bool.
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
    /// <summary>HTTP client for the tipodoccp endpoints.</summary>
    public class TipodoccpApiClient : ITipodoccpService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Defaults to the shared HttpFactory.Instance client, so every instance built this way
        /// shares its BaseAddress and headers.
        /// </summary>
        public TipodoccpApiClient() : this(HttpFactory.Instance) { }

        public TipodoccpApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<TipodoccpDto> Top1(string coddoc)
        {
            // A null code is sent as an empty value, and others are percent-escaped, e.g. "A&B"
            // becomes coddoc=A%26B.
            using var resp = await _http.GetAsync(
                $"api/tipodoccp/top1?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);

            // Not found and bad request both become null. Other failures throw on the next step.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipodoccpDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the short Codigo/Nombre item type, not the full TipodoccpDto that Top1 returns.
        /// </summary>
        public Task<List<TipodoccpCboDto>> ObtenerTodos()
            => GetList<TipodoccpCboDto>("api/tipodoccp/obtener-todos");

        /// <summary>
        /// Same item type and status handling as ObtenerTodos, but the orden-compra route.
        /// </summary>
        public Task<List<TipodoccpCboDto>> ObtenerTodosOrdendeCompra()
            => GetList<TipodoccpCboDto>("api/tipodoccp/orden-compra");

        public async Task<bool> ExisteReg(string coddoc)
        {
            using var resp = await _http.GetAsync(
                $"api/tipodoccp/existe?coddoc={Uri.EscapeDataString(coddoc ?? "")}").ConfigureAwait(false);
            // No status mapping here, so a 404 or 400 throws HttpRequestException instead of
            // yielding false.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        private async Task<List<T>> GetList<T>(string url)
        {
            // Shared by both list methods, so they return an empty list for 404 or 400 and throw
            // for other failures.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            // The ?? covers a JSON null body, so callers never receive null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
