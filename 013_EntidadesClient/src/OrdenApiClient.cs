/*
 * Implements the Orden service contract over HTTP, mapping each method to a route under api/orden
 * or api/v2/orden. Arguments travel in the query string or as a JSON body. Plain reads and writes
 * use one HttpClient, while the atomic save, the v2 create, the atomic delete and the batch
 * approval use a second client; the two-argument constructor makes both clients the same instance.
 * Most reads use GetFromJsonAsync and so throw on any unsuccessful status, whereas Top1Async
 * returns null for 404 and 400. The atomic calls attach an idempotency key and read the server's
 * result DTO whatever the status, falling back to a failure DTO built from the status when no body
 * can be read.
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación en Entidades.Client del contrato IOrdenService definido en
    /// Entidades.Contracts/Services.
    /// </summary>
    public class OrdenApiClient : IOrdenService
    {
        /// <summary>
        /// Client for the ordinary reads and writes.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client for AgregarOrdenAtomica, CrearV2 and EjecutarAccionAtomica.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Default wiring takes the atomic client from the separate HttpFactory.LongInstance.
        /// </summary>
        public OrdenApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient()) { }

        /// <summary>
        /// Passing a single client uses it for both roles.
        /// </summary>
        public OrdenApiClient(HttpClient http, DurableHttpPostClient durable = null) : this(http, http, durable) { }

        public OrdenApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpPostClient durable = null)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            // Both HttpClients are required. Only the durable client falls back to a default.
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? new DurableHttpPostClient();
        }

        public async Task<OrdenDto> Top1Async(int codorden, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/orden/top1?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 are reported as null, and any other failure throws below.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OrdenDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on any unsuccessful status. So, unlike
        /// Top1Async, a 404 here is an exception and not a null or zero result.
        /// </summary>
        public Task<int> CantRegAsync(int codempresa)
            => _http.GetFromJsonAsync<int>($"api/orden/cant-reg?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/obtener-todos?codempresa={codempresa}");

        public Task<GalvefenTablaDto> Top2Async(int codcompra, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/top2?codcompra={codcompra}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> IniciaOrdenAsync(int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/inicia-orden?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}");

        public async Task<OrdenPaginadoResultDto> ObtenerTodosPaginadoBusqueda(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Both filter strings are escaped, and a null becomes empty since Uri.EscapeDataString
            // rejects null. The page number and page size are sent unchanged; for example, 2 and
            // 50 appear as paginasolicitada=2 and registrospagina=50, with no paging arithmetic
            // done here.
            var url = $"api/orden/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&strsql2={Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty result object instead of null.
            return await resp.Content.ReadFromJsonAsync<OrdenPaginadoResultDto>().ConfigureAwait(false) ?? new OrdenPaginadoResultDto();
        }

        public Task<GalvefenTablaDto> ObtenerTodosGridAsync(int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/obtener-todos-grid?codempresa={codempresa}");

        /// <summary>
        /// A null criterio is sent as an empty, escaped value, as in the provision variant below.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosCriterioProvisionAsync(string criterio, int codempresa)
            => _http.GetFromJsonAsync<GalvefenTablaDto>($"api/orden/obtener-todos-criterio-provision?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}");

        public Task<bool> ExisteRegAsync(int codorden, int codempresa)
            => _http.GetFromJsonAsync<bool>($"api/orden/existe?codorden={codorden}&codempresa={codempresa}");

        public async Task AgregarAsync(OrdenDto input)
        {
            (await _http.PostAsJsonAsync("api/orden/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(OrdenDto input)
        {
            (await _http.PostAsJsonAsync("api/orden/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public Task<int> ObtenerNumeroAsync(int codempresa)
            => _http.GetFromJsonAsync<int>($"api/orden/obtener-numero?codempresa={codempresa}");

        public Task<OrdenPosicionDto> ObtenerPosicionAsync(int codorden, int codempresa, int registrospagina)
            => _http.GetFromJsonAsync<OrdenPosicionDto>($"api/orden/obtener-posicion?codorden={codorden}&codempresa={codempresa}&registrospagina={registrospagina}");

        /// <summary>
        /// The estado value is escaped and a null is sent as empty. The request has no body.
        /// </summary>
        public async Task CambiarEstadoOCAsync(string estado, int oc, int codempresa)
        {
            (await _http.PostAsync($"api/orden/cambiar-estado?estado={Uri.EscapeDataString(estado ?? "")}&oc={oc}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codorden, int codempresa)
        {
            (await _http.PostAsync($"api/orden/eliminar?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Unlike the other state-changing calls, annulment goes through HttpFactory.GuardadoPara
        /// wrapping _http.
        /// </summary>
        public async Task AnularOrdenAsync(int codorden, int codempresa)
        {
            (await HttpFactory.GuardadoPara(_http).PostAsync($"api/orden/anular?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task ActivarOrdenAsync(int codorden, int codempresa)
        {
            (await _http.PostAsync($"api/orden/activar?codorden={codorden}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa)
            => _http.GetFromJsonAsync<bool>($"api/orden/existe-requisicion-relacionado?codrequisicion={codrequisicion}&codempresa={codempresa}");

        /// <summary>
        /// Returns a result DTO on every path instead of throwing. Network errors, cancellations
        /// and unexpected errors are caught and reported through Error and PasoQueFallo.
        /// </summary>
        public async Task<OrdenAtomicoResultDto> AgregarOrdenAtomica(OrdenAtomicoInputDto input)
        {
            // Declared outside the try so the finally block can dispose whichever response was
            // received.
            HttpResponseMessage resp = null;
            try
            {
                // A null input is replaced so the key check can run; the server then receives an
                // empty DTO.
                input ??= new OrdenAtomicoInputDto();
                // A null, empty or non-GUID key is replaced. The new key is written onto the input
                // object, so resending that object reuses the same key.
                if (!Guid.TryParse(input.IdempotencyKey, out _))
                {
                    input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
                }

                var request = new HttpRequestMessage(HttpMethod.Post, "api/orden/guardar-atomico")
                {
                    Content = JsonContent.Create(input)
                };
                // Uses IdempotencyKeyHelper.Apply, whereas the Orden2 client's atomic save uses
                // ApplyExact.
                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);
                // Sent on the atomic client, not on _http.
                resp = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                OrdenAtomicoResultDto result = null;
                // Read whatever the status, so a server error that returns a result DTO is passed
                // through as is. A missing or malformed body leaves result null.
                try { result = await resp.Content.ReadFromJsonAsync<OrdenAtomicoResultDto>().ConfigureAwait(false); }
                catch { }

                if (result != null)
                    return result;

                // Fallback used when no DTO came back. For example, status 500 with reason phrase
                // Internal Server Error gives "HTTP 500: Internal Server Error".
                return new OrdenAtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex)
            {
                // Connection-level failures are reported as network_error.
                return new OrdenAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation, including an HttpClient timeout, is reported as http_timeout.
                return new OrdenAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                // Everything else is caught as well, so no exception raised inside the try leaves
                // this method.
                return new OrdenAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// v2: alta confirmada e idempotente mediante DurableHttpPostClient.
        /// </summary>
        public Task<OrdenCrearV2ResultDto> CrearV2(OrdenCrearV2InputDto input)
        {
            // A null input becomes an empty DTO. The v2 create is posted on the atomic client, not
            // on _http.
            input ??= new OrdenCrearV2InputDto();
            return _durable.PostConfirmedAsync<OrdenCrearV2ResultDto>(_atomicHttp, "api/v2/orden", input);
        }

        public async Task<OrdenAccionAtomicaResultDto> EliminarAtomico(OrdenEliminarAtomicoInputDto input)
        {
            input ??= new OrdenEliminarAtomicoInputDto();
            // The key is normalized here because EjecutarAccionAtomica applies whatever key it
            // receives without checking it.
            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }
            return await EjecutarAccionAtomica("api/orden/eliminar-atomico", input, input.IdempotencyKey).ConfigureAwait(false);
        }

        public async Task<OrdenAccionAtomicaResultDto> AprobarLoteAtomico(OrdenAprobarLoteInputDto input)
        {
            input ??= new OrdenAprobarLoteInputDto();
            // Uses the same key handling as EliminarAtomico before taking the shared send path.
            if (!Guid.TryParse(input.IdempotencyKey, out _))
            {
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }
            return await EjecutarAccionAtomica("api/orden/aprobar-lote-atomico", input, input.IdempotencyKey).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared send path for the atomic delete and the batch approval. It posts the input as
        /// JSON with the idempotency key on the atomic client and returns the server's DTO or a
        /// status-based failure. Unlike AgregarOrdenAtomica, it does not catch network errors or
        /// cancellations, so these reach the caller as exceptions.
        /// </summary>
        private async Task<OrdenAccionAtomicaResultDto> EjecutarAccionAtomica<TInput>(string route, TInput input, string idempotencyKey)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, route)
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.Apply(request, idempotencyKey);

            using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
            OrdenAccionAtomicaResultDto result = null;
            // A missing or malformed body is ignored here and handled by the fallback below.
            try { result = await response.Content.ReadFromJsonAsync<OrdenAccionAtomicaResultDto>().ConfigureAwait(false); }
            catch { }

            // For example, a 409 with an empty body and reason phrase Conflict yields Success
            // false with Error "HTTP 409: Conflict".
            return result ?? new OrdenAccionAtomicaResultDto
            {
                Success = false,
                Error = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase ?? "respuesta sin cuerpo"}",
                PasoQueFallo = "http_response_sin_body"
            };
        }
    }
}
