/*
 * Implements IPermisoService over HTTP. Each method sends a request to an api/permiso route and
 * calls EnsureSuccessStatusCode, which throws on any non-success status. Read methods then
 * deserialize the JSON body. Before query values are escaped with Uri.EscapeDataString, null is
 * replaced by an empty string, so a null user is sent as an empty parameter rather than omitted.
 * Every call uses the HttpClient supplied at construction, except the atomic profile save, which
 * sends through the client HttpFactory.GuardadoPara returns for it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class PermisoApiClient : IPermisoService
    {
        /// <summary>
        /// Shared by every call on this instance; no method here creates or disposes a client per
        /// request.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Falls back to HttpFactory.Instance, so the relative routes below resolve against that
        /// client's BaseAddress.
        /// </summary>
        public PermisoApiClient() : this(HttpFactory.Instance) { }

        public PermisoApiClient(System.Net.Http.HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<List<PermisoUsuarioMenuDto>> ObtenerTodos2(string usuario)
        {
            // For usuario "ana lopez" the query becomes usuario=ana%20lopez. An ampersand inside a
            // name is sent as %26 so it cannot start a new parameter.
            using var resp = await _http.GetAsync("api/permiso/obtener-todos2?usuario=" + System.Uri.EscapeDataString(usuario ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list, so callers never receive null from this
            // method.
            return await resp.Content.ReadFromJsonAsync<List<PermisoUsuarioMenuDto>>().ConfigureAwait(false) ?? new List<PermisoUsuarioMenuDto>();
        }

        public async Task<List<PermisoMenuFaltanteDto>> ObtenerMenus(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/permiso/obtener-menus?usuario={System.Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PermisoMenuFaltanteDto>>().ConfigureAwait(false) ?? new List<PermisoMenuFaltanteDto>();
        }

        public async Task<bool> TienePermiso(string nombre, string usuario)
        {
            using var resp = await _http.GetAsync("api/permiso/tiene-permiso?nombre=" + System.Uri.EscapeDataString(nombre ?? "") + "&usuario=" + System.Uri.EscapeDataString(usuario ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON boolean. A JSON null cannot deserialize to bool and throws
            // rather than returning false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TienePermisoMenu(string nombremenu, string usuario)
        {
            using var resp = await _http.GetAsync("api/permiso/tiene-permiso-menu?nombremenu=" + System.Uri.EscapeDataString(nombremenu ?? "") + "&usuario=" + System.Uri.EscapeDataString(usuario ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(PermisoAgregarInputDto input)
        {
            // A null input is serialized as a JSON null body. The method reads no response body
            // and signals failure only by throwing.
            using var resp = await _http.PostAsJsonAsync("api/permiso/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(PermisoEliminarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/permiso/eliminar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task GuardarPerfilAtomico(PermisosPerfilGuardarInputDto input)
        {
            // A null input is replaced by a default DTO, so this POST always carries an object
            // body.
            var content = System.Net.Http.Json.JsonContent.Create(input ?? new PermisosPerfilGuardarInputDto());
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "api/permiso/guardar-atomico")
            {
                Content = content
            };
            // Runs on the request message before it is sent, so whatever the helper sets on that
            // message goes out with it.
            IdempotencyKeyHelper.Apply(req);
            // Sent through the client HttpFactory.GuardadoPara derives from _http, not through
            // _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
