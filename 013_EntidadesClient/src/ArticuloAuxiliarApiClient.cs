/*
 * Implements IArticuloAuxiliarService over HttpClient. Lookups, lists and existence checks are GET
 * requests with query strings, while search and the three write operations POST their DTO as JSON.
 * Top1, Top1ByTipo2, GetBool and GetList treat 404 and 400 as an empty answer (null, false or an
 * empty list) and let EnsureSuccessStatusCode throw for any other failure. ObtenerUltnum, Buscar,
 * Agregar, Modificar and Eliminar throw on every non-success status.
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
    /// Cliente HTTP que consume los endpoints de ArticuloAuxiliarController en la API.
    /// </summary>
    public class ArticuloAuxiliarApiClient : IArticuloAuxiliarService
    {
        /// <summary>
        /// Used for every request. The paths below are relative, so this client needs a BaseAddress
        /// for them to resolve.
        /// </summary>
        private readonly HttpClient _http;

        public ArticuloAuxiliarApiClient()
            : this(HttpFactory.Instance)
        {
        }

        /// <summary>
        /// Rejects a null client at construction, so the failure appears here rather than as a null
        /// reference on the first request.
        /// </summary>
        public ArticuloAuxiliarApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ArticuloAuxiliarDto?> Top1(string codigo, int tipo1, int codempresa)
        {
            // Text parameters have null replaced by empty and then go through
            // Uri.EscapeDataString. A code such as "A&B" is therefore sent as A%26B and cannot
            // split the query; integers need no escaping.
            using var resp = await _http.GetAsync($"api/articulo-auxiliar/top1?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo1={tipo1}&codempresa={codempresa}").ConfigureAwait(false);

            // A missing record and a rejected request both come back as null; any other error
            // status throws HttpRequestException.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ArticuloAuxiliarDto>().ConfigureAwait(false);
        }

        public async Task<ArticuloAuxiliarDto?> Top1ByTipo2(string codigo, int tipo1, string tipo2, int codempresa)
        {
            // Same handling as Top1, with tipo2 escaped the same way as codigo.
            using var resp = await _http.GetAsync($"api/articulo-auxiliar/top1-by-tipo2?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo1={tipo1}&tipo2={Uri.EscapeDataString(tipo2 ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<ArticuloAuxiliarDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Status handling and the null-body fallback are done in GetList.
        /// </summary>
        public Task<List<ArticuloAuxiliarDto>> ObtenerTodos(int tipo1, int codempresa)
            => GetList<ArticuloAuxiliarDto>($"api/articulo-auxiliar/obtener-todos?tipo1={tipo1}&codempresa={codempresa}");

        public Task<List<ArticuloAuxiliarDto>> ObtenerTodosByTipo2(int tipo1, string tipo2, int codempresa)
            => GetList<ArticuloAuxiliarDto>($"api/articulo-auxiliar/obtener-todos-by-tipo2?tipo1={tipo1}&tipo2={Uri.EscapeDataString(tipo2 ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloAuxiliarCboDto>> Cbo1(int tipo1, int codempresa)
            => GetList<ArticuloAuxiliarCboDto>($"api/articulo-auxiliar/cbo1?tipo1={tipo1}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 reads as false, so an unknown or invalid key is reported as not existing.
        /// </summary>
        public async Task<bool> ExisteReg(string codigo, int tipo1, int codempresa)
            => await GetBool($"api/articulo-auxiliar/existe?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo1={tipo1}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExistenMovimientos(string codigo, int tipo1, int codempresa)
            => await GetBool($"api/articulo-auxiliar/existen-movs?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo1={tipo1}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<string> ObtenerUltnum(int tipo1, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo-auxiliar/ult-num?tipo1={tipo1}&codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            // A JSON null body becomes "0"; any non-success status has already thrown on the line
            // above.
            var s = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            return s ?? "0";
        }

        /// <summary>
        /// Unlike GetList, a 404 or 400 here throws instead of returning an empty list; a null body
        /// still becomes an empty list.
        /// </summary>
        public async Task<List<ArticuloAuxiliarDto>> Buscar(ArticuloAuxiliarBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-auxiliar/buscar", input).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var items = await resp.Content.ReadFromJsonAsync<List<ArticuloAuxiliarDto>>().ConfigureAwait(false);
            return items ?? new List<ArticuloAuxiliarDto>();
        }

        public async Task Agregar(ArticuloAuxiliarDto dto)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-auxiliar/agregar", dto).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ArticuloAuxiliarDto dto)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-auxiliar/modificar", dto).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Only the key fields codigo, tipo1 and codempresa are set in the body; the other DTO
        /// members keep their defaults.
        /// </summary>
        public async Task Eliminar(string codigo, int tipo1, int codempresa)
        {
            var dtoReq = new ArticuloAuxiliarDto
            {
                codigo = codigo ?? "",
                tipo1 = tipo1,
                codempresa = codempresa
            };

            using var resp = await _http.PostAsJsonAsync("api/articulo-auxiliar/eliminar", dtoReq).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns false on 404 or 400 and throws on other failures; otherwise it deserializes the
        /// body as a JSON boolean.
        /// </summary>
        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return false;

            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by the list endpoints. A 404, a 400 or a null JSON body all give an empty list,
        /// so callers never receive null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();

            resp.EnsureSuccessStatusCode();

            var items = await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false);
            return items ?? new List<T>();
        }
    }
}
