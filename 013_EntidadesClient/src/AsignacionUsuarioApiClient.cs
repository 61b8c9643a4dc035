/*
 * Implements IAsignacionUsuarioService over HTTP, mapping each method to a route under
 * api/asignacion-usuario. Queries go as GET with query-string parameters. Writes go as POST with a
 * JSON body or, for Eliminar, with only a query string. Responses are read with ReadFromJsonAsync,
 * and non-success statuses throw through EnsureSuccessStatusCode, except the 404 and 400 that Top1
 * turns into null. The HttpClient comes from the caller or from HttpFactory.Instance and is kept
 * for the client's lifetime.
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
    public class AsignacionUsuarioApiClient : IAsignacionUsuarioService
    {
        private readonly HttpClient _http;

        public AsignacionUsuarioApiClient() : this(HttpFactory.Instance) { }

        public AsignacionUsuarioApiClient(HttpClient http)
        {
            // A null client is rejected at construction so each method can use _http without
            // checking it.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<AsignacionUsuarioDto?> Top1(string usuario, int codempresa)
        {
            // Uri.EscapeDataString keeps usuario inside its parameter, so "a&b" becomes "a%26b"
            // instead of starting a new parameter, and a null usuario is sent as an empty value;
            // the relative path resolves against the HttpClient's BaseAddress.
            using var resp = await _http
                .GetAsync($"api/asignacion-usuario/top1?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // Both 404 and 400 reach the caller as null, meaning no record; any other non-success
            // status throws below.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<AsignacionUsuarioDto>()
                .ConfigureAwait(false);
        }

        public async Task<List<AsignacionUsuarioDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/asignacion-usuario/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers never receive null from this
            // method.
            return await resp.Content
                       .ReadFromJsonAsync<List<AsignacionUsuarioDto>>()
                       .ConfigureAwait(false)
                   ?? new List<AsignacionUsuarioDto>();
        }

        public async Task<bool> ExisteReg(string usuario, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/asignacion-usuario/existe?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<bool>()
                .ConfigureAwait(false);
        }

        public async Task Agregar2(AsignacionUsuarioAgregar2Dto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/asignacion-usuario/agregar2", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codempresa)
        {
            // POST with no body; the company to delete travels only in the query string.
            using var resp = await _http
                .PostAsync($"api/asignacion-usuario/eliminar?codempresa={codempresa}", null)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task Agregar(AsignacionUsuarioAgregar2Dto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/asignacion-usuario/agregar", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task<AsignacionUsuarioReemplazarAtomicoResultDto> ReemplazarAtomico(
            AsignacionUsuarioReemplazarAtomicoInputDto input)
        {
            // This request alone goes through HttpFactory.GuardadoPara(_http) rather than through
            // _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/asignacion-usuario/reemplazar-atomico", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            return await resp.Content
                       .ReadFromJsonAsync<AsignacionUsuarioReemplazarAtomicoResultDto>()
                       .ConfigureAwait(false);
        }
    }
}
