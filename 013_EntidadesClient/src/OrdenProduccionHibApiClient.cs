/*
 * Typed HTTP client for the api/ordenproduccionhib routes, implementing
 * IOrdenProduccionHibService. Write operations are POSTs whose outcome always comes back as an
 * OphAtomicoResultDto: the server's JSON result is read by LeerResult, and network failures,
 * timeouts and any other exception are turned into a failed result tagged in PasoQueFallo instead
 * of being thrown. Read operations are GETs that map 404 and 400 to an empty or default value and
 * let any other non-success status throw from EnsureSuccessStatusCode. All requests use relative
 * URLs, so whichever HttpClient sends them must already carry a base address. The only instance
 * state is _http; some calls send through HttpFactory clients chosen per call instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Cliente HTTP (tipado) de Orden de Producción.</summary>
    public class OrdenProduccionHibApiClient : IOrdenProduccionHibService
    {
        /// <summary>
        /// Client used by most calls; every request here gives a relative path, so this client
        /// needs a BaseAddress.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// With no argument the shared HttpFactory.Instance is used, so every client built this way
        /// sends through the same HttpClient object.
        /// </summary>
        public OrdenProduccionHibApiClient(HttpClient http = null) => _http = http ?? HttpFactory.Instance;

        public async Task<OphAtomicoResultDto> GuardarOrdenAtomica(OphAtomicoInputDto input)
        {
            HttpResponseMessage resp = null;
            try
            {
                // Built as a request message rather than through PostAsJsonAsync so that it can be
                // passed to IdempotencyKeyHelper.Apply before sending; a null input serializes as
                // JSON null and also gives a null key.
                var req = new HttpRequestMessage(HttpMethod.Post, "api/ordenproduccionhib/guardar-atomico")
                {
                    Content = JsonContent.Create(input)
                };
                IdempotencyKeyHelper.Apply(req, input?.IdempotencyKey);
                // Sent through the client returned by HttpFactory.GuardadoPara for _http, not
                // through _http directly.
                resp = await HttpFactory.GuardadoPara(_http).SendAsync(req)
                    .ConfigureAwait(false);
                // Awaited inside the try so the body is read before the finally block disposes the
                // response.
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HttpRequestException covers failures to reach or talk to the server; no response
                // exists here, so resp is still null.
                return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient reports its timeout as a TaskCanceledException, which is why this
                // case gets its own http_timeout code.
                return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                // Catch-all so no exception leaves this method; a caller only needs to check
                // Success and PasoQueFallo.
                return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                // Null when the send itself threw; otherwise disposed only after LeerResult has
                // finished reading the content.
                resp?.Dispose();
            }
        }

        public async Task<OphAtomicoResultDto> RegistrarRequisicion(int codempresa, int ordenid, OphRequisicionInputDto req)
        {
            HttpResponseMessage resp = null;
            try
            {
                // Both identifiers travel in the query string; only the requisition data goes in
                // the JSON body.
                var url = $"api/ordenproduccionhib/requisicion?codempresa={codempresa}&ordenid={ordenid}";
                // A null req is replaced by an empty DTO, so the server receives a JSON object
                // rather than null.
                resp = await _http.PostAsJsonAsync(url, req ?? new OphRequisicionInputDto())
                    .ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        public async Task<OphAtomicoResultDto> RegistrarHoras(int codempresa, int ordenid, OphHorasInputDto horas)
        {
            HttpResponseMessage resp = null;
            try
            {
                // Same query-string scheme as RegistrarRequisicion, with the hours data as the
                // JSON body.
                var url = $"api/ordenproduccionhib/horas?codempresa={codempresa}&ordenid={ordenid}";
                // A null horas is sent as an empty OphHorasInputDto object.
                resp = await _http.PostAsJsonAsync(url, horas ?? new OphHorasInputDto())
                    .ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// A null list is sent as an empty JSON array; error handling and result reading come from
        /// PostAccionConBody.
        /// </summary>
        public Task<OphAtomicoResultDto> GuardarPersonal(int codempresa, int ordenid, List<OphPersonalInputDto> personal) =>
            PostAccionConBody($"api/ordenproduccionhib/personal?codempresa={codempresa}&ordenid={ordenid}",
                              personal ?? new List<OphPersonalInputDto>(), "personal");

        /// <summary>
        /// Routed through PostAccionConBody with the default _http client; a null horas becomes an
        /// empty object.
        /// </summary>
        public Task<OphAtomicoResultDto> RegistrarHorasCif(int codempresa, int ordenid, OphHorasCifInputDto horas) =>
            PostAccionConBody($"api/ordenproduccionhib/horas-cif?codempresa={codempresa}&ordenid={ordenid}",
                              horas ?? new OphHorasCifInputDto(), "horas-cif");

        public async Task<OphAtomicoResultDto> RegistrarDrivers(int codempresa, int ordenid, List<OphDriverInputDto> drivers)
        {
            HttpResponseMessage resp = null;
            try
            {
                // Drivers are posted as a JSON array; the error handling is written out here
                // rather than using PostAccionConBody.
                var url = $"api/ordenproduccionhib/drivers?codempresa={codempresa}&ordenid={ordenid}";
                resp = await _http.PostAsJsonAsync(url, drivers ?? new List<OphDriverInputDto>())
                    .ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// Unlike most body-carrying helper calls, this one passes the HttpFactory.GuardadoPara
        /// client, which PostAccionConBody then uses in place of _http.
        /// </summary>
        public Task<OphAtomicoResultDto> AnularRequisicion(int codempresa, int requisicionid, OphReversoInputDto reverso) =>
            PostAccionConBody($"api/ordenproduccionhib/requisicion-anular?codempresa={codempresa}&requisicionid={requisicionid}",
                              reverso ?? new OphReversoInputDto(), "requisicion-anular", HttpFactory.GuardadoPara(_http));

        /// <summary>
        /// Also sent through the HttpFactory.GuardadoPara client; the record is identified by
        /// registroid rather than ordenid.
        /// </summary>
        public Task<OphAtomicoResultDto> AnularHoras(int codempresa, int registroid, OphReversoInputDto reverso) =>
            PostAccionConBody($"api/ordenproduccionhib/horas-anular?codempresa={codempresa}&registroid={registroid}",
                              reverso ?? new OphReversoInputDto(), "horas-anular", HttpFactory.GuardadoPara(_http));

        /// <summary>
        /// registroid is a long here, unlike the int in AnularHoras, and this call goes through the
        /// default _http client.
        /// </summary>
        public Task<OphAtomicoResultDto> AnularHorasCif(int codempresa, long registroid, OphReversoInputDto reverso) =>
            PostAccionConBody($"api/ordenproduccionhib/horas-cif-anular?codempresa={codempresa}&registroid={registroid}",
                              reverso ?? new OphReversoInputDto(), "horas-cif-anular");

        /// <summary>
        /// Closes an order with no request body: every value travels in the query string and the
        /// request goes through HttpFactory.LongInstance.
        /// </summary>
        public Task<OphAtomicoResultDto> Cerrar(int codempresa, int ordenid, decimal cantidadproducida, DateTime? fechacosto = null)
        {
            // When fechacosto is null the parameter is omitted entirely; otherwise it is formatted
            // as yyyy-MM-dd with the invariant culture, giving for instance &fechacosto=2024-03-05
            // regardless of the machine's culture.
            var fcParam = fechacosto.HasValue
                ? $"&fechacosto={Uri.EscapeDataString(fechacosto.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}"
                : "";
            // The quantity uses the invariant culture, so 1234.5m becomes 1234.5 even where the
            // local culture would write 1234,5.
            return PostAccion($"api/ordenproduccionhib/cerrar?codempresa={codempresa}&ordenid={ordenid}" +
                              $"&cantidadproducida={cantidadproducida.ToString(CultureInfo.InvariantCulture)}{fcParam}", "cerrar", HttpFactory.LongInstance);
        }

        /// <summary>
        /// No body; like Cerrar it is sent through HttpFactory.LongInstance rather than _http.
        /// </summary>
        public Task<OphAtomicoResultDto> Contabilizar(int codempresa, int ordenid) =>
            PostAccion($"api/ordenproduccionhib/contabilizar?codempresa={codempresa}&ordenid={ordenid}", "contabilizar", HttpFactory.LongInstance);

        /// <summary>
        /// No body and sent through the default _http client.
        /// </summary>
        public Task<OphAtomicoResultDto> Anular(int codempresa, int ordenid) =>
            PostAccion($"api/ordenproduccionhib/anular?codempresa={codempresa}&ordenid={ordenid}", "anular");

        /// <summary>
        /// A null input is sent as an empty OphAtenderAlertaInputDto.
        /// </summary>
        public Task<OphAtomicoResultDto> AtenderAlerta(int codempresa, int alertaid, OphAtenderAlertaInputDto input) =>
            PostAccionConBody($"api/ordenproduccionhib/atender-alerta?codempresa={codempresa}&alertaid={alertaid}",
                              input ?? new OphAtenderAlertaInputDto(), "atender-alerta");

        // ---------- helpers ----------
        /// <summary>
        /// Serializa <paramref name="body"/> con System.Text.Json, envía POST y usa el mismo
        /// LeerResult defensivo del resto del cliente.
        /// </summary>
        private async Task<OphAtomicoResultDto> PostAccionConBody<T>(string url, T body, string paso, HttpClient http = null)
        {
            // Declared outside the try so that the finally block can dispose it.
            HttpResponseMessage resp = null;
            try
            {
                // An explicit http argument takes priority; when none is given the instance's
                // _http is used.
                resp = await (http ?? _http).PostAsJsonAsync(url, body).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) { return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" }; }
            catch (TaskCanceledException ex) { return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" }; }
            catch (Exception ex) { return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" }; }
            finally { resp?.Dispose(); }
        }

        /// <summary>
        /// Body-less POST variant: all parameters must already be in url.
        /// </summary>
        private async Task<OphAtomicoResultDto> PostAccion(string url, string paso, HttpClient http = null)
        {
            HttpResponseMessage resp = null;
            try
            {
                // Null content sends the POST with no body.
                resp = await (http ?? _http).PostAsync(url, null).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) { return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" }; }
            catch (TaskCanceledException ex) { return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" }; }
            catch (Exception ex) { return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" }; }
            finally { resp?.Dispose(); }
        }

        /// <summary>
        /// Lee el OphAtomicoResultDto de la respuesta. Si el cuerpo no es JSON siquiera,
        /// se fabrica el resultado.
        /// </summary>
        private static async Task<OphAtomicoResultDto> LeerResult(HttpResponseMessage resp)
        {
            // Stays null if deserialization throws or the body is the JSON literal null; both
            // cases lead to the fabricated result below.
            OphAtomicoResultDto result = null;
            try
            {
                // The HTTP status code is not checked before reading, so an error status whose
                // body is a valid result JSON is returned exactly as the server sent it.
                result = await resp.Content
                    .ReadFromJsonAsync<OphAtomicoResultDto>()
                    .ConfigureAwait(false);
            }
            catch { /* el cuerpo no es JSON del OphAtomicoResultDto — se fabrica abajo */ }
            // Any result the server sent, successful or not, is passed through unchanged.
            if (result != null) return result;
            // Example: a 502 with an HTML body fails deserialization and yields Error "HTTP 502:
            // Bad Gateway"; when ReasonPhrase is null the text after the code is respuesta sin
            // cuerpo.
            return new OphAtomicoResultDto
            {
                Success = false,
                Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                PasoQueFallo = "http_response_sin_body",
            };
        }

        /// <summary>
        /// Follows the same pattern as RegistrarRequisicion, with an empty
        /// OphConsumirPendienteInputDto sent in place of a null input.
        /// </summary>
        public async Task<OphAtomicoResultDto> ConsumirPendiente(int codempresa, int ordenid, OphConsumirPendienteInputDto input)
        {
            HttpResponseMessage resp = null;
            try
            {
                var url = $"api/ordenproduccionhib/consumir-pendiente?codempresa={codempresa}&ordenid={ordenid}";
                resp = await _http.PostAsJsonAsync(url, input ?? new OphConsumirPendienteInputDto())
                    .ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error de red: " + ex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Timeout: " + ex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                return new OphAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }
        /// <summary>
        /// Unlike the POST methods, the GET readers do not catch exceptions: network failures,
        /// timeouts and non-success statuses other than 404 and 400 reach the caller.
        /// </summary>
        public async Task<List<OphMaterialRequeridoDto>> ObtenerMaterialesRequeridos(int codempresa, int ordenid)
        {
            // The identifiers are path segments here, not query parameters.
            var resp = await _http.GetAsync($"api/ordenproduccionhib/materiales-requeridos/{codempresa}/{ordenid}")
                .ConfigureAwait(false);
            // 404 and 400 both count as nothing found and give an empty list, so the caller cannot
            // tell a missing order from a rejected request.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphMaterialRequeridoDto>();
            // Throws HttpRequestException for any other non-2xx status.
            resp.EnsureSuccessStatusCode();
            // A body of JSON null also becomes an empty list, so the method never returns null.
            return await resp.Content.ReadFromJsonAsync<List<OphMaterialRequeridoDto>>().ConfigureAwait(false)
                   ?? new List<OphMaterialRequeridoDto>();
        }

        public async Task<OphVistaPreviaMaterialesDto> VistaPreviaMateriales(
            int codempresa, string codarticulo, decimal cantidad, string codalmacen)
        {
            // Free-text values are escaped so that characters such as & or spaces cannot break the
            // query; a null code is sent as an empty value, for example codarticulo=.
            var url = $"api/ordenproduccionhib/vista-previa-materiales?codempresa={codempresa}" +
                      "&codarticulo=" + Uri.EscapeDataString(codarticulo ?? "") +
                      "&cantidad=" + cantidad.ToString(CultureInfo.InvariantCulture) +
                      "&codalmacen=" + Uri.EscapeDataString(codalmacen ?? "");
            // Sent through the default _http client.
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new OphVistaPreviaMaterialesDto();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OphVistaPreviaMaterialesDto>().ConfigureAwait(false)
                   ?? new OphVistaPreviaMaterialesDto();
        }

        /// <summary>
        /// Returns the server's rate as a decimal; 404 and 400 both give 0m, the same value as a
        /// real zero rate.
        /// </summary>
        public async Task<decimal> ObtenerTarifaHora(int codempresa, string codempleado)
        {
            // codempleado is escaped and a null becomes an empty value.
            var resp = await _http.GetAsync(
                $"api/ordenproduccionhib/tarifa-hora?codempresa={codempresa}&codempleado={Uri.EscapeDataString(codempleado ?? "")}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return 0m;
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON number; any other content throws out of this method.
            return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false);
        }

        /// <summary>
        /// Lists orders for one company; 404 and 400 give an empty list.
        /// </summary>
        public async Task<List<OphFilaDto>> ObtenerTodos(int codempresa)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphFilaDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphFilaDto>>().ConfigureAwait(false) ?? new List<OphFilaDto>();
        }

        /// <summary>
        /// Unlike the list readers, this returns null both for 404 and 400 and for a JSON null
        /// body, so callers must check for null.
        /// </summary>
        public async Task<OphFilaDto> ObtenerPorCodigo(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/obtener/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<OphFilaDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same path-segment and empty-list pattern as ObtenerMaterialesRequeridos.
        /// </summary>
        public async Task<List<OphRequisicionDto>> ObtenerRequisiciones(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/requisiciones/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphRequisicionDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphRequisicionDto>>().ConfigureAwait(false) ?? new List<OphRequisicionDto>();
        }

        /// <summary>
        /// Same path-segment and empty-list pattern as ObtenerMaterialesRequeridos.
        /// </summary>
        public async Task<List<OphHorasDto>> ObtenerHoras(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/horas/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphHorasDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphHorasDto>>().ConfigureAwait(false) ?? new List<OphHorasDto>();
        }

        /// <summary>
        /// Same path-segment and empty-list pattern as ObtenerMaterialesRequeridos.
        /// </summary>
        public async Task<List<OphPersonalDto>> ObtenerPersonal(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/personal/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphPersonalDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphPersonalDto>>().ConfigureAwait(false) ?? new List<OphPersonalDto>();
        }

        /// <summary>
        /// Same path-segment and empty-list pattern as ObtenerMaterialesRequeridos.
        /// </summary>
        public async Task<List<OphHorasCifDto>> ObtenerHorasCif(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/horas-cif/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphHorasCifDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphHorasCifDto>>().ConfigureAwait(false) ?? new List<OphHorasCifDto>();
        }

        /// <summary>
        /// Same path-segment and empty-list pattern as ObtenerMaterialesRequeridos.
        /// </summary>
        public async Task<List<OphDriverDto>> ObtenerDrivers(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/drivers/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphDriverDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphDriverDto>>().ConfigureAwait(false) ?? new List<OphDriverDto>();
        }

        /// <summary>
        /// Same path-segment and empty-list pattern as ObtenerMaterialesRequeridos.
        /// </summary>
        public async Task<List<OphAlertaDto>> ObtenerAlertas(int codempresa, int ordenid)
        {
            var resp = await _http.GetAsync($"api/ordenproduccionhib/alertas/{codempresa}/{ordenid}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphAlertaDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphAlertaDto>>().ConfigureAwait(false) ?? new List<OphAlertaDto>();
        }

        /// <summary>
        /// Reads alerts by company rather than by order.
        /// </summary>
        public async Task<List<OphAlertaDto>> ObtenerAlertasPendientes(int codempresa, bool soloNoAtendidas)
        {
            // The flag is written as lowercase true or false by hand, since bool.ToString would
            // give True or False.
            var url = $"api/ordenproduccionhib/alertas-pendientes?codempresa={codempresa}&soloNoAtendidas={(soloNoAtendidas ? "true" : "false")}";
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphAlertaDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphAlertaDto>>().ConfigureAwait(false) ?? new List<OphAlertaDto>();
        }

        /// <summary>
        /// Returns contribution margins for a date range.
        /// </summary>
        public async Task<List<OphMargenContribucionDto>> ObtenerMargenContribucion(int codempresa, DateTime desde, DateTime hasta)
        {
            // Both dates are sent as yyyy-MM-dd in the invariant culture, and their time-of-day
            // part is dropped.
            var url = $"api/ordenproduccionhib/margen-contribucion?codempresa={codempresa}" +
                      $"&desde={desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}" +
                      $"&hasta={hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
            // Uses HttpFactory.LongInstance instead of _http, so a client passed to the
            // constructor is not used for this call.
            var resp = await HttpFactory.LongInstance.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<OphMargenContribucionDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<OphMargenContribucionDto>>().ConfigureAwait(false)
                   ?? new List<OphMargenContribucionDto>();
        }
    }
}
