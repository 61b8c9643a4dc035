/*
 * Sends every order operation to the backend over HTTP, building a relative URL under
 * api/orden-produccion with all arguments in the query string or a JSON body. Reads and simple
 * writes go through _http. Writes call EnsureSuccessStatusCode and throw HttpRequestException on
 * any non-success status. Top1Async turns 404 and 400 into null instead of throwing. Only the
 * atomic add goes through the durable client on the separate _atomicHttp client.
 * MarkAtomicOperationApplied forwards to that same durable instance, so both share its state.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación de IOrdenProduccionService del cliente desktop que
    /// habla HTTP contra el backend.
    ///
    /// Convenciones de URL: /api/orden-produccion/{accion}?...
    /// Los textos en la querystring van vía Uri.EscapeDataString para blindar
    /// contra caracteres especiales (espacios, & etc.).
    /// </summary>
    public class OrdenProduccionApiClient : IOrdenProduccionService
    {
        /// <summary>
        /// Client for every call except the atomic add; since URLs are relative, it needs a
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Cliente para las operaciones atómicas; por defecto
        /// <see cref="HttpFactory.LongInstance"/>.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// One instance is shared by AgregarOrdenProduccionAtomicoAsync and
        /// MarkAtomicOperationApplied, so marks apply to the same object that ran the post.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Default wiring: the shared factory client for regular calls and HttpFactory.LongInstance
        /// for the atomic add.
        /// </summary>
        public OrdenProduccionApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient())
        {
        }

        /// <summary>
        /// Uses one client for both roles and creates a new DurableHttpPostClient for each
        /// instance.
        /// </summary>
        public OrdenProduccionApiClient(HttpClient http)
            : this(http, http, new DurableHttpPostClient())
        {
        }

        public OrdenProduccionApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpPostClient durable)
        {
            // Null arguments fail here at construction, so the methods never need their own null
            // checks on these fields.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? throw new ArgumentNullException(nameof(durable));
        }

        public bool MarkAtomicOperationApplied(string operationId)
        {
            // Returns whatever the durable client's MarkApplied returns for this id.
            return _durable.MarkApplied(operationId);
        }

        public async Task<OrdenProduccionDto> Top1Async(int codOrdenProduccion, int codempresa)
        {
            // Integers go into the query unescaped because they cannot contain reserved URL
            // characters.
            var url = $"api/orden-produccion/top1?codOrdenProduccion={codOrdenProduccion}&codempresa={codempresa}";
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Both 404 and 400 mean "no such order" to the caller; any other non-success status
            // throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON body of null also yields null here.
            return await resp.Content.ReadFromJsonAsync<OrdenProduccionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            // GetFromJsonAsync throws on any non-success status, so unlike Top1Async this has no
            // null or default path.
            return await _http.GetFromJsonAsync<int>(
                $"api/orden-produccion/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/orden-produccion/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerOPpendienteAsync(int codempresa, string status)
        {
            // A null status is sent as an empty value ("status="), not left out.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/orden-produccion/obtener-op-pendiente?codempresa={codempresa}&status={Uri.EscapeDataString(status ?? "")}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/orden-produccion/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            // Escaping keeps a criterion such as "a&b" as one value ("a%26b") instead of splitting
            // it into a second parameter.
            var crit = Uri.EscapeDataString(criterio ?? "");
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/orden-produccion/obtener-todos-criterio?criterio={crit}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<OrdenProduccionPosicionDto> ObtenerPosicionAsync(
            int codOrdenProduccion, int codempresa, int registrospagina)
        {
            return await _http.GetFromJsonAsync<OrdenProduccionPosicionDto>(
                $"api/orden-produccion/obtener-posicion?codOrdenProduccion={codOrdenProduccion}&codempresa={codempresa}&registrospagina={registrospagina}")
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codOrdenProduccion, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>(
                $"api/orden-produccion/existe?codOrdenProduccion={codOrdenProduccion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>(
                $"api/orden-produccion/existe-ajuste?codajuste={codajuste}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarAsync(OrdenProduccionDto input)
        {
            // Only the status is checked; any response body is ignored.
            var resp = await _http.PostAsJsonAsync("api/orden-produccion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>(
                $"api/orden-produccion/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task ModificarAsync(OrdenProduccionDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/orden-produccion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codOrdenProduccion, int codempresa)
        {
            // The POST has no body; both keys travel in the query string.
            var resp = await _http.PostAsync(
                $"api/orden-produccion/eliminar?codOrdenProduccion={codOrdenProduccion}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task CrearAjustePorOrdenProduccionAsync(int codOrdenProduccion, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/orden-produccion/crear-ajuste?codOrdenProduccion={codOrdenProduccion}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularOrdenProduccionAsync(int codOrdenProduccion, string status, int codempresa)
        {
            // Only status is text and needs escaping; the numeric keys are interpolated directly.
            var resp = await _http.PostAsync(
                $"api/orden-produccion/anular-orden?codOrdenProduccion={codOrdenProduccion}&status={Uri.EscapeDataString(status ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ObtenerLoteAsync(string codcliente, string codarticulo, int codempresa)
        {
            // The server is expected to return a JSON string; a JSON null gives null.
            return await _http.GetFromJsonAsync<string>(
                $"api/orden-produccion/obtener-lote?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task ActualizaHojaProcesadaAsync(string codcliente, string codarticulo, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/orden-produccion/actualiza-hoja-procesada?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<OrdenProduccionAtomicoResultDto> AgregarOrdenProduccionAtomicoAsync(
            OrdenProduccionAtomicoInputDto input)
        {
            input = input ?? new OrdenProduccionAtomicoInputDto();
            // El alta atómica va por el cliente de operaciones atómicas con
            // un reintento; 400, 409 y 422 no se reintentan.
            var result = await _durable.PostForConfirmedResultAsync<OrdenProduccionAtomicoResultDto>(
                _atomicHttp,
                "api/orden-produccion/agregar-atomico",
                input,
                1,
                new[] { 400, 409, 422 }).ConfigureAwait(false);
            // If the server's result carries no key, the key that was sent is copied in, so the
            // caller can still match the result to its request.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }
    }
}
