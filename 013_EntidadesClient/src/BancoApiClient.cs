/*
 * HTTP implementation of the bank service. Each call goes to a fixed api/banco path through one
 * HttpClient, and JSON bodies map to the contract DTOs. Top1 and the list calls treat 404 and 400
 * as "nothing", while the other calls throw on any non-success status.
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
    /// <summary>
    /// Implementación HTTP de <see cref="IBancoService"/>. Cada método realiza una llamada al endpoint
    /// correspondiente y deserializa el resultado al DTO del contrato.
    /// </summary>
    public class BancoApiClient : IBancoService
    {
        /// <summary>
        /// Every request uses this client with relative paths, so it needs a base address set by
        /// whoever builds it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>Usa el <see cref="HttpClient"/> compartido.</summary>
        public BancoApiClient() : this(HttpFactory.Instance) { }

        public BancoApiClient(HttpClient http)
        {
            // A null client fails here at construction rather than at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>Null si la API responde 404 o 400.</summary>
        public async Task<BancoDto?> Top1(string codbanco)
        {
            using HttpResponseMessage resp = await _http.GetAsync($"api/banco/top1?codbanco={Uri.EscapeDataString(codbanco ?? "")}").ConfigureAwait(false);
            // Returns null for 404 and 400, which Banco's constructor and CreateAsync treat as
            // "not found". Other error statuses throw HttpRequestException.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<BancoDto>().ConfigureAwait(false);
        }

        public Task<List<BancoDto>> ObtenerTodos() => GetList<BancoDto>("api/banco/obtener-todos");

        public Task<List<BancoCboDto>> CboBanco() => GetList<BancoCboDto>("api/banco/cbo");

        public Task<List<BancoDto>> ObtenerTodosDepCheq() => GetList<BancoDto>("api/banco/dep-cheq");

        public async Task<bool> ExisteReg(string codbanco)
        {
            using HttpResponseMessage resp = await _http.GetAsync($"api/banco/existe?codbanco={Uri.EscapeDataString(codbanco ?? "")}").ConfigureAwait(false);
            // Unlike Top1 and GetList, a 404 or 400 here throws instead of being mapped to false.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerUltnum()
        {
            using HttpResponseMessage resp = await _http.GetAsync("api/banco/ultnum").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> CantReg()
        {
            using HttpResponseMessage resp = await _http.GetAsync("api/banco/cant-reg").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Agregar(BancoDto dto)
        {
            using HttpResponseMessage r = await _http.PostAsJsonAsync("api/banco/agregar", dto).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Modificar(BancoDto dto)
        {
            using HttpResponseMessage r = await _http.PostAsJsonAsync("api/banco/modificar", dto).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codbanco)
        {
            // Only the code is filled; nombre and tlf are left at the DTO's defaults, so the
            // endpoint receives just the key to delete.
            BancoDto dto = new BancoDto { codbanco = codbanco ?? "" };
            using HttpResponseMessage r = await _http.PostAsJsonAsync("api/banco/eliminar", dto).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Hace GET y deserializa una lista. Las respuestas 404 y 400 se traducen a lista vacía.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using HttpResponseMessage resp = await _http.GetAsync(url).ConfigureAwait(false);
            // 404 and 400 become an empty list, so callers such as ToDataTable get an empty table
            // instead of an exception.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            // A body of JSON null also yields an empty list, so callers of the three list methods
            // do not get null from this path.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
