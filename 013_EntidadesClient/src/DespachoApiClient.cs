/*
 * Implements IDespachoService over HTTP by mapping each call to a relative route under
 * api/despacho. Ids and paging values go in the query string, and records go as JSON bodies. Reads
 * use GET and either deserialize the response directly or, in Top1Async and the search method,
 * check the status first. Writes, deletions and annulment use POST. Requests go through the
 * HttpClient chosen at construction, except that annulment and the atomic insert pass it to
 * HttpFactory.GuardadoPara first. Because the routes are relative, the client in use needs a
 * BaseAddress.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DespachoApiClient : IDespachoService
    {
        /// <summary>
        /// Set once in the constructor and used by every request. The two calls routed through
        /// HttpFactory.GuardadoPara still hand this instance to it.
        /// </summary>
        private readonly HttpClient _http;

        public DespachoApiClient(HttpClient? http = null)
        {
            // A null argument, including the default, falls back to HttpFactory.Instance, so
            // callers can leave the client out.
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<DespachoDto?> Top1Async(int coddespacho, int codempresa)
        {
            var resp = await _http.GetAsync($"api/despacho/top1?coddespacho={coddespacho}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 become null for the caller. Any other non-success status throws
            // HttpRequestException on the next line, so only a 2xx body is ever read.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DespachoDto?>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on any non-success status, so this method
        /// and the other expression-bodied reads have no null or empty path like Top1Async.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/despacho/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/despacho/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<DespachoPaginadoResultDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina)
            => await _http.GetFromJsonAsync<DespachoPaginadoResultDto>(
                   $"api/despacho/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);

        public async Task<DespachoPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(
            string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Both text filters are percent-escaped with Uri.EscapeDataString, and a null filter
            // is sent as an empty value, so an & or = inside a filter cannot split the query. The
            // numeric parameters are interpolated as they are.
            var path = $"api/despacho/obtener-todos-paginado-busqueda" +
                       $"?strsql={System.Uri.EscapeDataString(strsql ?? "")}" +
                       $"&strsql2={System.Uri.EscapeDataString(strsql2 ?? "")}" +
                       $"&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            using var resp = await _http.GetAsync(path).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body holding the JSON literal null gives an empty result object instead of null.
            return await resp.Content.ReadFromJsonAsync<DespachoPaginadoBusquedaResultDto>().ConfigureAwait(false)
                   ?? new DespachoPaginadoBusquedaResultDto();
        }

        public async Task<DespachoPosicionDto> ObtenerPosicionAsync(int coddespacho, int codempresa, int registrospagina)
            => await _http.GetFromJsonAsync<DespachoPosicionDto>(
                   $"api/despacho/obtener-posicion?coddespacho={coddespacho}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int coddespacho, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/despacho/existe?coddespacho={coddespacho}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task AgregarAsync(DespachoDto input)
        {
            // Posts the whole DTO as JSON and checks only the status; the response body is not
            // read.
            var resp = await _http.PostAsJsonAsync("api/despacho/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/despacho/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);

        public async Task ModificarAsync(DespachoDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/despacho/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int coddespacho, int codempresa)
        {
            // The keys travel in the query string and the POST carries no body.
            var resp = await _http.PostAsync($"api/despacho/eliminar?coddespacho={coddespacho}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularDespachoAsync(int coddespacho, int codempresa)
        {
            // Unlike the other writes, this POST goes through the client returned by
            // HttpFactory.GuardadoPara(_http) rather than _http itself. It has no body, and only
            // its status is checked.
            var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/despacho/anular-despacho?coddespacho={coddespacho}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<bool> ExisteDespachoRelacionadaAsync(int codfactura, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/despacho/existe-despacho-relacionada?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<DespachoAtomicoResultDto> AgregarDespachoAtomica(DespachoAtomicoInputDto input)
        {
            var http = HttpFactory.GuardadoPara(_http);
            // A null input is replaced by an empty DTO, so a JSON body is always posted.
            var resp = await http.PostAsJsonAsync("api/despacho/agregar-atomico", input ?? new DespachoAtomicoInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Transport errors and non-2xx statuses throw above. A 2xx response whose body is null
            // becomes a failure result with PasoQueFallo set to "commit", so this method never
            // returns null.
            return await resp.Content.ReadFromJsonAsync<DespachoAtomicoResultDto>().ConfigureAwait(false)
                   ?? new DespachoAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "commit" };
        }
    }
}
