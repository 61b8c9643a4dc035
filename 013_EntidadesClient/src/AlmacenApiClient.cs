/*
 * Implements IAlmacenService over HTTP by turning each method into a GET or POST against relative
 * api/almacen routes and reading the JSON response with System.Net.Http.Json. String query
 * arguments pass through Uri.EscapeDataString, with null treated as empty, while integers are
 * written in directly. Lookups through GetSingle and GetList treat 404 and 400 as "nothing found"
 * and return null or an empty list. Every other call throws HttpRequestException on a non-success
 * status through EnsureSuccessStatusCode. Because the routes are relative, the HttpClient used
 * must have a BaseAddress.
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
    /// HTTP client for /api/almacen endpoints. Returns DTOs; retains no DataTable concerns.
    /// </summary>
    public class AlmacenApiClient : IAlmacenService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the client from HttpFactory.Instance. The other
        /// constructor rejects null with ArgumentNullException, so later calls never meet a null
        /// _http.
        /// </summary>
        public AlmacenApiClient() : this(HttpFactory.Instance) { }
        public AlmacenApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        /// <summary>
        /// Escaping keeps codes that contain spaces or ampersands intact, so "a b" is sent as
        /// a%20b; a null code is sent as codalmacen= with an empty value.
        /// </summary>
        public Task<AlmacenDto> Top1(string codalmacen, int codempresa)
            => GetSingle($"api/almacen/top1?codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}");

        public Task<List<AlmacenDto>> ObtenerTodos(int codempresa)
            => GetList<AlmacenDto>($"api/almacen/obtener-todos?codempresa={codempresa}");

        public Task<List<AlmacenCboDto>> ObtenerAlmacenCbo(int codempresa)
            => GetList<AlmacenCboDto>($"api/almacen/cbo?codempresa={codempresa}");

        public Task<List<AlmacenCboDto>> ObtenerAlmacenCboProd(int codempresa)
            => GetList<AlmacenCboDto>($"api/almacen/cbo-prod?codempresa={codempresa}");

        public Task<List<AlmacenCboDto>> ObtenerAlmacenCboOrigen(int codempresa, string usuario)
            => GetList<AlmacenCboDto>($"api/almacen/cbo-origen?codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}");

        public Task<List<AlmacenCboDto>> ObtenerAlmacenCboOrigenPorEmpresa(int codempresa, string usuario)
            => GetList<AlmacenCboDto>($"api/almacen/cbo-origen-empresa?codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}");

        public Task<List<AlmacenCboDto>> ObtenerAlmacenCboDestino(int codempresa, string usuario)
            => GetList<AlmacenCboDto>($"api/almacen/cbo-destino?codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}");

        public Task<List<AlmacenCboDto>> ObtenerAlmacenCboDestinoPorEmpresa(int codempresa, string usuario)
            => GetList<AlmacenCboDto>($"api/almacen/cbo-destino-empresa?codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}");

        /// <summary>
        /// Unlike the lookups, a 404 here throws instead of returning false; a successful body must
        /// be a JSON true or false.
        /// </summary>
        public async Task<bool> ExisteReg(string codalmacen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/almacen/existe?codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientos(string codalmacen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/almacen/existen-movimientos?codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// The body is read as a quoted JSON string such as "15", and a JSON null becomes "0".
        /// </summary>
        public async Task<string> ObtenerVentas(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/almacen/obtener-ventas?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<string> ObtenerCompras(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/almacen/obtener-compras?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/almacen/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Search input travels in a JSON POST body rather than the query string. A null response
        /// body gives an empty list, so callers can iterate without a null check.
        /// </summary>
        public async Task<List<AlmacenBuscarDto>> Buscar(AlmacenBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/almacen/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<AlmacenBuscarDto>>().ConfigureAwait(false) ?? new List<AlmacenBuscarDto>();
        }

        /// <summary>
        /// Mapping 404 and 400 to null lets Top1 callers treat a missing or rejected key as not
        /// found, while other failures throw. A successful JSON null body also yields null, and the
        /// response is disposed once the body has been read.
        /// </summary>
        private async Task<AlmacenDto> GetSingle(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<AlmacenDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same status mapping as GetSingle but returns an empty list, and it also
        /// replaces a JSON null body, so callers always receive a non-null list.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/almacen/cantreg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Only the status code is checked; any response body is ignored.
        /// </summary>
        public async Task Agregar(AlmacenWriteDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/almacen/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(AlmacenWriteDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/almacen/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The key travels in the query string and the POST carries no content.
        /// </summary>
        public async Task Eliminar(string codalmacen, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/almacen/eliminar?codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
