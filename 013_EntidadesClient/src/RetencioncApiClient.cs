/*
 * Implements IRetencioncService over HTTP by sending each call to a route under api/retencionc.
 * Queries are GET requests with the arguments in the query string. Any non-success status becomes
 * an HttpRequestException through EnsureSuccessStatusCode, and a JSON null body is replaced by an
 * empty DTO. Simple writes POST either a JSON body or only query parameters. Two operations send
 * through the client that HttpFactory.GuardadoPara returns for _http. The atomic save goes through
 * DurableHttpPostClient on its own HttpClient, and ConfirmarAplicacionDurable reaches the same
 * durable client afterwards by idempotency key.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RetencioncApiClient : IRetencioncService
    {
        /// <summary>
        /// Carries every GET and plain POST, and is also the client handed to
        /// HttpFactory.GuardadoPara; routes are relative, so its BaseAddress must point at the API.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by GuardarAtomicoAsync; the parameterless constructor fills it with
        /// HttpFactory.LongInstance rather than HttpFactory.Instance.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Built once per instance around the operation store given to the constructor, so
        /// GuardarAtomicoAsync and ConfirmarAplicacionDurable act on the same stored operations.
        /// </summary>
        private readonly DurableHttpPostClient _durable;
        /// <summary>
        /// Each instance created this way gets a fresh DurableHttpOperationStore while sharing the
        /// factory's HttpClient instances.
        /// </summary>
        public RetencioncApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new Outbox.DurableHttpOperationStore()) { }
        /// <summary>
        /// The single client serves both the ordinary calls and the atomic save.
        /// </summary>
        public RetencioncApiClient(HttpClient http) : this(http, http, new Outbox.DurableHttpOperationStore()) { }
        /// <summary>
        /// Both clients are required and fail fast with ArgumentNullException; the store is passed
        /// straight to DurableHttpPostClient without a check here.
        /// </summary>
        public RetencioncApiClient(HttpClient http, HttpClient atomicHttp, Outbox.DurableHttpOperationStore operations) { _http = http ?? throw new ArgumentNullException(nameof(http)); _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp)); _durable = new DurableHttpPostClient(operations); }

        public async Task<RetencioncDto> Top1(int codRetencion, int codempresa)
        {
            // Example: Top1(5, 1) requests api/retencionc/top1?codRetencion=5&codempresa=1.
            using var resp = await _http.GetAsync($"api/retencionc/top1?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null yields an empty RetencioncDto instead of null, so callers never
            // receive null from this method.
            return await resp.Content.ReadFromJsonAsync<RetencioncDto>().ConfigureAwait(false) ?? new RetencioncDto();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionc/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Has no fallback value: the body must be a JSON number, or deserialization throws.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<RetencioncTablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionc/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncTablaDto>().ConfigureAwait(false) ?? new RetencioncTablaDto();
        }

        public async Task<RetencioncTablaDto> ExisteRegistro(string clave, int codempresa)
        {
            // A null clave is sent as an empty value, and escaping keeps reserved characters
            // inside the parameter; for example "A&B" is sent as A%26B rather than being split
            // into a second parameter.
            using var resp = await _http.GetAsync($"api/retencionc/existe-registro?clave={Uri.EscapeDataString(clave ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncTablaDto>().ConfigureAwait(false) ?? new RetencioncTablaDto();
        }

        public async Task<RetencioncTablaDto> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Same null-to-empty and escaping rule as ExisteRegistro, applied to the search text.
            using var resp = await _http.GetAsync($"api/retencionc/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncTablaDto>().ConfigureAwait(false) ?? new RetencioncTablaDto();
        }

        public async Task<RetencioncTablaDto> ObtenerTodosPaginado(int codempresa)
        {
            // Only the company code is sent; no page number or size goes into the query.
            using var resp = await _http.GetAsync($"api/retencionc/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncTablaDto>().ConfigureAwait(false) ?? new RetencioncTablaDto();
        }

        public async Task<bool> ExisteReg(int codRetencion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionc/existe-reg?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Reads a bare JSON boolean; a null or non-boolean body throws rather than defaulting
            // to false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegPagoRelacionado(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionc/existe-reg-pago-relacionado?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumero(string tipodoc, int codempresa)
        {
            // The document type is escaped like other free-text parameters, and the server's
            // number comes back as a plain int.
            using var resp = await _http.GetAsync($"api/retencionc/obtener-numero?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<RetencioncPosicionDto> ObtenerPosicion(int codfactura, int codempresa, int registrospagina)
        {
            // All three integers go into the query string unchanged, including the page size used
            // to compute the position; a JSON null body becomes an empty RetencioncPosicionDto.
            using var resp = await _http.GetAsync($"api/retencionc/obtener-posicion?codfactura={codfactura}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncPosicionDto>().ConfigureAwait(false) ?? new RetencioncPosicionDto();
        }

        public async Task<RetencioncTablaDto> Retencion(int codempresa, int codfactura)
        {
            using var resp = await _http.GetAsync($"api/retencionc/retencion?codempresa={codempresa}&codfactura={codfactura}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncTablaDto>().ConfigureAwait(false) ?? new RetencioncTablaDto();
        }

        public async Task<RetencioncTablaDto> Retencion_ANU(int codempresa, int codfactura)
        {
            // Differs from Retencion only in the route, with the same parameters and empty-table
            // fallback.
            using var resp = await _http.GetAsync($"api/retencionc/retencion-anu?codempresa={codempresa}&codfactura={codfactura}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencioncTablaDto>().ConfigureAwait(false) ?? new RetencioncTablaDto();
        }

        public async Task<int> RetencionEnCaja(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionc/retencion-en-caja?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> RetencionEnCaja2(int codRetencion, int codempresa)
        {
            // Keyed by the retention code, whereas RetencionEnCaja is keyed by the invoice code.
            using var resp = await _http.GetAsync($"api/retencionc/retencion-en-caja2?codRetencion={codRetencion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteDetalleCobro(int codcobro, string tipodoc, int numero, int codempresa)
        {
            // Mixes integer and escaped text parameters; a null tipodoc is sent as an empty value.
            using var resp = await _http.GetAsync($"api/retencionc/existe-detalle-cobro?codcobro={codcobro}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerCantidadDetallesCobro(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencionc/obtener-cantidad-detalles-cobro?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerSiguienteRegistroDetalleCobro(int codcobro, int codempresa)
        {
            // Returns whatever integer the server computes; no local arithmetic is applied.
            using var resp = await _http.GetAsync($"api/retencionc/obtener-siguiente-registro-detalle-cobro?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Agregar(RetencioncAgregarInputDto input)
        {
            // A null input is replaced by a default DTO, so the server receives an object with
            // default field values rather than a JSON null.
            using var r = await _http.PostAsJsonAsync("api/retencionc/agregar", input ?? new RetencioncAgregarInputDto()).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RetencioncModificarInputDto input)
        {
            // Follows the same null-to-default rule as Agregar, then only checks the status; no
            // response body is read.
            using var r = await _http.PostAsJsonAsync("api/retencionc/modificar", input ?? new RetencioncModificarInputDto()).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codRetencion, int codempresa)
        {
            // Sends no body; the keys travel only in the query string.
            using var r = await _http.PostAsync($"api/retencionc/eliminar?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task AnularRislrcc(int codRetencion, int codempresa)
        {
            using var r = await _http.PostAsync($"api/retencionc/anular-rislrcc?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task AnularRetencioncc_Revertir(int codRetencion, int codempresa)
        {
            // Uses the plain client like AnularRislrcc, differing only in route.
            using var r = await _http.PostAsync($"api/retencionc/anular-retencioncc-revertir?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task AnularRetencionCcIntegrado(int codRetencion, int codempresa)
        {
            // Unlike the other annulment calls, this one sends through the client that
            // HttpFactory.GuardadoPara returns for _http instead of through _http itself.
            using var r = await HttpFactory.GuardadoPara(_http).PostAsync($"api/retencionc/anular-retencion-cc-integrado?codRetencion={codRetencion}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<RetencioncAtomicoResultDto> GuardarAtomicoAsync(RetencioncAtomicoInputDto input)
        {
            // Delegates to the durable client on _atomicHttp with the route, the body (or a
            // default DTO when null), the value 1 and the status codes 400, 409 and 422. How these
            // are applied, and whether errors surface as exceptions or in the result, is decided
            // by DurableHttpPostClient.
            return await _durable.PostForConfirmedResultAsync<RetencioncAtomicoResultDto>(_atomicHttp, "api/retencionc/atomico", input ?? new RetencioncAtomicoInputDto(), 1, new[] { 400, 409, 422 }).ConfigureAwait(false);
        }
        /// <summary>
        /// Forwards the key to MarkApplied on the same durable client, and so the same operation
        /// store, that GuardarAtomicoAsync used, and returns its boolean.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey) => _durable.MarkApplied(idempotencyKey);

        public async Task<RegistroCobroRetencionResultDto> RegistrarCobroAtomicoAsync(RegistroCobroRetencionRequestDto input)
        {
            // Uses the GuardadoPara client rather than the durable client, so this save gets only
            // the status check and deserialization written here; a JSON null reply becomes an
            // empty result DTO.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/retencionc/registrar-cobro-atomico", input ?? new RegistroCobroRetencionRequestDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RegistroCobroRetencionResultDto>().ConfigureAwait(false) ?? new RegistroCobroRetencionResultDto();
        }
    }
}
