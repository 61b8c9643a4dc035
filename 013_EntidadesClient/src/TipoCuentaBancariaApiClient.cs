/*
 * Calls the tipo-cuenta-bancaria HTTP endpoints and turns their JSON replies into DTOs, lists or a
 * bool for callers of ITipoCuentaBancariaService. Each method sends a GET through the one
 * HttpClient held in _http. Relative paths are resolved against that client's BaseAddress. Top1
 * maps 404 and 400 to null, and the list calls go through GetList, which maps them to an empty
 * list. ExisteReg lets every non-success status throw.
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
    /// <summary>HTTP client for the tipo-cuenta-bancaria endpoints.</summary>
    public class TipoCuentaBancariaApiClient : ITipoCuentaBancariaService
    {
        /// <summary>
        /// Shared by every call. This class never disposes it, so whoever passes it in keeps
        /// ownership.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Falls back to HttpFactory.Instance, so all instances built this way share that one
        /// client.
        /// </summary>
        public TipoCuentaBancariaApiClient() : this(HttpFactory.Instance) { }

        public TipoCuentaBancariaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<TipoCuentaBancariaDto> Top1(string codtipocuentabancaria)
        {
            // A null code is sent as an empty value, and other codes are percent-escaped: "01 A/B"
            // becomes codtipocuentabancaria=01%20A%2FB.
            using var resp = await _http.GetAsync(
                $"api/tipo-cuenta-bancaria/top1?codtipocuentabancaria={Uri.EscapeDataString(codtipocuentabancaria ?? "")}")
                .ConfigureAwait(false);

            // 404 and 400 mean there is no usable record for this code and are reported as null
            // rather than thrown. Any other non-2xx status throws HttpRequestException on the next
            // step.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            // Can also return null when the body is the JSON literal null.
            return await resp.Content.ReadFromJsonAsync<TipoCuentaBancariaDto>().ConfigureAwait(false);
        }

        public Task<List<TipoCuentaBancariaDto>> ObtenerTodos()
            => GetList<TipoCuentaBancariaDto>("api/tipo-cuenta-bancaria/obtener-todos");

        public Task<List<TipoCuentaBancariaCboDto>> Cbo()
            => GetList<TipoCuentaBancariaCboDto>("api/tipo-cuenta-bancaria/cbo");

        public async Task<bool> ExisteReg(string codtipocuentabancaria)
        {
            using var resp = await _http.GetAsync(
                $"api/tipo-cuenta-bancaria/existe?codtipocuentabancaria={Uri.EscapeDataString(codtipocuentabancaria ?? "")}")
                .ConfigureAwait(false);
            // There is no 404/400 check before this call, unlike Top1, so any non-success status,
            // including not found, throws here.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by ObtenerTodos and Cbo, so both get the same status handling and never receive a
        /// null list from this method.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            // The ?? covers a JSON null body, which ReadFromJsonAsync returns as null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
