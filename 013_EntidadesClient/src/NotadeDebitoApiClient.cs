/*
 * Typed HTTP client for debit-note operations, where each method maps one service call onto one
 * request under api/notadedebito. Reads and simple actions carry the record key and company code
 * in the query string, and writes send DTOs as JSON bodies. Every method except the atomic insert
 * awaits the response, checks its status through EnsureSuccessStatusCode and then deserializes the
 * JSON body, so a failing status surfaces as an HttpRequestException. Top1 is the exception to
 * that check: it returns null for 404 and 400. Most list and DTO reads replace a JSON null body
 * with an empty instance. The atomic insert alone goes through the separate durable post helper.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class NotadeDebitoApiClient : INotadeDebitoService
    {
        /// <summary>
        /// Requests use relative paths such as "api/notadedebito/top1", so this client needs a
        /// BaseAddress from whoever supplies it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the injecting constructor with HttpFactory.Instance, so the null check and
        /// field setup live in one place.
        /// </summary>
        public NotadeDebitoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Field initializers run in the constructor that does not chain with this(...), so
        /// _durable is created whichever constructor is used, even though it is declared after the
        /// parameterless one.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();

        public NotadeDebitoApiClient(HttpClient http)
        {
            // Rejecting null here means later calls cannot fail on a null _http.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// A missing or rejected key comes back as null, and so does a 200 response whose body is
        /// JSON null; any other non-success status throws.
        /// </summary>
        public async Task<NotadeDebitoDto> Top1(int codnotadedebito, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/top1?codnotadedebito={codnotadedebito}&codempresa={codempresa}").ConfigureAwait(false);
            // These two statuses have to be tested before EnsureSuccessStatusCode, which would
            // otherwise throw for them.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<NotadeDebitoDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// The body is read as a bare JSON number, so a body of 42 returns 42.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<NotadeDebitoDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so this method returns a list whenever the
            // status is successful.
            return await resp.Content.ReadFromJsonAsync<List<NotadeDebitoDto>>().ConfigureAwait(false) ?? new List<NotadeDebitoDto>();
        }

        public async Task<List<NotadeDebitoCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // A null criterio is sent as an empty value. EscapeDataString keeps reserved
            // characters inside the parameter, so "a&b" is sent as "a%26b" instead of starting a
            // new query parameter.
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<NotadeDebitoCriterioDto>>().ConfigureAwait(false) ?? new List<NotadeDebitoCriterioDto>();
        }

        public async Task<NotadeDebitoPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            // Page number and page size are passed through as given; the client does not check
            // their range.
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<NotadeDebitoPaginadoResultDto>().ConfigureAwait(false) ?? new NotadeDebitoPaginadoResultDto();
        }

        public async Task<bool> ExisteReg(int codnotadedebito, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/existe?codnotadedebito={codnotadedebito}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(NotadeDebitoDto input)
        {
            // Only the status is checked; no response body is read.
            using var resp = await _http.PostAsJsonAsync("api/notadedebito/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<NotadeDebitoPosicionDto> ObtenerPosicion(int codnotadedebito, int codempresa, int registrospagina)
        {
            // registrospagina is sent along with the record key. A null body is replaced by an
            // empty NotadeDebitoPosicionDto.
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-posicion?codnotadedebito={codnotadedebito}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<NotadeDebitoPosicionDto>().ConfigureAwait(false) ?? new NotadeDebitoPosicionDto();
        }

        public async Task Modificar(NotadeDebitoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/notadedebito/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codnotadedebito, int codempresa)
        {
            // Deletion is a POST with no content; the key travels only in the query string.
            using var resp = await _http.PostAsync($"api/notadedebito/eliminar?codnotadedebito={codnotadedebito}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Anularnotadedebito(int codnotadedebito, int codempresa)
        {
            // This uses the same bodiless POST shape as Eliminar, sent to the annul endpoint.
            using var resp = await _http.PostAsync($"api/notadedebito/anular-notadedebito?codnotadedebito={codnotadedebito}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<bool> ExisteFacturaRelacionado(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/existe-factura-relacionado?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCobroRelacionado(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/existe-reg-cobro-relacionado?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<double> PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/pendiente-devolver-factura?renglonorigen={renglonorigen}&nroorigen={nroorigen}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a JSON number into a double.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/existe-reg-nota-credito-relacionada?codnotacredito={codnotacredito}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegnotadedebitoRelacionada(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/existe-reg-notadedebito-relacionada?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task ActualizarArqueo(NotadeDebitoActualizarArqueoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/notadedebito/actualizar-arqueo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarCobro(NotadeDebitoActualizarCobroInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/notadedebito/actualizar-cobro", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarOtros(NotadeDebitoActualizarOtrosInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/notadedebito/actualizar-otros", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ObtenerTipoCorrelativo(string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-tipo-correlativo?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields the fixed fallback "001001" instead of null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "001001";
        }

        public async Task<string> ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            // Both string parameters are null-coalesced to empty and escaped separately, so each
            // stays inside its own query parameter.
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-tipo-caja-correlativo?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "001001";
        }

        public async Task<string> Obtenerultimonumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/notadedebito/obtener-ultimo-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes "0", so a successful call never returns null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// This write does not call _http directly. It hands the request to _durable together with
        /// the client returned by HttpFactory.GuardadoPara(_http), so the result and any failures
        /// come from PostForResultAsync. A null input is replaced by an empty
        /// NotadeDebitoAtomicoInputDto, so PostForResultAsync never receives null.
        /// </summary>
        public async Task<NotadeDebitoAtomicoResultDto> AgregarStandaloneAtomicoAsync(NotadeDebitoAtomicoInputDto input)
        {
            return await _durable.PostForResultAsync<NotadeDebitoAtomicoResultDto>(
                HttpFactory.GuardadoPara(_http), "api/notadedebito/agregar-standalone-atomico",
                input ?? new NotadeDebitoAtomicoInputDto()).ConfigureAwait(false);
        }

        public async Task<NotadeDebitoPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(NotadeDebitoPaginadoBusquedaInputDto input)
        {
            // The search criteria travel in a POST body. A null input is sent as an empty
            // NotadeDebitoPaginadoBusquedaInputDto, and a null response becomes an empty
            // NotadeDebitoPaginadoTablaDto.
            using var resp = await _http.PostAsJsonAsync("api/notadedebito/obtener-paginado-busqueda", input ?? new NotadeDebitoPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<NotadeDebitoPaginadoTablaDto>().ConfigureAwait(false) ?? new NotadeDebitoPaginadoTablaDto();
        }
    }
}
