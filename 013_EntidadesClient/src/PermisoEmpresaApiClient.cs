/*
 * Implements IPermisoEmpresaService against the api/permiso-empresa routes on one HttpClient.
 * Reads send GET requests with query parameters and deserialize JSON. Adds POST the DTO as a JSON
 * body. Removals POST with their parameters in the query string and no body. Every method calls
 * EnsureSuccessStatusCode before reading, so a non-success status surfaces as an exception rather
 * than a default value. String parameters are escaped after null becomes an empty string, while
 * codempresa is written as a plain integer.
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
    public class PermisoEmpresaApiClient : IPermisoEmpresaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the client held by HttpFactory.Instance, so instances made this way share it.
        /// </summary>
        public PermisoEmpresaApiClient() : this(HttpFactory.Instance) { }

        /// <summary>
        /// Rejects a null client at construction, so later calls cannot fail on a null _http.
        /// </summary>
        public PermisoEmpresaApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<bool> TienePermiso(int codempresa, string usuario)
        {
            // For codempresa 5 and usuario "j perez" the request is
            // tiene-permiso?codempresa=5&usuario=j%20perez.
            using var resp = await _http.GetAsync($"api/permiso-empresa/tiene-permiso?codempresa={codempresa}&usuario={System.Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Requires a JSON boolean body; anything else, including null, throws during
            // deserialization.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<PermisoEmpresaListaDto>> ObtenerTodosEmpresasPermisos(string usuario)
        {
            using var resp = await _http.GetAsync("api/permiso-empresa/obtener-todos-empresas-permisos?usuario=" + System.Uri.EscapeDataString(usuario ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can iterate the result without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<PermisoEmpresaListaDto>>().ConfigureAwait(false) ?? new List<PermisoEmpresaListaDto>();
        }

        public async Task<List<PermisoEmpresaListaDto>> ObtenerTodosEmpresasPermisosFiltrado(string usuario, int codempresa)
        {
            // Same response shape as the unfiltered list; only the route and the added codempresa
            // parameter differ.
            using var resp = await _http.GetAsync($"api/permiso-empresa/obtener-todos-empresas-permisos-filtrado?usuario={System.Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoEmpresaListaDto>>().ConfigureAwait(false) ?? new List<PermisoEmpresaListaDto>();
        }

        public async Task<List<PermisoSucursalDto>> ObtenerPermisoSucursal(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/permiso-empresa/obtener-permiso-sucursal?usuario={System.Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoSucursalDto>>().ConfigureAwait(false) ?? new List<PermisoSucursalDto>();
        }

        public async Task Agregar(PermisoEmpresaDto input)
        {
            // The DTO is serialized as the request body, and the response body is never read.
            using var resp = await _http.PostAsJsonAsync("api/permiso-empresa/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarPermisoSucursal(PermisoSucursalAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/permiso-empresa/agregar-permiso-sucursal", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string usuario)
        {
            // Passes null content, so the POST has no body and the user to remove is sent only in
            // the query string.
            using var resp = await _http.PostAsync($"api/permiso-empresa/eliminar?usuario=" + System.Uri.EscapeDataString(usuario ?? ""), null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPermisoSucursal(string usuario, int codempresa)
        {
            // Both the user and the company go in the query string; only the string value needs
            // escaping.
            using var resp = await _http.PostAsync($"api/permiso-empresa/eliminar-permiso-sucursal?usuario={System.Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
