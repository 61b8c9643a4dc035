/*
 * Implements IDetalleFormulaService over HTTP, with one request per method under
 * api/detalle-formula. Reads use GET with query-string parameters and deserialize the JSON body.
 * Writes use POST, sending either the DTO as a JSON body or, for deletion, the keys in the query
 * string with no body. A non-success status throws in every method except Top1, which reports 404
 * and 400 as null.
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
    public class DetalleFormulaApiClient : IDetalleFormulaService
    {
        /// <summary>
        /// Shared by every call; the relative paths below resolve against its BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Defaults to HttpFactory.Instance; pass a client explicitly to use a different one.
        /// </summary>
        public DetalleFormulaApiClient() : this(HttpFactory.Instance) { }

        public DetalleFormulaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleFormulaDto> Top1(int registro, int codFormula, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-formula/top1?registro={registro}&codFormula={codFormula}&codempresa={codempresa}").ConfigureAwait(false);
            // A missing or rejected lookup returns null instead of throwing, and DetalleFormula
            // then keeps its defaults; any other failure status still throws below.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleFormulaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codFormula, int codempresa)
        {
            // Integer keys need no escaping, so they are interpolated directly.
            using var resp = await _http.GetAsync($"api/detalle-formula/cant-reg?codFormula={codFormula}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetalleFormulaRecetaDto>> ObtenerReceta(string codigo, int codempresa)
        {
            // String arguments are escaped with Uri.EscapeDataString and null is sent as an empty
            // value, so a code such as "A&B" arrives as one parameter instead of splitting the
            // query.
            using var resp = await _http.GetAsync($"api/detalle-formula/obtener-receta?codigo={Uri.EscapeDataString(codigo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list, so callers can iterate the result without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<DetalleFormulaRecetaDto>>().ConfigureAwait(false) ?? new List<DetalleFormulaRecetaDto>();
        }

        public async Task<List<DetalleFormulaListaDto>> ObtenerTodos(int codFormula, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-formula/obtener-todos?codFormula={codFormula}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleFormulaListaDto>>().ConfigureAwait(false) ?? new List<DetalleFormulaListaDto>();
        }

        public async Task<List<DetalleFormulaFormulaDto>> ObtenerFormula(string codarticulo, int codempresa, string almacen)
        {
            using var resp = await _http.GetAsync($"api/detalle-formula/obtener-formula?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&almacen={Uri.EscapeDataString(almacen ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleFormulaFormulaDto>>().ConfigureAwait(false) ?? new List<DetalleFormulaFormulaDto>();
        }

        public async Task<bool> ExisteReg(int registro, string codFormula, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-formula/existe?registro={registro}&codFormula={Uri.EscapeDataString(codFormula ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON true or false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleFormulaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-formula/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleFormulaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-formula/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codFormula, int codempresa)
        {
            // The content is null, so the keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/detalle-formula/eliminar?codFormula={codFormula}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
