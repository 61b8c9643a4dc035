/*
 * Implements ICompra2Service by turning each call into one HTTP request under api/compra2 and
 * reading the JSON response. Each method awaits with ConfigureAwait(false), disposes its response
 * and calls EnsureSuccessStatusCode, so a failing status surfaces as HttpRequestException. The
 * exceptions are the two Top1 lookups and GetBool, which first turn 404 and 400 into null or
 * false. Reads that get a JSON null body return an empty list, a new DTO or "0" instead. All calls
 * go through one shared HttpClient, except the two anular calls, which go through
 * HttpFactory.GuardadoPara(_http).
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Compra2ApiClient : ICompra2Service
    {
        /// <summary>
        /// Shared client for every request. The paths are relative, so this client needs a
        /// BaseAddress, or HttpClient throws InvalidOperationException when a request is sent.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Chains to the HttpClient constructor, so the null check also covers
        /// HttpFactory.Instance.
        /// </summary>
        public Compra2ApiClient() : this(HttpFactory.Instance) { }
        public Compra2ApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }
        /// <summary>
        /// Returns null on 404 or 400, so a caller cannot tell "no such purchase" from "parameters
        /// rejected". Any other non-success status throws.
        /// </summary>
        public async Task<Compra2Dto> Top1ByCodigo(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/compra2/top1-by-codigo?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Compra2Dto>().ConfigureAwait(false);
        }

        public async Task<Compra2Dto> Top1ByClaveAcceso(string claveacceso, int codempresa)
        {
            // A null key is sent as an empty value instead of throwing. EscapeDataString keeps
            // reserved characters from splitting the query, so "a&b" goes out as "a%26b".
            using var resp = await _http.GetAsync($"api/compra2/top1-by-clave-acceso?claveacceso={Uri.EscapeDataString(claveacceso ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Compra2Dto>().ConfigureAwait(false);
        }

        /// <summary>
        /// This method has no 404 or 400 mapping, so those statuses throw. The body must be a JSON
        /// number; anything else makes ReadFromJsonAsync throw JsonException.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/compra2/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var result = await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            return result;
        }

        public async Task<List<Compra2Dto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/compra2/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var list = await resp.Content.ReadFromJsonAsync<List<Compra2Dto>>().ConfigureAwait(false);
            // A literal null body becomes an empty list, so callers can enumerate without a null
            // check.
            return list ?? new List<Compra2Dto>();
        }

        public async Task<List<Compra2CriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // The criterio text is escaped the same way as the access key, and a null criterio is
            // sent as an empty value.
            using var resp = await _http.GetAsync($"api/compra2/obtener-criterio?criterio={Uri.EscapeDataString(criterio ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var list = await resp.Content.ReadFromJsonAsync<List<Compra2CriterioDto>>().ConfigureAwait(false);
            return list ?? new List<Compra2CriterioDto>();
        }

        public async Task<Compra2PaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio)
        {
            // The paging values are passed through unchecked, so zero or negative sizes reach the
            // server as they are.
            using var resp = await _http.GetAsync($"api/compra2/obtener-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}&inicio={inicio}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<Compra2PaginadoResultDto>().ConfigureAwait(false);
            // If the body is JSON null, a default-constructed result is returned in its place.
            return dto ?? new Compra2PaginadoResultDto();
        }

        public async Task<bool> ExisteOrdenRelacionado(int codorden, int codempresa)
        {
            // Goes through GetBool, so a 404 or 400 reads as "not related" rather than as an
            // error.
            return await GetBool($"api/compra2/existe-orden-relacionado?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRecepcionRelacionado(int codrecepcion, int codempresa)
        {
            return await GetBool($"api/compra2/existe-recepcion-relacionado?codrecepcion={codrecepcion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRequisicionRelacionado(int codrequisicion, int codempresa)
        {
            return await GetBool($"api/compra2/existe-requisicion-relacionado?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int codcompra, int codempresa)
        {
            // The same 404/400-to-false rule applies here, so a missing endpoint looks like a
            // missing record.
            return await GetBool($"api/compra2/existe?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCompra(string codproveedor, string documento, int codempresa)
        {
            // Both text parameters are null-coalesced and escaped separately before being joined
            // with &.
            return await GetBool($"api/compra2/existe-reg-compra?codproveedor={Uri.EscapeDataString(codproveedor ?? string.Empty)}&documento={Uri.EscapeDataString(documento ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by the Existe methods. Only 404 and 400 become false; other failures throw. A
        /// success body must be a JSON true or false.
        /// </summary>
        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return false;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(Compra2Dto input)
        {
            // PostAsJsonAsync sends the DTO as JSON. The response body is never read; only the
            // status is checked.
            using var resp = await _http.PostAsJsonAsync("api/compra2/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            // Reads a bare JSON integer; non-success statuses throw.
            using var resp = await _http.GetAsync($"api/compra2/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<Compra2PosicionDto> ObtenerPosicion(int codcompra, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/compra2/obtener-posicion?codcompra={codcompra}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<Compra2PosicionDto>().ConfigureAwait(false);
            // If the body is JSON null, a default-constructed position is returned in its place.
            return dto ?? new Compra2PosicionDto();
        }

        public async Task Modificar(Compra2Dto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/compra2/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcompra, int codempresa)
        {
            // Posts with no content; both keys travel in the query string.
            using var resp = await _http.PostAsync($"api/compra2/eliminar?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task ActualizarCompraDocumento(int codcompra, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/compra2/actualizar-compra-documento?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCompra(int codcompra, int codempresa)
        {
            // Uses the client from HttpFactory.GuardadoPara(_http) instead of _http. The
            // anular-compra-revertir call below does the same.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/compra2/anular-compra?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task AnularCompra_Revertir(int codcompra, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/compra2/anular-compra-revertir?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarSaldo(Compra2ActualizarSaldoInputDto input)
        {
            // The balance update travels as a JSON body rather than as query parameters.
            using var resp = await _http.PostAsJsonAsync("api/compra2/actualizar-saldo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ObtenerRetencion(string nrocompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/compra2/obtener-retencion?nrocompra={Uri.EscapeDataString(nrocompra ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Returns "0" when the body is JSON null. The server must send a JSON string, so a
            // bare number body throws JsonException.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<string> ObtenerCodCompra(string nrocompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/compra2/obtener-codcompra?nrocompra={Uri.EscapeDataString(nrocompra ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same handling as ObtenerRetencion: a JSON string is expected, and null falls back to
            // "0".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task ActualizarRetencion(Compra2ActualizarRetencionInputDto input)
        {
            // Only the status code is checked; the response body is ignored.
            using var resp = await _http.PostAsJsonAsync($"api/compra2/actualizar-retencion", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task ActualizaPrecios(int codcompra, int codempresa)
        {
            // Like Eliminar, this posts no content and passes both keys in the query string.
            using var resp = await _http.PostAsync($"api/compra2/actualiza-precios?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task<int> IniciaCompra(int codempresa)
        {
            // Despite the action-like path, this is a GET that returns a single integer.
            using var resp = await _http.GetAsync($"api/compra2/inicia-compra?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<Compra2GridDto>> ObtenerTodosGrid(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/compra2/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var list = await resp.Content.ReadFromJsonAsync<List<Compra2GridDto>>().ConfigureAwait(false);
            // A JSON null list becomes an empty list, matching ObtenerTodos.
            return list ?? new List<Compra2GridDto>();
        }
    }
}
