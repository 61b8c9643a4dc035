/*
 * Calls the detalle-comprobante HTTP endpoints through one shared HttpClient and maps the JSON
 * bodies to the contract DTOs. Reads use GET and pass every key in the query string. Writes use
 * POST, sending either a JSON body or the keys in the query with no body. Relative paths resolve
 * against the client's BaseAddress, so the injected or factory client decides which server is
 * called. Failures surface as HttpRequestException, except in Top1Async, which turns 404 and 400
 * into null.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using Entidades.Contracts.Services;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleComprobanteApiClient : IDetalleComprobanteService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// A null argument falls back to the factory instance, whereas
        /// DetalleComprobanteFiscalApiClient throws on null.
        /// </summary>
        public DetalleComprobanteApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<DetalleComprobanteDto> Top1Async(int registro, int numerocomprobante, int mes, int anio, int ejercicio, int codempresa)
        {
            var resp = await _http.GetAsync($"api/detalle-comprobante/top1?registro={registro}&numerocomprobante={numerocomprobante}&mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            // Only this read maps not-found and bad-request to a null result, so callers must
            // check for null. Any other non-success code throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleComprobanteDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync checks the status itself and throws on non-success. A missing voucher
        /// therefore raises an exception here instead of returning null as Top1Async does.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerTodosAsync(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-todos?numerocomprobante={numerocomprobante}&mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosPorOrigenAsync(int numero, string origen, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-todos-por-origen?numero={numero}&origen={System.Uri.EscapeDataString(origen ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int numerocomprobante, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-todos-paginado?numerocomprobante={numerocomprobante}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosPaginadoLimpioAsync(int numerocomprobante, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-todos-paginado-limpio?numerocomprobante={numerocomprobante}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerDetalleContabilizacionAsync(string origen, int nroorigen, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-detalle-contabilizacion?origen={System.Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerDebeAsync(int numerocomprobante, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-debe?numerocomprobante={numerocomprobante}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerHaberAsync(int numerocomprobante, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/detalle-comprobante/obtener-haber?numerocomprobante={numerocomprobante}&codempresa={codempresa}");

        /// <summary>
        /// Serializes the DTO as the JSON body. The returned task completes only after the status
        /// check, so a server error throws to the awaiting caller.
        /// </summary>
        public async Task AgregarAsync(DetalleComprobanteDto input)
            => (await _http.PostAsJsonAsync("api/detalle-comprobante/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task ModificarAsync(DetalleComprobanteDto input)
            => (await _http.PostAsJsonAsync("api/detalle-comprobante/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        /// <summary>
        /// The POST carries no body and the whole key travels in the query. A failed status throws
        /// once the response arrives.
        /// </summary>
        public async Task EliminarAsync(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa)
            => (await _http.PostAsync($"api/detalle-comprobante/eliminar?numerocomprobante={numerocomprobante}&mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task EliminarTipoAsync(string codtipo, int mes, int anio, int ejercicio, int codempresa)
            => (await _http.PostAsync($"api/detalle-comprobante/eliminar-tipo?codtipo={System.Uri.EscapeDataString(codtipo ?? "")}&mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
    }
}
