/*
 * Implements IBeneficiarioService by sending each call as an HTTP request to the api/beneficiario
 * endpoints and decoding the JSON reply. Reads use GET with query-string parameters, and writes
 * use POST. Top1 and the list methods (through GetList) treat 404 and 400 as "nothing found" and
 * return null or an empty list. Every other non-success status throws HttpRequestException from
 * EnsureSuccessStatusCode. String codes are URI-escaped, and null is sent as an empty value.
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
    public class BeneficiarioApiClient : IBeneficiarioService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Uses the shared HttpFactory.Instance client; the relative "api/..." paths below resolve
        /// against that client's base address.
        /// </summary>
        public BeneficiarioApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client fails here at construction instead of on the first request.
        /// </summary>
        public BeneficiarioApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<BeneficiarioDto> Top1(string codbeneficiario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/beneficiario/top1?codbeneficiario={Uri.EscapeDataString(codbeneficiario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 come back as null, so callers cannot tell a missing beneficiary
            // from a rejected query; a 500 still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<BeneficiarioDto>().ConfigureAwait(false);
        }

        public Task<List<BeneficiarioDto>> ObtenerTodos(int codempresa)
            => GetList<BeneficiarioDto>($"api/beneficiario/obtener-todos?codempresa={codempresa}");

        public async Task<bool> ExisteReg(string codbeneficiario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/beneficiario/existe?codbeneficiario={Uri.EscapeDataString(codbeneficiario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Unlike Top1, any non-success status here throws, including 404.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public Task<List<BeneficiarioNombreDto>> ObtenerTodosNombre(string nombre, int codempresa)
            => GetList<BeneficiarioNombreDto>($"api/beneficiario/nombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        public Task<List<BeneficiarioTerceroDto>> ObtenerTercerosClienteProveedores(int codempresa)
            => GetList<BeneficiarioTerceroDto>($"api/beneficiario/terceros-cli-prov?codempresa={codempresa}");

        public async Task<List<BeneficiarioBuscarDto>> Buscar(BeneficiarioBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/beneficiario/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers never receive null from Buscar.
            return await resp.Content.ReadFromJsonAsync<List<BeneficiarioBuscarDto>>().ConfigureAwait(false) ?? new List<BeneficiarioBuscarDto>();
        }

        /// <summary>
        /// Shared by ObtenerTodos, ObtenerTodosNombre and ObtenerTercerosClienteProveedores: 404 or
        /// 400 yields an empty list, other errors throw, and a JSON null body is also turned into
        /// an empty list.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/beneficiario/cantreg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The endpoint is expected to return a bare JSON integer; any non-success status
            // throws instead of yielding 0.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Agregar(BeneficiarioWriteDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/beneficiario/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(BeneficiarioWriteDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/beneficiario/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codbeneficiario, int codempresa)
        {
            // The identifiers travel in the query string and the POST has no body.
            using var resp = await _http.PostAsync($"api/beneficiario/eliminar?codbeneficiario={Uri.EscapeDataString(codbeneficiario ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
