/*
 * Wraps the api/formula endpoints as an IFormulaService. Each method builds a relative URL from
 * its arguments, sends one GET or POST through the HttpClient and maps the JSON reply to a DTO or
 * a scalar. Integer arguments go into the query string as they are, while string arguments are
 * URI-escaped and sent empty when null. Only Top1Async turns 404 and 400 into a null result; every
 * other non-success status surfaces as an HttpRequestException. Because the paths are relative,
 * the HttpClient must carry a BaseAddress.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class FormulaApiClient : IFormulaService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Passing null, or omitting the argument, falls back to HttpFactory.Instance instead of
        /// throwing.
        /// </summary>
        public FormulaApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }
        public async Task<FormulaDto> Top1Async(int codformula, int codempresa)
        {
            var resp = await _http.GetAsync($"api/formula/top1?codformula={codformula}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 yield null, and they are tested before EnsureSuccessStatusCode so
            // that they do not throw; a 500, for instance, still throws HttpRequestException.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FormulaDto>().ConfigureAwait(false);
        }
        /// <summary>
        /// GetFromJsonAsync checks the status itself, so a non-success reply throws rather than
        /// returning 0.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/formula/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/formula/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/formula/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<FormulaPosicionDto> ObtenerPosicionAsync(int codFormula, int codempresa, int registrospagina)
            => await _http.GetFromJsonAsync<FormulaPosicionDto>($"api/formula/obtener-posicion?codFormula={codFormula}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        public async Task<bool> ExisteRegAsync(int codformula, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/formula/existe?codformula={codformula}&codempresa={codempresa}").ConfigureAwait(false);
        /// <summary>
        /// Escaping keeps characters such as &amp; or spaces in an article code from breaking the
        /// query string; a null code is sent as an empty value.
        /// </summary>
        public async Task<bool> ExisteFormulaAsync(string codarticulo, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/formula/existe-formula?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        /// <summary>
        /// Only success is checked; the reply body is ignored.
        /// </summary>
        public async Task AgregarAsync(FormulaAgregarInputDto input)
            => (await _http.PostAsJsonAsync("api/formula/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/formula/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        public async Task ModificarAsync(FormulaAgregarInputDto input)
            => (await _http.PostAsJsonAsync("api/formula/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        /// <summary>
        /// Deletion is sent as a POST with null content and the keys in the query string, not as an
        /// HTTP DELETE.
        /// </summary>
        public async Task EliminarAsync(int codFormula, int codempresa)
            => (await _http.PostAsync($"api/formula/eliminar?codFormula={codFormula}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        public async Task AnularFormulaAsync(int codFormula, string status, int codempresa)
            => (await _http.PostAsync($"api/formula/anular-formula?codFormula={codFormula}&status={Uri.EscapeDataString(status ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        /// <summary>
        /// Each of the three filter strings is escaped on its own and sent empty when null, so the
        /// server always receives all four parameters.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/formula/obtener-todos-criterio?codempresa={codempresa}&tipoarticulo={Uri.EscapeDataString(tipoarticulo ?? "")}&tipoarticulo2={Uri.EscapeDataString(tipoarticulo2 ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosArticulosFormsAsync(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/formula/obtener-todos-articulos-forms?codempresa={codempresa}&tipoarticulo={Uri.EscapeDataString(tipoarticulo ?? "")}&tipoarticulo2={Uri.EscapeDataString(tipoarticulo2 ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}").ConfigureAwait(false);
        public async Task<FormulaAtomicoResultDto> AgregarFormulaAtomicoAsync(FormulaAtomicoInputDto input)
        {
            // Unlike the other calls, this one posts through the client that
            // HttpFactory.GuardadoPara returns for _http. A null input is replaced by an empty
            // FormulaAtomicoInputDto, so a body is always sent.
            var response = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/formula/agregar-atomico", input ?? new FormulaAtomicoInputDto()).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            // A JSON-null reply body becomes a default FormulaAtomicoResultDto, so callers never
            // receive null.
            return await response.Content.ReadFromJsonAsync<FormulaAtomicoResultDto>().ConfigureAwait(false) ?? new FormulaAtomicoResultDto();
        }
    }
}
