/*
 * HTTP implementation of IHojadeProduccionService that maps each service call to a route under
 * api/hoja-de-produccion. Reads use GET with their values in the query string. Plain writes POST
 * either a JSON body or an empty body with query parameters, and throw on a non-success status.
 * The two atomic operations go through DurableHttpPostClient on a separate HttpClient. They return
 * a result DTO whose idempotency key is taken from the input when the server leaves it blank.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class HojadeProduccionApiClient : IHojadeProduccionService
    {
        /// <summary>
        /// _http serves ordinary reads and writes, and _atomicHttp is used only by the two atomic
        /// POSTs. _durable performs those posts and also backs MarkAtomicOperationApplied.
        /// </summary>
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Default wiring uses HttpFactory.Instance for ordinary calls and HttpFactory.LongInstance
        /// for the atomic ones.
        /// </summary>
        public HojadeProduccionApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient())
        {
        }

        /// <summary>
        /// Both roles share the one client passed in.
        /// </summary>
        public HojadeProduccionApiClient(HttpClient http)
            : this(http, http, new DurableHttpPostClient())
        {
        }

        public HojadeProduccionApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpPostClient durable)
        {
            // A null argument fails here at construction rather than at the first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new System.ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? throw new System.ArgumentNullException(nameof(durable));
        }

        public bool MarkAtomicOperationApplied(string operationId) => _durable.MarkApplied(operationId);

        /// <summary>
        /// Status 404 and 400 both yield null instead of an exception. Any other failure status
        /// throws HttpRequestException from EnsureSuccessStatusCode.
        /// </summary>
        public async Task<HojadeProduccionDto> Top1Async(int codHojadeProduccion, int codempresa)
        {
            var resp = await _http.GetAsync(
                $"api/hoja-de-produccion/top1?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound ||
                resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<HojadeProduccionDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on a non-success status, so these reads
        /// never return a default value for a failed call.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>(
                $"api/hoja-de-produccion/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/hoja-de-produccion/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/hoja-de-produccion/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Text values are escaped with Uri.EscapeDataString, and null is sent as an empty string.
        /// Integers are interpolated as they are.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/hoja-de-produccion/obtener-todos-criterio?criterio={System.Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<HojadeProduccionPosicionDto> ObtenerPosicionAsync(int codHojadeProduccion, int codempresa, int registrospagina)
            => await _http.GetFromJsonAsync<HojadeProduccionPosicionDto>(
                $"api/hoja-de-produccion/obtener-posicion?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int codHojadeProduccion, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                $"api/hoja-de-produccion/existe?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                $"api/hoja-de-produccion/existe-ajuste?codajuste={codajuste}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task AgregarAsync(HojadeProduccionDto input)
            => (await _http.PostAsJsonAsync("api/hoja-de-produccion/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>(
                $"api/hoja-de-produccion/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);

        public async Task ModificarAsync(HojadeProduccionDto input)
            => (await _http.PostAsJsonAsync("api/hoja-de-produccion/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        /// <summary>
        /// Action endpoints POST with no body; their arguments travel in the query string.
        /// </summary>
        public async Task EliminarAsync(int codHojadeProduccion, int codempresa)
            => (await _http.PostAsync(
                $"api/hoja-de-produccion/eliminar?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}",
                null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task CrearAjustePorHojadeProduccionAsync(int codHojadeProduccion, int codempresa)
            => (await _http.PostAsync(
                $"api/hoja-de-produccion/crear-ajuste?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}",
                null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task AnularHojadeProduccionAsync(int codHojadeProduccion, string status, int codempresa)
            => (await _http.PostAsync(
                $"api/hoja-de-produccion/anular?codHojadeProduccion={codHojadeProduccion}&status={System.Uri.EscapeDataString(status ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task<string> ObtenerLoteAsync(string codcliente, string codarticulo, int codempresa)
            => await _http.GetFromJsonAsync<string>(
                $"api/hoja-de-produccion/obtener-lote?codcliente={System.Uri.EscapeDataString(codcliente ?? "")}&codarticulo={System.Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task ActualizaHojaProcesadaAsync(string codcliente, string codarticulo, int codempresa)
            => (await _http.PostAsync(
                $"api/hoja-de-produccion/actualiza-hoja-procesada?codcliente={System.Uri.EscapeDataString(codcliente ?? "")}&codarticulo={System.Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        /// <summary>
        /// A null input is replaced by an empty DTO rather than failing here. How the post is sent
        /// and confirmed is decided inside PostForConfirmedResultAsync. This method only supplies
        /// the atomic client, the route, the input, the value 1 and the status codes 400, 409 and
        /// 422.
        /// </summary>
        public async Task<HojaProduccionAtomicoResultDto> AgregarHojaProduccionAtomicoAsync(HojaProduccionAtomicoInputDto input)
        {
            input = input ?? new HojaProduccionAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<HojaProduccionAtomicoResultDto>(
                _atomicHttp,
                "api/hoja-de-produccion/agregar-atomico",
                input,
                1,
                new[] { 400, 409, 422 }).ConfigureAwait(false);
            // When the server returns a blank IdempotencyKey, the key from the input is copied in
            // so the result still carries one.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// Same flow as AgregarHojaProduccionAtomicoAsync, on the cambiar-estado-atomico route.
        /// </summary>
        public async Task<HojaProduccionEstadoAtomicoResultDto> CambiarEstadoAtomicoAsync(HojaProduccionEstadoAtomicoInputDto input)
        {
            input = input ?? new HojaProduccionEstadoAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<HojaProduccionEstadoAtomicoResultDto>(
                _atomicHttp,
                "api/hoja-de-produccion/cambiar-estado-atomico",
                input,
                1,
                new[] { 400, 409, 422 }).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }
    }
}
