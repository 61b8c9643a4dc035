/*
 * Implements IProveedorCuentaCategoriaService over HTTP against api/proveedor-cuenta-categoria.
 * List queries use GET and fall back to an empty list when the body deserializes to null. Agregar
 * and GuardarAtomico post JSON, while Eliminar posts its key in the query string with no body.
 * Each call throws HttpRequestException on a non-success status. Only GuardarAtomico sends through
 * a client obtained from HttpFactory.GuardadoPara instead of the stored one.
 */
using System;
using System.Net.Http.Json;
using System.Text.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Wrapper HTTP para /api/proveedor-cuenta-categoria.</summary>
    public class ProveedorCuentaCategoriaApiClient : IProveedorCuentaCategoriaService
    {
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Without an argument the shared HttpFactory.Instance client is used; the second
        /// constructor rejects null, so _http is always set.
        /// </summary>
        public ProveedorCuentaCategoriaApiClient() : this(HttpFactory.Instance) { }
        public ProveedorCuentaCategoriaApiClient(System.Net.Http.HttpClient http)
        { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async System.Threading.Tasks.Task<System.Collections.Generic.List<ProveedorCuentaCategoriaDto>> ObtenerTodos(string tipo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/proveedor-cuenta-categoria/obtener-todos?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<ProveedorCuentaCategoriaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<ProveedorCuentaCategoriaDto>();
        }

        public async System.Threading.Tasks.Task<System.Collections.Generic.List<ProveedorCuentaCategoriaDto>> ObtenerPorCategoria(string codigo, string tipo, int codempresa)
        {
            // codigo and tipo are escaped separately, with null replaced by "" because
            // Uri.EscapeDataString rejects null. For example, codigo "A&B" becomes "A%26B", so it
            // cannot split the query.
            var url = "api/proveedor-cuenta-categoria/obtener-por-categoria?codigo=" + Uri.EscapeDataString(codigo ?? "")
                    + $"&tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<ProveedorCuentaCategoriaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<ProveedorCuentaCategoriaDto>();
        }

        /// <summary>
        /// Takes only the company and returns the list shape with names, unlike ObtenerTodos, which
        /// returns the plain DTO.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<ProveedorCuentaCategoriaListaDto>> ObtenerTodosProv(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/proveedor-cuenta-categoria/obtener-todos-prov?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<ProveedorCuentaCategoriaListaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<ProveedorCuentaCategoriaListaDto>();
        }

        public async System.Threading.Tasks.Task<System.Collections.Generic.List<ProveedorCuentaCategoriaListaDto>> ObtenerTodosCli(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/proveedor-cuenta-categoria/obtener-todos-cli?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<ProveedorCuentaCategoriaListaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<ProveedorCuentaCategoriaListaDto>();
        }

        public async System.Threading.Tasks.Task Agregar(ProveedorCuentaCategoriaDto input)
        { using var resp = await _http.PostAsJsonAsync("api/proveedor-cuenta-categoria/agregar", input).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }

        /// <summary>
        /// Deletion is keyed by tipo and codempresa only; no category code is sent.
        /// </summary>
        public async System.Threading.Tasks.Task Eliminar(string tipo, int codempresa)
        { using var resp = await _http.PostAsync($"api/proveedor-cuenta-categoria/eliminar?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }

        public async System.Threading.Tasks.Task<ProveedorCuentaCategoriaGuardarAtomicoResultDto> GuardarAtomico(ProveedorCuentaCategoriaGuardarAtomicoInputDto input)
        {
            // Posts through the client that HttpFactory.GuardadoPara returns for _http, rather
            // than through _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync(
                "api/proveedor-cuenta-categoria/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Unlike the list methods there is no fallback here, so a JSON null body returns null
            // to the caller.
            return await resp.Content.ReadFromJsonAsync<ProveedorCuentaCategoriaGuardarAtomicoResultDto>().ConfigureAwait(false);
        }
    }
}
