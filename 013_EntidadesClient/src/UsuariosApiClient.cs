/*
 * Wraps a REST service for user records as an implementation of IUsuariosService. Each method call
 * becomes one HTTP request to a relative path under api/usuarios on a single HttpClient. Text
 * arguments go into query strings through Uri.EscapeDataString, with null sent as an empty value,
 * and structured inputs travel as JSON bodies. Each method disposes its response after reading it
 * and calls EnsureSuccessStatusCode, so an error status surfaces as HttpRequestException, except
 * that the three single-record lookups turn 404 and 400 into null. List methods never return null.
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
    /// Methods are independent of each other: there is no required call order and no state shared
    /// between calls apart from the HttpClient.
    /// </summary>
    public class UsuariosApiClient : IUsuariosService
    {
        /// <summary>
        /// Comes either from HttpFactory.Instance or from the caller and is never disposed here.
        /// Every path below is relative, so this client needs a BaseAddress; without one HttpClient
        /// throws InvalidOperationException before sending anything.
        /// </summary>
        private readonly HttpClient _http;

        // Ctor por defecto: usa HttpFactory.Instance (compatibilidad con llamadas existentes)
        public UsuariosApiClient() : this(HttpFactory.Instance) { }

        // Ctor con cliente inyectado (para pruebas)
        public UsuariosApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        /// <summary>
        /// Returns null both when the user is not found (404) and when the server rejects the query
        /// (400), so callers cannot tell the two apart; any other failure status still throws.
        /// </summary>
        public async Task<UsuariosDto?> PorUsuario(string usuario)
        {
            // Null becomes "" first because Uri.EscapeDataString throws ArgumentNullException on
            // null. For example, "ana lopez" is sent as usuario=ana%20lopez.
            using var resp = await _http.GetAsync($"api/usuarios/por-usuario?usuario={Uri.EscapeDataString(usuario ?? "")}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // The body is read before the using declaration disposes the response at method exit;
            // a JSON null body yields null.
            return await resp.Content.ReadFromJsonAsync<UsuariosDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the credentials in a JSON body rather than the query string. A 404 here throws
        /// instead of producing false, unlike the lookups that map it to null.
        /// </summary>
        public async Task<bool> ClaveCorrecta(string usuario, string clave)
        {
            // The anonymous type's property names become the JSON keys usuario and clave, and null
            // arguments are sent as empty strings.
            var req = new { usuario = usuario ?? "", clave = clave ?? "" };
            using var resp = await _http.PostAsJsonAsync("api/usuarios/clave-correcta", req)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The server's JSON true or false is the result; a body that is not a boolean makes
            // deserialization throw.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Expects a bare JSON integer in the response body.
        /// </summary>
        public async Task<int> CantReg()
        {
            using var resp = await _http.GetAsync("api/usuarios/cant-reg").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Follows the same rule as PorUsuario: 404 and 400 give null, and other error statuses
        /// throw.
        /// </summary>
        public async Task<UsuariosTop1Dto?> ObtenerTop1(string usuario)
        {
            using var resp = await _http.GetAsync($"api/usuarios/top1?usuario={Uri.EscapeDataString(usuario ?? "")}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<UsuariosTop1Dto>().ConfigureAwait(false);
        }

        public async Task<List<UsuarioAccesoDto>> ObtenerAcceso()
        {
            using var resp = await _http.GetAsync("api/usuarios/acceso").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The fallback only applies to a JSON null body, because an empty JSON array already
            // deserializes to an empty list. The same pattern repeats in every list method below.
            return await resp.Content.ReadFromJsonAsync<List<UsuarioAccesoDto>>().ConfigureAwait(false)
                   ?? new List<UsuarioAccesoDto>();
        }

        public async Task<List<UsuarioAccesoDto>> ObtenerAccesoPorLicencia(string licencia)
        {
            // The licence value is escaped the same way as user names, with null sent as an empty
            // value.
            using var resp = await _http.GetAsync($"api/usuarios/acceso-licencia?licencia={Uri.EscapeDataString(licencia ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuarioAccesoDto>>().ConfigureAwait(false)
                   ?? new List<UsuarioAccesoDto>();
        }

        public async Task<List<UsuarioAccesoDto>> ObtenerAccesoPorEmpresa(int codempresa)
        {
            // An int is interpolated without escaping because it formats to plain digits; for
            // example, codempresa 12 gives codempresa=12.
            using var resp = await _http.GetAsync($"api/usuarios/acceso-empresa?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuarioAccesoDto>>().ConfigureAwait(false)
                   ?? new List<UsuarioAccesoDto>();
        }

        public async Task<List<UsuariosListaDto>> ObtenerTodos()
        {
            using var resp = await _http.GetAsync("api/usuarios/obtener-todos").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosListaDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosListaDto>();
        }

        public async Task<List<UsuariosListaDto>> ObtenerTodosPorEmpresa(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/usuarios/obtener-todos-empresa?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosListaDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosListaDto>();
        }

        public async Task<List<UsuariosSimpleDto>> ObtenerTodos2()
        {
            using var resp = await _http.GetAsync("api/usuarios/obtener-todos-2").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosSimpleDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosSimpleDto>();
        }

        public async Task<List<UsuariosPermisoAlmacenDto>> ObtenerTodosPermisoAlmacen()
        {
            using var resp = await _http.GetAsync("api/usuarios/permiso-almacen").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosPermisoAlmacenDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosPermisoAlmacenDto>();
        }

        public async Task<List<UsuariosPermisoAlmacenDto>> ObtenerTodosPermisoAlmacenPorEmpresa(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/usuarios/permiso-almacen-empresa?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosPermisoAlmacenDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosPermisoAlmacenDto>();
        }

        public async Task<List<UsuarioAccesoDto>> ObtenerCbo()
        {
            using var resp = await _http.GetAsync("api/usuarios/cbo").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuarioAccesoDto>>().ConfigureAwait(false)
                   ?? new List<UsuarioAccesoDto>();
        }

        public async Task<List<UsuarioAccesoDto>> ObtenerCboPorPerfil(string perfil, int codempresa)
        {
            // Only perfil needs escaping, so a value such as "a&b" is sent as perfil=a%26b and
            // cannot split into an extra query parameter ahead of codempresa.
            using var resp = await _http
                .GetAsync($"api/usuarios/cbo-perfil?perfil={Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuarioAccesoDto>>().ConfigureAwait(false)
                   ?? new List<UsuarioAccesoDto>();
        }

        public async Task<List<UsuariosCboNombreDto>> ObtenerCboExcepto(string perfil, int codempresa)
        {
            // Builds the same query string as ObtenerCboPorPerfil but targets a different path and
            // deserializes a different DTO.
            using var resp = await _http
                .GetAsync($"api/usuarios/cbo-excepto?perfil={Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosCboNombreDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosCboNombreDto>();
        }

        public async Task<List<UsuariosCboNombreDto>> ObtenerCboNombre()
        {
            using var resp = await _http.GetAsync("api/usuarios/cbo-nombre").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosCboNombreDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosCboNombreDto>();
        }

        public async Task<List<UsuariosPerfilUsersDto>> ObtenerPerfilUsers(string usuario)
        {
            using var resp = await _http
                .GetAsync($"api/usuarios/perfil-users?usuario={Uri.EscapeDataString(usuario ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosPerfilUsersDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosPerfilUsersDto>();
        }

        public async Task<bool> ExisteReg(string usuario)
        {
            // The answer comes straight from the server; a 404 throws rather than being read as
            // false.
            using var resp = await _http.GetAsync($"api/usuarios/existe?usuario={Uri.EscapeDataString(usuario ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> EstaActivo(string usuario)
        {
            using var resp = await _http
                .GetAsync($"api/usuarios/esta-activo?usuario={Uri.EscapeDataString(usuario ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ClaveAutorizacion(string password)
        {
            // The password goes in a JSON body, with null sent as an empty string.
            var body = new ClaveAutorizacionInputDto { password = password ?? "" };
            using var resp = await _http.PostAsJsonAsync("api/usuarios/clave-autorizacion", body)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ClaveAutorizacionVendedor(int codempresa, string codvendedor, string password)
        {
            // Null vendor code or password are replaced by empty strings before serialization,
            // while the company code is sent as given.
            var body = new VendedorAutorizacionInputDto
            {
                Codempresa = codempresa,
                Codvendedor = codvendedor ?? "",
                Password = password ?? ""
            };
            using var resp = await _http.PostAsJsonAsync("api/usuarios/clave-autorizacion-vendedor", body)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(UsuariosDto input)
        {
            // No response body is read: success is decided only by the status code, and the input
            // is serialized as given.
            using var resp = await _http.PostAsJsonAsync("api/usuarios/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(UsuariosDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/usuarios/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // ---------- Usuarios con permisos ----------
        public async Task<UsuarioPermisosDto?> ObtenerPermisos(string usuario, int codempresa)
        {
            // Keys the lookup on both user and company; 404 and 400 become null, as in PorUsuario.
            using var resp = await _http.GetAsync($"api/usuarios/permisos?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<UsuarioPermisosDto>().ConfigureAwait(false);
        }

        public async Task AgregarConPermisos(UsuariosDto usuario, UsuarioPermisosDto permisos)
        {
            // Wraps the user and its permissions into one body, so the server receives both in a
            // single request.
            var input = new UsuarioConPermisosDto { Usuario = usuario, Permisos = permisos };
            using var resp = await _http.PostAsJsonAsync("api/usuarios/agregar-con-permisos", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarConPermisos(UsuariosDto usuario, UsuarioPermisosDto permisos)
        {
            var input = new UsuarioConPermisosDto { Usuario = usuario, Permisos = permisos };
            // Uses the same combined body as AgregarConPermisos, posted to the modify path.
            using var resp = await _http.PostAsJsonAsync("api/usuarios/modificar-con-permisos", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // ---------- ELIMINAR ----------
        public async Task Eliminar(string usuario)
        {
            // POST with null content: the user to delete travels only in the query string.
            using var resp = await _http.PostAsync($"api/usuarios/eliminar?usuario={Uri.EscapeDataString(usuario ?? "")}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ResetClave(UsuarioResetClaveDto input)
        {
            // Because the method is async, this exception is stored in the returned task and
            // surfaces when the task is awaited, not at the call itself. No request is sent when
            // input is null.
            if (input is null) throw new ArgumentNullException(nameof(input));
            using var resp = await _http.PostAsJsonAsync("api/usuarios/reset-clave", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        [Obsolete("El reset global fue retirado. Use ResetClave para una sola identidad.")]
        public Task ModificaClaveLimite(string nclave)
        {
            // Returns an already faulted task instead of throwing, so the NotSupportedException
            // appears when the task is awaited. nclave is ignored and nothing is sent.
            return Task.FromException(new NotSupportedException("El reset global fue retirado. Use ResetClave para una sola identidad."));
        }

        public async Task EnLinea(int estado, string usuario)
        {
            // The status integer goes unescaped and the user name escaped, both in the query
            // string of a bodiless POST.
            using var resp = await _http
                .PostAsync($"api/usuarios/en-linea?estado={estado}&usuario={Uri.EscapeDataString(usuario ?? "")}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Notificacion(string notificacion, string usuario)
        {
            using var resp = await _http
                .PostAsync($"api/usuarios/notificacion?notificacion={Uri.EscapeDataString(notificacion ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<UsuariosEnLineaDto>> ObtenerEnLinea()
        {
            using var resp = await _http.GetAsync("api/usuarios/obtener-en-linea").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosEnLineaDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosEnLineaDto>();
        }

        public async Task<List<UsuarioAccesoDto>> ObtenerUsersXperfil(string perfil)
        {
            using var resp = await _http.GetAsync($"api/usuarios/users-perfil?perfil={Uri.EscapeDataString(perfil ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuarioAccesoDto>>().ConfigureAwait(false)
                   ?? new List<UsuarioAccesoDto>();
        }

        /// <summary>
        /// Uses POST for a search so the criteria object can be sent as a JSON body.
        /// </summary>
        public async Task<List<UsuariosBuscarDto>> Buscar(UsuariosBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/usuarios/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<UsuariosBuscarDto>>().ConfigureAwait(false)
                   ?? new List<UsuariosBuscarDto>();
        }
    }
}
