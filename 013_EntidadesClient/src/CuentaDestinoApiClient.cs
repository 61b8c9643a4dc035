/*
 * Implements the cuenta-destino service contract as HTTP calls to endpoints under
 * api/cuenta-destino, passing codempresa and codpais in the query string or sending DTOs as JSON
 * bodies. Each method sends one request, throws HttpRequestException from EnsureSuccessStatusCode
 * on a non-success status, and disposes the response when it returns. Every method uses the
 * injected or factory client, except GuardarAtomico, which sends through the client that
 * HttpFactory.GuardadoPara returns for it.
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
    public class CuentaDestinoApiClient : ICuentaDestinoService
    {
        private readonly HttpClient _http;

        // Constructor por defecto: usa la fábrica
        public CuentaDestinoApiClient() : this(HttpFactory.Instance) { }

        // Constructor opcional para tests o DI
        public CuentaDestinoApiClient(HttpClient http)
        {
            // Failing here rejects a null client at construction instead of at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<CuentaDestinoDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/cuenta-destino/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list, so callers never receive null from this
            // method.
            return await resp.Content.ReadFromJsonAsync<List<CuentaDestinoDto>>().ConfigureAwait(false)
                   ?? new List<CuentaDestinoDto>();
        }

        public async Task<List<CuentaDestinoDto>> ObtenerPorPais(string codpais, int codempresa)
        {
            // A null codpais is sent as an empty value, and escaping keeps characters such as
            // spaces or & from splitting the query string.
            using var resp = await _http.GetAsync(
                $"api/cuenta-destino/obtener-por-pais?codpais={Uri.EscapeDataString(codpais ?? "")}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CuentaDestinoDto>>().ConfigureAwait(false)
                   ?? new List<CuentaDestinoDto>();
        }

        public async Task<bool> Existe(string codpais, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cuenta-destino/existe?codpais={Uri.EscapeDataString(codpais ?? "")}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON boolean: unlike the list methods, there is no fallback when
            // the value is missing or null.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(CuentaDestinoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/cuenta-destino/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Actualizar(CuentaDestinoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/cuenta-destino/actualizar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codpais, int codempresa)
        {
            // The POST carries no body; the key that selects the record to delete travels only in
            // the query string.
            using var resp = await _http.PostAsync(
                $"api/cuenta-destino/eliminar?codpais={Uri.EscapeDataString(codpais ?? "")}&codempresa={codempresa}",
                content: null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarTodos(int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/cuenta-destino/eliminar-todos?codempresa={codempresa}",
                content: null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<CuentaDestinoGuardarAtomicoResultDto> GuardarAtomico(CuentaDestinoGuardarAtomicoInputDto input)
        {
            using var resp = await HttpFactory
                .GuardadoPara(_http)
                .PostAsJsonAsync("api/cuenta-destino/guardar-atomico", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            // There is no fallback here, so a JSON null body returns null to the caller.
            return await resp.Content.ReadFromJsonAsync<CuentaDestinoGuardarAtomicoResultDto>().ConfigureAwait(false);
        }
    }
}
