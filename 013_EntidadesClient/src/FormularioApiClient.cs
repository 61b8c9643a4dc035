/*
 * Implements IFormularioService over the api/formulario endpoints, issuing one GET per method and
 * deserializing the JSON reply. String arguments are URI-escaped and sent empty when null. Every
 * method calls EnsureSuccessStatusCode, so any non-success status throws HttpRequestException. A
 * JSON-null body is replaced by a blank DTO or an empty list, so callers of the list methods and
 * Top1 never receive null. Each response is disposed by a using declaration once its content is
 * read.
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
    /// <summary>
    /// Cliente HTTP que implementa <see cref="IFormularioService"/> consumiendo
    /// <c>api/formulario/*</c> del ApiServer (menú y permisos por perfil).
    ///
    /// <para>
    /// El ctor por defecto usa <see cref="HttpFactory.Instance"/>.
    /// </para>
    /// </summary>
    public class FormularioApiClient : IFormularioService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor chains to the main one with HttpFactory.Instance, so it
        /// passes through the same null check.
        /// </summary>
        public FormularioApiClient()
            : this(HttpFactory.Instance)
        {
        }
        public FormularioApiClient(HttpClient http)
        {
            // Unlike FormulaApiClient, this class rejects a null client with ArgumentNullException
            // instead of falling back to a default.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // ===================== IFormularioService =====================

        /// <summary>GET api/formulario/top1?nombremenu=X.</summary>
        public async Task<FormularioDto> Top1(string nombremenu)
        {
            // Escaping protects the query string from characters such as & or # in the menu name.
            var url = "api/formulario/top1?nombremenu=" + Uri.EscapeDataString(nombremenu ?? "");
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 404 gets no special handling here: it throws like any other error status.
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<FormularioDto>().ConfigureAwait(false);
            // The fallback DTO has every field set to 0 or empty, so a JSON-null reply gives a
            // blank entry rather than null.
            return dto ?? new FormularioDto { codformulario = 0, nombre = "", descripcion = "", grupo = "", nombremenu = "", form = "" };
        }

        /// <summary>GET api/formulario/obtener-todos?perfil=X.</summary>
        public async Task<List<FormularioPermisoDto>> ObtenerTodos(string perfil)
        {
            var url = "api/formulario/obtener-todos?perfil=" + Uri.EscapeDataString(perfil ?? "");
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FormularioPermisoDto>>().ConfigureAwait(false)
                   ?? new List<FormularioPermisoDto>();
        }
        /// <summary>GET api/formulario/obtener-todos?perfil=X&amp;codempresa=N.</summary>
        public async Task<List<FormularioPermisoDto>> ObtenerTodos(string perfil, int codempresa)
        {
            // perfil is escaped, but codempresa is an int and is formatted directly, so it needs
            // no escaping.
            var url = $"api/formulario/obtener-todos?perfil={Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FormularioPermisoDto>>().ConfigureAwait(false)
                   ?? new List<FormularioPermisoDto>();
        }

        /// <summary>GET api/formulario/obtener-todos2 — catálogo de menú (sin permisos).</summary>
        public async Task<List<FormularioMenuDto>> ObtenerTodos2()
        {
            using var resp = await _http.GetAsync("api/formulario/obtener-todos2").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FormularioMenuDto>>().ConfigureAwait(false)
                   ?? new List<FormularioMenuDto>();
        }

        /// <summary>GET api/formulario/existe?nombre=X.</summary>
        public async Task<bool> ExisteReg(string nombre)
        {
            var url = "api/formulario/existe?nombre=" + Uri.EscapeDataString(nombre ?? "");
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON-null body cannot be read as bool and throws JsonException, so unlike the list
            // methods there is no fallback here.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>GET api/formulario/existe-menu?nombremenu=X.</summary>
        public async Task<bool> ExisteRegMenu(string nombremenu)
        {
            var url = "api/formulario/existe-menu?nombremenu=" + Uri.EscapeDataString(nombremenu ?? "");
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>GET api/formulario/obtener-menu-inicio?perfil=X.</summary>
        public async Task<List<FormularioMenuInicioDto>> ObtenerMenuInicio(string perfil)
        {
            var url = "api/formulario/obtener-menu-inicio?perfil=" + Uri.EscapeDataString(perfil ?? "");
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<FormularioMenuInicioDto>>().ConfigureAwait(false)
                   ?? new List<FormularioMenuInicioDto>();
        }
    }
}
