/*
 * Implements the vendedor service contract by sending each call as an HTTP request to relative
 * api/vendedor routes on one HttpClient. String arguments are URL-escaped and codempresa travels
 * as a query value. Reads use GET, while Buscar, Agregar, Modificar and Eliminar use POST. The
 * single and list lookups share two helpers that treat 404 and 400 as "nothing found"; every other
 * non-success status throws through EnsureSuccessStatusCode. Null JSON bodies become empty strings
 * or empty lists, so only the single lookups can return null.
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
    /// Cliente HTTP para el contrato IVendedorService del API.
    /// </summary>
    public class VendedorApiClient : IVendedorService
    {
        /// <summary>
        /// Every route below is relative, so this client needs a BaseAddress or each request fails
        /// before it is sent.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Delegates to the other constructor with HttpFactory.Instance, so the null check there
        /// also covers that instance.
        /// </summary>
        public VendedorApiClient() : this(HttpFactory.Instance) { }
        public VendedorApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// A null code is sent as an empty value rather than skipped. Escaping keeps reserved
        /// characters from splitting the query: "A&amp;B" becomes "A%26B".
        /// </summary>
        public Task<VendedorDto?> Top1(string codvendedor, int codempresa)
            => GetSingle($"api/vendedor/top1?codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&codempresa={codempresa}");

        public Task<VendedorDto?> PorUsuario(string usuario, int codempresa)
            => GetSingle($"api/vendedor/por-usuario?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        public Task<List<VendedorDto>> ObtenerTodos(int codempresa)
            => GetList<VendedorDto>($"api/vendedor/obtener-todos?codempresa={codempresa}");

        public Task<List<VendedorCboDto>> ObtenerTodosCbo(int codempresa)
            => GetList<VendedorCboDto>($"api/vendedor/cbo?codempresa={codempresa}");

        public Task<List<VendedorDto>> ObtenerTodosNombre(string termino, int codempresa)
            => GetList<VendedorDto>($"api/vendedor/buscar-nombre?termino={Uri.EscapeDataString(termino ?? "")}&codempresa={codempresa}");

        public async Task<bool> ExisteReg(string codvendedor, int codempresa)
        {
            // Unlike the lookup helpers, a 404 here throws instead of meaning false; the body must
            // be a JSON true or false.
            using var resp = await _http.GetAsync($"api/vendedor/existe?codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegUsuario(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/vendedor/existe-usuario?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerUnVendedor(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/vendedor/uno-cualquiera?codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body comes back as "" rather than null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<string> ObtenerVendedorPorUsuario(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/vendedor/por-usuario-codigo?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<List<VendedorBuscarDto>> Buscar(VendedorBuscarInputDto input)
        {
            // The filter object goes in the JSON body rather than the query string.
            using var resp = await _http.PostAsJsonAsync("api/vendedor/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body yields an empty list, but error statuses have already thrown above.
            return await resp.Content.ReadFromJsonAsync<List<VendedorBuscarDto>>().ConfigureAwait(false)
                   ?? new List<VendedorBuscarDto>();
        }

        public async Task Agregar(VendedorDto dto)
        {
            // Only the status is checked; any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/vendedor/agregar", dto).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // ---------- helpers ----------
        private async Task<VendedorDto?> GetSingle(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // NotFound and BadRequest both map to null, so a caller cannot tell a missing vendedor
            // from a rejected request. Any other failure, such as 500, throws on the next line.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A 200 response with a JSON null body also yields null.
            return await resp.Content.ReadFromJsonAsync<VendedorDto>().ConfigureAwait(false);
        }

        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Same status mapping as GetSingle, but the result is an empty list, so callers never
            // get null.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false)
                   ?? new List<T>();
        }

        public async Task Modificar(VendedorDto dto)
        {
            using var resp = await _http.PostAsJsonAsync("api/vendedor/modificar", dto).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codvendedor, int codempresa)
        {
            // No request body is sent; both keys travel only in the query string.
            using var resp = await _http.PostAsync(
                $"api/vendedor/eliminar?codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/vendedor/ult-num?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON number; reading a JSON null into int throws instead of
            // returning zero.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }
}
