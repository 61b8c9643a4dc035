/*
 * Implements IDuiService by calling the server's api/dui endpoints over an HttpClient, with one
 * request per method. Reads are GETs with query-string parameters, and writes are POSTs with a
 * JSON body, except Eliminar, which posts its keys in the query string. Every method calls
 * EnsureSuccessStatusCode, so any non-2xx reply surfaces as an HttpRequestException. List or DTO
 * results fall back to an empty instance when the body deserializes to null.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DuiApiClient : IDuiService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses the shared HttpFactory.Instance, while the other constructor
        /// rejects null, so every call below can assume _http is set.
        /// </summary>
        public DuiApiClient() : this(HttpFactory.Instance) { }
        public DuiApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<DuiDto> Top1(string codDui, int codempresa)
        {
            // codDui is URL-escaped and null becomes empty; for example, "A B&1" is sent as
            // "A%20B%261", so the ampersand cannot split the query.
            using var resp = await _http.GetAsync($"api/dui/top1?codDui={Uri.EscapeDataString(codDui ?? "")}&codempresa={codempresa}")
                              .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields a new empty DuiDto, never null.
            return await resp.Content.ReadFromJsonAsync<DuiDto>().ConfigureAwait(false) ?? new DuiDto();
        }

        public async Task<List<DuiCboDto>> Cbodui(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/dui/cbodui?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null list comes back as an empty list, so callers can enumerate without null
            // checks.
            return await resp.Content.ReadFromJsonAsync<List<DuiCboDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<List<DuiCboDto>> CboDuiValido(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/dui/cbo-dui-valido?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DuiCboDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<bool> ExisteReg(string codDui, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/dui/existe?codDui={Uri.EscapeDataString(codDui ?? "")}&codempresa={codempresa}")
                              .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // There is no fallback here: a body that is not a JSON boolean makes the read throw.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task ActualizarEstado(DuiActualizarEstadoInputDto input)
        {
            // The response body is discarded; only the status code matters to the caller.
            using var resp = await _http.PostAsJsonAsync("api/dui/actualizar-estado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<DuiDto>> Buscar(DuiBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/dui/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DuiDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/dui/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DuiDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/dui/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DuiDto>>().ConfigureAwait(false) ?? new();
        }

        public async Task Agregar(DuiUpsertDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/dui/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DuiUpsertDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/dui/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codDui, int codempresa)
        {
            // Sends a POST with no content; both keys travel in the query string, escaped the same
            // way as in Top1.
            using var resp = await _http.PostAsync($"api/dui/eliminar?codDui={Uri.EscapeDataString(codDui ?? "")}&codempresa={codempresa}", null)
                              .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
