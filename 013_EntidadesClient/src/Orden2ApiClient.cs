/*
 * Implements the Orden2 service contract as a thin HTTP client. Each method builds a route under
 * api/orden2 from its arguments, sends it through the injected HttpClient and turns the JSON reply
 * into the contract's return type. The reads throw on unsuccessful status codes, with two
 * exceptions: the single-record lookups return null for 404 and 400, and the list calls return an
 * empty list for a null body. The atomic save does not throw; it attaches an idempotency key and
 * turns transport failures and unreadable replies into a failed result DTO. CrearV2 hands the
 * POST, along with the same HttpClient, to the injected DurableHttpPostClient.
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación en Entidades.Client del contrato IOrden2Service definido en
    /// Entidades.Contracts/Services.
    /// </summary>
    public class Orden2ApiClient : IOrden2Service
    {
        /// <summary>
        /// Used by every call here, including CrearV2. The relative routes such as api/orden2/top1
        /// need its base address to be set already.
        /// </summary>
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Default wiring uses HttpFactory.Instance. Because null is passed for the durable client,
        /// the other constructor creates a new DurableHttpPostClient.
        /// </summary>
        public Orden2ApiClient() : this(HttpFactory.Instance, null) { }

        public Orden2ApiClient(HttpClient http, DurableHttpPostClient durable = null)
        {
            // A missing HttpClient fails at construction rather than on the first request. A
            // missing durable client is replaced with a fresh one instead.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = durable ?? new DurableHttpPostClient();
        }

        public async Task<Orden2Dto> Top1(int codOrden2, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/top1?codOrden2={codOrden2}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 are reported to the caller as null. Any other unsuccessful status
            // still throws on the next line.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A body that is the JSON literal null also yields null.
            return await resp.Content.ReadFromJsonAsync<Orden2Dto>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON number such as 42. A null or non-numeric body throws
            // during deserialization.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int codOrden2, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/existe?codOrden2={codOrden2}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<Orden2Dto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers never get null from this method.
            return await resp.Content.ReadFromJsonAsync<List<Orden2Dto>>().ConfigureAwait(false) ?? new List<Orden2Dto>();
        }

        /// <summary>
        /// Follows the same not-found pattern as Top1, but is keyed by the purchase code instead of
        /// the Orden2 code.
        /// </summary>
        public async Task<Orden2Dto> Top2(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/top2?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Orden2Dto>().ConfigureAwait(false);
        }

        public async Task<int> IniciaOrden(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/inicia-orden?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task CambiarEstadoOC(Orden2CambiarEstadoInputDto input)
        {
            // Only the status is checked, and any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/orden2/cambiar-estado-oc", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<Orden2GridDto>> ObtenerTodosGrid(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden2/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Orden2GridDto>>().ConfigureAwait(false) ?? new List<Orden2GridDto>();
        }

        public async Task<List<Orden2CriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // A null criterio is sent as an empty value because Uri.EscapeDataString rejects null.
            // Escaping keeps characters like & from splitting the query, so "a&b" is sent as
            // a%26b.
            using var resp = await _http.GetAsync($"api/orden2/obtener-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Orden2CriterioDto>>().ConfigureAwait(false) ?? new List<Orden2CriterioDto>();
        }

        public async Task Agregar(Orden2Dto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden2/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(Orden2Dto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/orden2/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codOrden2, int codempresa)
        {
            // The delete is a POST with no body, and both keys travel in the query string.
            using var resp = await _http.PostAsync($"api/orden2/eliminar?codOrden2={codOrden2}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns a result object on every path instead of throwing. When its body can be read,
        /// the caller gets the server's DTO whatever the status; otherwise it gets a failure built
        /// from the status or from the caught exception.
        /// </summary>
        public async Task<Orden2AtomicoResultDto> AgregarOrden2Atomica(Orden2AtomicoInputDto input)
        {
            // Declared outside the try so the finally block can dispose the response on every exit
            // path.
            HttpResponseMessage resp = null;
            try
            {
                // A null input is replaced so the key check can run; the server then receives an
                // empty DTO.
                input ??= new Orden2AtomicoInputDto();
                // A null, empty or non-GUID key is replaced with a new one. The key is stored on
                // the input object itself, so a caller that resends the same object sends the same
                // key.
                if (!Guid.TryParse(input.IdempotencyKey, out _))
                {
                    input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
                }

                using (var request = new HttpRequestMessage(HttpMethod.Post, "api/orden2/guardar-atomico"))
                {
                    request.Content = JsonContent.Create(input);
                    IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);
                    // Sent through HttpFactory.GuardadoPara wrapping the injected client, not
                    // through _http directly.
                    resp = await HttpFactory.GuardadoPara(_http).SendAsync(request).ConfigureAwait(false);
                }
                Orden2AtomicoResultDto result = null;
                // The body is read whatever the status code, so an error reply carrying a result
                // DTO reaches the caller unchanged. An empty or malformed body leaves result null
                // instead of throwing.
                try { result = await resp.Content.ReadFromJsonAsync<Orden2AtomicoResultDto>().ConfigureAwait(false); }
                catch { }

                if (result != null)
                    return result;

                // Fallback used when no DTO could be read. For example, a 502 with reason phrase
                // Bad Gateway gives "HTTP 502: Bad Gateway".
                return new Orden2AtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex)
            {
                // Connection-level failures are reported as network_error.
                return new Orden2AtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation, which is also how an HttpClient timeout surfaces, is reported as
                // http_timeout.
                return new Orden2AtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                // Any other failure, such as one while serializing the input, is reported as
                // client_unexpected.
                return new Orden2AtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// v2: alta confirmada e idempotente mediante DurableHttpPostClient.
        /// </summary>
        public Task<Orden2CrearV2ResultDto> CrearV2(Orden2CrearV2InputDto input)
        {
            // A null input becomes an empty DTO before delegating. Unlike the atomic save, this
            // method sets no idempotency key itself.
            input ??= new Orden2CrearV2InputDto();
            return _durable.PostConfirmedAsync<Orden2CrearV2ResultDto>(_http, "api/v2/orden2", input);
        }
    }
}
