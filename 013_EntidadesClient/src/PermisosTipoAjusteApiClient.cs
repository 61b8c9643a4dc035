/*
 * Implements IPermisosTipoAjusteService by sending each call as an HTTP request to routes under
 * api/permisos-tipo-ajuste on one HttpClient. Queries use GET with their values in the query
 * string and read JSON bodies. Writes use POST with either a JSON body or query parameters and no
 * content. Each method disposes its response and calls EnsureSuccessStatusCode, so a non-success
 * status becomes an HttpRequestException before any content is read.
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
    public class PermisosTipoAjusteApiClient : IPermisosTipoAjusteService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor takes the client from HttpFactory.Instance; because every
        /// path here is relative, the client in use must have a BaseAddress.
        /// </summary>
        public PermisosTipoAjusteApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client at construction; _http is readonly and set only here.
        /// </summary>
        public PermisosTipoAjusteApiClient(HttpClient http)
            => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<bool> TienePermiso(int codempresa, string usuario)
        {
            // usuario is escaped with Uri.EscapeDataString, so "ana lopez&x" becomes
            // "ana%20lopez%26x" and cannot add query parameters; a null usuario is sent as an
            // empty value.
            using var resp = await _http.GetAsync(
                $"api/permisos-tipo-ajuste/tiene-permiso?codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// The second argument is sent under the query name codempresaState, not codempresa as in
        /// the other routes.
        /// </summary>
        public async Task<List<PermisoTipoAjusteListaDto>> ObtenerTodosEmpresasPermisos(string usuario, int codempresaState)
        {
            using var resp = await _http.GetAsync(
                $"api/permisos-tipo-ajuste/obtener-todos-empresas-permisos?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresaState={codempresaState}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body deserializes to null, which is replaced with an empty list so
            // callers such as BuildDt get a list instead of null.
            return await resp.Content.ReadFromJsonAsync<List<PermisoTipoAjusteListaDto>>().ConfigureAwait(false) ?? new List<PermisoTipoAjusteListaDto>();
        }

        public async Task<List<PermisoTipoAjusteListaDto>> ObtenerTodosEmpresasPermisosFiltrado(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/permisos-tipo-ajuste/obtener-todos-empresas-permisos-filtrado?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoTipoAjusteListaDto>>().ConfigureAwait(false) ?? new List<PermisoTipoAjusteListaDto>();
        }

        public async Task<List<PermisoTipoAjusteListaDto>> ObtenerPermisoTipoAjuste(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/permisos-tipo-ajuste/obtener-permiso-tipo-ajuste?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoTipoAjusteListaDto>>().ConfigureAwait(false) ?? new List<PermisoTipoAjusteListaDto>();
        }

        public async Task AgregarSimple(PermisoTipoAjusteAgregarSimpleInputDto input)
        {
            // PostAsJsonAsync serializes the DTO as the JSON request body.
            using var resp = await _http.PostAsJsonAsync("api/permisos-tipo-ajuste/agregar-simple", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarPermiso(PermisoTipoAjusteAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/permisos-tipo-ajuste/agregar-permiso", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string usuario)
        {
            // The user goes in the query string, and the POST carries null content.
            using var resp = await _http.PostAsync(
                $"api/permisos-tipo-ajuste/eliminar?usuario={Uri.EscapeDataString(usuario ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPermisoSucursal(string usuario, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/permisos-tipo-ajuste/eliminar-permiso-sucursal?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
