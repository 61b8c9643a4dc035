/*
 * Implements IPermisoProcesoService against the api/permiso-proceso routes, using one HttpClient
 * that is either injected or taken from HttpFactory.Instance. The permission check and the
 * listings are GET requests with escaped query values. The article query and the add send their
 * DTO as a JSON POST body, and the two removals POST with null content and query parameters. Every
 * response passes EnsureSuccessStatusCode before its body is read, so server errors throw
 * HttpRequestException instead of yielding false or an empty list.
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
    public class PermisoProcesoApiClient : IPermisoProcesoService
    {
        private readonly HttpClient _http;

        public PermisoProcesoApiClient() : this(HttpFactory.Instance) { }

        /// <summary>
        /// A null client is rejected here rather than on the first request.
        /// </summary>
        public PermisoProcesoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<bool> TienePermiso(string codproceso, string perfil, int codempresa)
        {
            // Both strings are escaped after null becomes empty, and codempresa is appended
            // directly. A codproceso of "A&B" is sent as A%26B.
            using var resp = await _http.GetAsync($"api/permiso-proceso/tiene-permiso?codproceso={System.Uri.EscapeDataString(codproceso ?? "")}&perfil={System.Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<int>> PermisoArticulo(PermisoProcesoArticuloInputDto input)
        {
            // Uses POST and carries the filter DTO in the body; the reply is read as a JSON array
            // of integers.
            using var resp = await _http.PostAsJsonAsync("api/permiso-proceso/permiso-articulo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null reply becomes an empty list rather than null.
            return await resp.Content.ReadFromJsonAsync<List<int>>().ConfigureAwait(false) ?? new List<int>();
        }

        public async Task<List<PermisoProcesoListaDto>> ObtenerTodosProcesosPermisos(string perfil)
        {
            using var resp = await _http.GetAsync("api/permiso-proceso/obtener-todos-procesos-permisos?perfil=" + System.Uri.EscapeDataString(perfil ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoProcesoListaDto>>().ConfigureAwait(false) ?? new List<PermisoProcesoListaDto>();
        }

        public async Task<List<PermisoProcesoListaDto>> ObtenerTodosProcesosPermisosPorEmpresa(string perfil, int codempresa)
        {
            // Same response shape as ObtenerTodosProcesosPermisos, with codempresa added to the
            // query.
            using var resp = await _http.GetAsync($"api/permiso-proceso/obtener-todos-procesos-permisos-por-empresa?perfil={System.Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoProcesoListaDto>>().ConfigureAwait(false) ?? new List<PermisoProcesoListaDto>();
        }

        public async Task Agregar(PermisoProcesoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/permiso-proceso/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string perfil)
        {
            // Removes by profile only, with null content. EliminarPorEmpresa uses a separate route
            // that also takes codempresa.
            using var resp = await _http.PostAsync("api/permiso-proceso/eliminar?perfil=" + System.Uri.EscapeDataString(perfil ?? ""), null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPorEmpresa(string perfil, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/permiso-proceso/eliminar-por-empresa?perfil={System.Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
