/*
 * Client for the second order API, where every write returns an Op2AtomicoResultDto instead of
 * throwing. Each write wraps its call in try/catch and turns network errors, timeouts and any
 * other exception into a failed result tagged with a PasoQueFallo code. Responses, successful or
 * not, go to LeerResult, which returns the body's DTO if one can be read and otherwise builds a
 * failure from the HTTP status. Reads behave differently: they map 404 and 400 to an empty list or
 * null, and throw on any other failure. Every method disposes its response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación de IOrdenProduccion2Service que llama a la API
    /// /api/ordenproduccion2/.
    /// </summary>
    public class OrdenProduccion2ApiClient : IOrdenProduccion2Service
    {
        /// <summary>
        /// Used by every call except Contabilizar, which may get a different client from
        /// HttpFactory.GuardadoPara.
        /// </summary>
        private readonly HttpClient _http;

        public OrdenProduccion2ApiClient(HttpClient http = null)
        {
            // A null argument (the default) falls back to the shared HttpFactory.Instance.
            _http = http ?? HttpFactory.Instance;
        }

        /// <summary>
        /// Persiste una OP completa de forma atómica en el backend.
        /// Devuelve Op2AtomicoResultDto con éxito/error sin lanzar excepciones.
        /// </summary>
        public async Task<Op2AtomicoResultDto> GuardarOrdenAtomica(Op2AtomicoInputDto input)
        {
            // Declared outside the try so finally can dispose it; it stays null if sending throws,
            // and the null-conditional in finally handles that.
            HttpResponseMessage resp = null;
            try
            {
                // Builds the request by hand instead of using PostAsJsonAsync so that a header can
                // be attached before sending.
                var httpReq = new HttpRequestMessage(HttpMethod.Post,
                    "api/ordenproduccion2/guardar-atomico")
                {
                    Content = JsonContent.Create(input)
                };
                // With a null input the key passed is null rather than the call throwing;
                // JsonContent.Create then serializes the body as JSON null.
                IdempotencyKeyHelper.Apply(httpReq, input?.IdempotencyKey);
                resp = await _http.SendAsync(httpReq).ConfigureAwait(false);
                // No status check comes first: LeerResult returns the server's DTO even for error
                // statuses, so server-side failure details reach the caller.
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Transport failures such as a refused connection or DNS error become a result;
                // the order of the catches matters because the general Exception handler comes
                // last.
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient reports a timeout as TaskCanceledException, so every cancellation,
                // not just a timeout, is labelled http_timeout.
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                // Catch-all so that even unexpected client-side errors reach the caller as a
                // result and are never thrown.
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                // Runs after LeerResult has finished reading the body, because the awaited return
                // completes before finally.
                resp?.Dispose();
            }
        }

        // ── Estado ─────────────

        public Task<Op2AtomicoResultDto> Liberar(int codempresa, int codorden)
        {
            // Each state change is a POST with no body; all handling of errors and results comes
            // from PostAccion.
            return PostAccion($"api/ordenproduccion2/liberar?codempresa={codempresa}&codorden={codorden}", "liberar");
        }

        public Task<Op2AtomicoResultDto> Cerrar(int codempresa, int codorden)
        {
            return PostAccion($"api/ordenproduccion2/cerrar?codempresa={codempresa}&codorden={codorden}", "cerrar");
        }

        /// <summary>
        /// Contabilizar usa el cliente que entrega HttpFactory.GuardadoPara;
        /// es la única acción que no usa el cliente estándar.
        /// </summary>
        public Task<Op2AtomicoResultDto> Contabilizar(int codempresa, int codorden)
        {
            // The client from GuardadoPara is passed as the override; PostAccion uses it instead
            // of _http.
            return PostAccion(
                $"api/ordenproduccion2/contabilizar?codempresa={codempresa}&codorden={codorden}",
                "contabilizar",
                HttpFactory.GuardadoPara(_http));
        }

        public Task<Op2AtomicoResultDto> Anular(int codempresa, int codorden)
        {
            return PostAccion($"api/ordenproduccion2/anular?codempresa={codempresa}&codorden={codorden}", "anular");
        }

        // ── Producto terminado OP ──

        /// <summary>
        /// Recepciona la OP con la cantidad total indicada.
        /// </summary>
        public Task<Op2AtomicoResultDto> Recepcionar(int codempresa, int codorden, decimal cantidadtotal)
        {
            // Invariant formatting always uses a period, so 1234.5 is sent as "1234.5" and not
            // "1234,5" under a comma-decimal culture.
            return PostAccion(
                $"api/ordenproduccion2/recepcionar?codempresa={codempresa}&codorden={codorden}&cantidadtotal={cantidadtotal.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                "recepcionar");
        }

        // ── Producción diaria ──

        public async Task<Op2AtomicoResultDto> RegistrarConsumo(int codempresa, int codorden,
            List<Op2ConsumoMaterialDto> lineas)
        {
            // Same shape as GuardarOrdenAtomica but without an idempotency header.
            HttpResponseMessage resp = null;
            try
            {
                var url = $"api/ordenproduccion2/consumo?codempresa={codempresa}&codorden={codorden}";
                // A null list is sent as an empty JSON array ([]), never as null.
                resp = await _http.PostAsJsonAsync(url,
                    lineas ?? new List<Op2ConsumoMaterialDto>()).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        public async Task<Op2AtomicoResultDto> RegistrarManoObraCif(int codempresa, int codorden,
            List<Op2ModRealDto> mod, List<Op2CifRealDto> cif)
        {
            HttpResponseMessage resp = null;
            try
            {
                var url = $"api/ordenproduccion2/manoobra-cif?codempresa={codempresa}&codorden={codorden}";
                // Both lists travel in one body; either one left null becomes an empty list, so
                // the server always receives both arrays.
                var body = new Op2ManoObraCifInputDto
                {
                    Mod = mod ?? new List<Op2ModRealDto>(),
                    Cif = cif ?? new List<Op2CifRealDto>()
                };
                // Keys go in the query string while the lists go in the body.
                resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// Emite una acción simple (POST sin body) y devuelve su resultado.
        /// </summary>
        private async Task<Op2AtomicoResultDto> PostAccion(string url, string paso, HttpClient http = null)
        {
            // Shared by every bodyless action; the optional client overrides _http for one call
            // without changing the field.
            HttpResponseMessage resp = null;
            try
            {
                // The POST has null content, so all arguments must already be in the URL.
                resp = await (http ?? _http).PostAsync(url, null).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                return new Op2AtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// Turns any response into a result without looking at the status code. For example, 200
        /// with a valid DTO returns that DTO, and 500 whose body is any JSON object also returns
        /// it, with its fields deserialized. 500 with an empty body makes deserialization throw,
        /// which is caught, giving "HTTP 500: Internal Server Error". A body of JSON null also
        /// falls to that fallback.
        /// </summary>
        private static async Task<Op2AtomicoResultDto> LeerResult(HttpResponseMessage resp)
        {
            Op2AtomicoResultDto result = null;
            try
            {
                // Any read or parse exception is swallowed on purpose, so a non-JSON error page
                // turns into a failure result instead of escaping to the caller.
                result = await resp.Content.ReadFromJsonAsync<Op2AtomicoResultDto>().ConfigureAwait(false);
            }
            catch
            {
                // Cuerpo no deserializable → cae al fallback abajo.
            }

            // A non-null DTO is trusted as is, including its own Success value.
            if (result != null) return result;

            // The status code and reason phrase are the only details left; if there is no reason
            // phrase, the text "respuesta sin cuerpo" is used.
            return new Op2AtomicoResultDto
            {
                Success = false,
                Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                PasoQueFallo = "http_response_sin_body"
            };
        }

        // =============================================================
        //  Bloque: LECTURAS
        //  Métodos GET bajo /api/ordenproduccion2/.
        // =============================================================

        public async Task<List<Op2FilaDto>> ObtenerTodos(int codempresa)
        {
            // The using block disposes the response once the list has been read.
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/obtener-todos?codempresa={codempresa}").ConfigureAwait(false))
            {
                // Both 404 and 400 give an empty list, so callers cannot tell "no orders" from a
                // rejected request; any other error status throws on the next line.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2FilaDto>();
                resp.EnsureSuccessStatusCode();
                // A JSON null body also becomes an empty list, so this method never returns null.
                return await resp.Content.ReadFromJsonAsync<List<Op2FilaDto>>().ConfigureAwait(false) ?? new List<Op2FilaDto>();
            }
        }

        public async Task<Op2FilaDto> ObtenerPorCodigo(int codempresa, int codorden)
        {
            // The keys go in the path here, not the query string as in ObtenerTodos.
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/obtener/{codempresa}/{codorden}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                // Unlike the list reads, this can return null, both for 404 or 400 and for a JSON
                // null body.
                return await resp.Content.ReadFromJsonAsync<Op2FilaDto>().ConfigureAwait(false);
            }
        }

        public async Task<List<Op2MaterialDto>> ObtenerMateriales(int codempresa, int codorden)
        {
            // The detail reads from here on all follow one pattern: 404 or 400 or a null body
            // gives an empty list, and any other error throws.
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/materiales/{codempresa}/{codorden}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2MaterialDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<Op2MaterialDto>>().ConfigureAwait(false) ?? new List<Op2MaterialDto>();
            }
        }

        public async Task<List<Op2ModDto>> ObtenerMOD(int codempresa, int codorden)
        {
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/mod/{codempresa}/{codorden}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2ModDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<Op2ModDto>>().ConfigureAwait(false) ?? new List<Op2ModDto>();
            }
        }

        public async Task<List<Op2CifDto>> ObtenerCIF(int codempresa, int codorden)
        {
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/cif/{codempresa}/{codorden}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2CifDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<Op2CifDto>>().ConfigureAwait(false) ?? new List<Op2CifDto>();
            }
        }

        public async Task<List<Op2EntradaDto>> ObtenerEntradas(int codempresa, int codorden)
        {
            // The path carries both keys, as in the other detail reads.
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/entradas/{codempresa}/{codorden}")
                .ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2EntradaDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<Op2EntradaDto>>().ConfigureAwait(false) ?? new List<Op2EntradaDto>();
            }
        }

        public async Task<List<Op2VarianzaDto>> ObtenerVarianzas(int codempresa, int codorden)
        {
            using (var resp = await _http.GetAsync($"api/ordenproduccion2/varianzas/{codempresa}/{codorden}")
                .ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2VarianzaDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<Op2VarianzaDto>>().ConfigureAwait(false) ?? new List<Op2VarianzaDto>();
            }
        }

        /// <summary>
        /// Varianzas de las OPs en el rango [desde,hasta]
        /// (endpoint /api/ordenproduccion2/varianzas-periodo).
        /// </summary>
        public async Task<List<Op2VarianzaPeriodoDto>> ObtenerVarianzasPeriodo(int codempresa, DateTime desde, DateTime hasta)
        {
            // Only the date is sent, in invariant yyyy-MM-dd form, so the time of day on desde and
            // hasta is dropped before the server sees the range.
            var d0 = desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var d1 = hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using (var resp = await _http.GetAsync(
                $"api/ordenproduccion2/varianzas-periodo?codempresa={codempresa}&desde={d0}&hasta={d1}")
                .ConfigureAwait(false))
            {
                // An empty range or one the server rejects gives an empty list rather than an
                // error.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<Op2VarianzaPeriodoDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<Op2VarianzaPeriodoDto>>().ConfigureAwait(false) ?? new List<Op2VarianzaPeriodoDto>();
            }
        }
    }
}
