/*
 * Wraps the production plan HTTP endpoints as IPlanProduccionHibService calls over one HttpClient.
 * The atomic save and order generation are sent through the client that HttpFactory.GuardadoPara
 * returns for it, while approve and close post with it directly. These write calls pass their
 * responses through LeerResult and turn network, timeout and other exceptions into a failed
 * PphAtomicoResultDto, so callers check Success instead of catching. The read methods map 404 and
 * 400 to an empty list or null and let other non-success statuses throw.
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
    public class PlanProduccionHibApiClient : IPlanProduccionHibService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// With no argument or null, the shared HttpFactory.Instance client is used.
        /// </summary>
        public PlanProduccionHibApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<PphAtomicoResultDto> GuardarPlanAtomico(PphAtomicoInputDto input)
        {
            // Declared outside the try so the finally block can dispose the response whether
            // reading succeeded, parsing failed or an exception was turned into a result.
            HttpResponseMessage resp = null;
            try
            {
                // El guardado usa el cliente de guardado y la Idempotency-Key
                // de la operación (PphAtomicoInputDto.IdempotencyKey).
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, "api/planproduccionhib/guardar-atomico")
                {
                    Content = JsonContent.Create(input),
                };
                // The key comes from the input, so resending the same input sends the same key.
                IdempotencyKeyHelper.Apply(requestMessage, input?.IdempotencyKey);

                resp = await HttpFactory.GuardadoPara(_http).SendAsync(requestMessage).ConfigureAwait(false);
                // A non-success status does not throw here: LeerResult returns the result the body
                // carries, or builds a failure when there is no usable body.
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                return new PphAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + httpEx.Message,
                    PasoQueFallo = "network_error",
                };
            }
            catch (TaskCanceledException timeoutEx)
            {
                // HttpClient reports its timeout as TaskCanceledException, and this branch labels
                // it http_timeout.
                return new PphAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + timeoutEx.Message,
                    PasoQueFallo = "http_timeout",
                };
            }
            catch (Exception ex)
            {
                // Every remaining exception becomes client_unexpected with its message, so the
                // caller gets a result instead of an exception.
                return new PphAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected",
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        public Task<PphAtomicoResultDto> Aprobar(int ce, int planid)
            => PostAccion($"api/planproduccionhib/aprobar?codempresa={ce}&planid={planid}", "aprobar");

        public Task<PphAtomicoResultDto> Cerrar(int ce, int planid)
            => PostAccion($"api/planproduccionhib/cerrar?codempresa={ce}&planid={planid}", "cerrar");

        /// <summary>
        /// Like the atomic save, order generation goes through the client from
        /// HttpFactory.GuardadoPara, while approve and close use the plain client.
        /// </summary>
        public Task<PphAtomicoResultDto> GenerarOrdenes(int ce, int planid)
            => PostAccion(
                $"api/planproduccionhib/generar-ordenes?codempresa={ce}&planid={planid}",
                "generar-ordenes",
                HttpFactory.GuardadoPara(_http));

        /// <summary>
        /// Posts with no body, using the supplied client or the instance one when none is passed,
        /// and maps failures the same way GuardarPlanAtomico does.
        /// </summary>
        private async Task<PphAtomicoResultDto> PostAccion(string url, string paso, HttpClient http = null)
        {
            HttpResponseMessage resp = null;
            try
            {
                resp = await (http ?? _http).PostAsync(url, null).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                return new PphAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + httpEx.Message,
                    PasoQueFallo = "network_error",
                };
            }
            catch (TaskCanceledException timeoutEx)
            {
                return new PphAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + timeoutEx.Message,
                    PasoQueFallo = "http_timeout",
                };
            }
            catch (Exception ex)
            {
                return new PphAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected",
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// The server's own result body wins over the status code: a body that parses to a non-null
        /// PphAtomicoResultDto is returned even for error statuses, so server-side failure details
        /// reach the caller. Otherwise a failure is built from the status, e.g. a 502 with no body
        /// and reason phrase "Bad Gateway" gives "HTTP 502: Bad Gateway" with step
        /// http_response_sin_body.
        /// </summary>
        private static async Task<PphAtomicoResultDto> LeerResult(HttpResponseMessage resp)
        {
            PphAtomicoResultDto result = null;
            try
            {
                result = await resp.Content.ReadFromJsonAsync<PphAtomicoResultDto>().ConfigureAwait(false);
            }
            catch
            {
                // Cuerpo vacío o no-JSON.
            }

            if (result != null)
            {
                return result;
            }

            return new PphAtomicoResultDto
            {
                Success = false,
                Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                PasoQueFallo = "http_response_sin_body",
            };
        }

        /// <summary>
        /// Shared GET for list endpoints. 404 and 400 give an empty list, other non-success
        /// statuses throw HttpRequestException to the caller, and a JSON null body also becomes an
        /// empty list, so the returned list is never null.
        /// </summary>
        private async Task<List<T>> Leer<T>(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<T>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
            }
        }

        public Task<List<PphFilaDto>> ObtenerTodos(int ce)
            => Leer<PphFilaDto>($"api/planproduccionhib/obtener-todos?codempresa={ce}");

        /// <summary>
        /// Same status handling as Leer for a single row: 404 or 400 gives null, and a JSON null
        /// body also gives null.
        /// </summary>
        public async Task<PphFilaDto> ObtenerPorCodigo(int ce, int planid)
        {
            using (var resp = await _http.GetAsync($"api/planproduccionhib/obtener/{ce}/{planid}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<PphFilaDto>().ConfigureAwait(false);
            }
        }

        public Task<List<PphDetalleDto>> ObtenerDetalle(int ce, int planid)
            => Leer<PphDetalleDto>($"api/planproduccionhib/detalle/{ce}/{planid}");

        public Task<List<PphMrpDto>> RptMrp(int ce, int planid)
            => Leer<PphMrpDto>($"api/planproduccionhib/rpt-mrp?codempresa={ce}&planid={planid}");

        public Task<List<PphModDto>> RptCargaMod(int ce, int planid)
            => Leer<PphModDto>($"api/planproduccionhib/rpt-carga-mod?codempresa={ce}&planid={planid}");

        public Task<List<PphPresupuestoDto>> RptPresupuesto(int ce, int planid)
            => Leer<PphPresupuestoDto>($"api/planproduccionhib/rpt-presupuesto?codempresa={ce}&planid={planid}");

        public Task<List<PphPlanVsRealDto>> RptPlanVsReal(int ce, int planid)
            => Leer<PphPlanVsRealDto>($"api/planproduccionhib/rpt-plan-vs-real?codempresa={ce}&planid={planid}");

        public Task<List<PphProdRealVsPresupDto>> RptProduccionRealVsPresup(int ce, int planid)
            => Leer<PphProdRealVsPresupDto>(
                $"api/planproduccionhib/rpt-prod-real-vs-presup?codempresa={ce}&planid={planid}");

        /// <summary>
        /// Unlike the other reports, this one is keyed by year and monthly available hours instead
        /// of a plan id; the values go into the query string unchanged.
        /// </summary>
        public Task<List<PphCapacidadDto>> RptCapacidad(int ce, int anio, int horasDispMes)
            => Leer<PphCapacidadDto>(
                $"api/planproduccionhib/rpt-capacidad?codempresa={ce}&anio={anio}&horasdispmes={horasDispMes}");
    }
}
