/*
 * Implements the branch-account service contract over HTTP against the "api/cuenta-sucursal"
 * routes, using one HttpClient that is either injected or taken from HttpFactory.Instance. Reads
 * are GETs whose JSON lists fall back to empty lists when the body is null, and writes are POSTs
 * that only check the status. Every method calls EnsureSuccessStatusCode with no special case, so
 * a 404 or 400 throws HttpRequestException instead of giving an empty result or false.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CuentaSucursalApiClient : ICuentaSucursalService
    {
        private readonly HttpClient _http;

        public CuentaSucursalApiClient() : this(HttpFactory.Instance) { }

        public CuentaSucursalApiClient(HttpClient http)
        {
            // A null client is rejected at construction, so the methods can use _http without
            // checks.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<CuentaSucursalDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-sucursal/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CuentaSucursalDto>>().ConfigureAwait(false)
                   ?? new List<CuentaSucursalDto>();
        }

        public async Task<List<CuentaSucursalGridDto>> ObtenerTodosCuentas(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-sucursal/obtener-todos-cuentas?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CuentaSucursalGridDto>>().ConfigureAwait(false)
                   ?? new List<CuentaSucursalGridDto>();
        }

        public async Task<List<CuentaSucursalDto>> ObtenerPorSucursal(string codsucursal, int codempresa)
        {
            // The branch code is escaped and a null is sent as an empty value, so a missing code
            // still forms a valid query string.
            using var resp = await _http.GetAsync(
                $"api/cuenta-sucursal/obtener-por-sucursal?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CuentaSucursalDto>>().ConfigureAwait(false)
                   ?? new List<CuentaSucursalDto>();
        }

        public async Task<bool> Existe(string codsucursal, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cuenta-sucursal/existe?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Existe needs a JSON boolean body. A 404 throws here rather than meaning false, so
            // CuentaSucursal.Upsert stops with that exception.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(CuentaSucursalDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/cuenta-sucursal/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Actualizar(CuentaSucursalDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/cuenta-sucursal/actualizar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codsucursal, int codempresa)
        {
            // Deletion is a POST with no body and both keys in the query string.
            using var r = await _http.PostAsync(
                $"api/cuenta-sucursal/eliminar?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task EliminarTodos(int codempresa)
        {
            // Sends only the company number, with no branch code and no body.
            using var r = await _http.PostAsync($"api/cuenta-sucursal/eliminar-todos?codempresa={codempresa}", null)
                .ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }
    }
}
