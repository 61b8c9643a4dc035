/*
 * Implements IRecetaBomService by calling the recipe BOM endpoints under api/recetabom over HTTP.
 * The two commands never throw. Any HttpRequestException, TaskCanceledException or other exception
 * becomes an RbomAtomicoResultDto with Success false and a PasoQueFallo code, and LeerResult turns
 * each response into that same DTO. The three queries work differently: they map 404 and 400 to an
 * empty list or null, and let every other non-success status throw from EnsureSuccessStatusCode.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Adaptador HTTP hacia el API (ruta /api/recetabom/...).
    /// </summary>
    public class RecetaBomApiClient : IRecetaBomService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// A null argument falls back to the shared HttpFactory.Instance, so calling the
        /// constructor with no argument is valid.
        /// </summary>
        public RecetaBomApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<RbomAtomicoResultDto> GuardarRecetaAtomica(RbomAtomicoInputDto input)
        {
            // Declared outside the try so that finally can dispose it. It stays null when the send
            // throws, which is why the Dispose call is null-conditional.
            HttpResponseMessage resp = null;
            try
            {
                var req = new HttpRequestMessage(HttpMethod.Post, "api/recetabom/guardar-atomico")
                { Content = JsonContent.Create(input) };
                // Attaches the input's IdempotencyKey through IdempotencyKeyHelper. When input
                // itself is null, null is passed as the key instead of throwing here.
                IdempotencyKeyHelper.Apply(req, input?.IdempotencyKey);
                // The save is sent through the client returned by HttpFactory.GuardadoPara(_http).
                // PonerActiva below uses _http as given.
                resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException hex)
            {
                return new RbomAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + hex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException tex)
            {
                // HttpClient reports its own timeout as a TaskCanceledException, so this branch is
                // labelled http_timeout.
                return new RbomAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + tex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                // Any other failure ends here as client_unexpected, including errors raised while
                // building the JSON content.
                return new RbomAtomicoResultDto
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

        public async Task<RbomAtomicoResultDto> PonerActiva(int codempresa, int recetaid)
        {
            HttpResponseMessage resp = null;
            try
            {
                resp = await _http.PostAsync($"api/recetabom/poner-activa?codempresa={codempresa}&recetaid={recetaid}", null).ConfigureAwait(false);
                return await LeerResult(resp).ConfigureAwait(false);
            }
            catch (HttpRequestException hex)
            {
                return new RbomAtomicoResultDto { Success = false, Error = "Error de red: " + hex.Message, PasoQueFallo = "network_error" };
            }
            catch (TaskCanceledException tex)
            {
                return new RbomAtomicoResultDto { Success = false, Error = "Timeout: " + tex.Message, PasoQueFallo = "http_timeout" };
            }
            catch (Exception ex)
            {
                return new RbomAtomicoResultDto { Success = false, Error = "Error inesperado: " + ex.Message, PasoQueFallo = "client_unexpected" };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        /// <summary>
        /// The status code is not checked first, so any body that deserializes to a non-null DTO is
        /// returned unchanged, even on an error status. A failure DTO is built only when the body
        /// is not JSON, is empty or is the literal null. For example, a 502 with an HTML page
        /// yields "HTTP 502: Bad Gateway" when the server sends that reason phrase.
        /// </summary>
        private static async Task<RbomAtomicoResultDto> LeerResult(HttpResponseMessage resp)
        {
            RbomAtomicoResultDto result = null;
            try { result = await resp.Content.ReadFromJsonAsync<RbomAtomicoResultDto>().ConfigureAwait(false); }
            catch { /* body no JSON (ej. 200 vacío) */ }
            if (result != null) return result;
            return new RbomAtomicoResultDto
            {
                Success = false,
                Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                PasoQueFallo = "http_response_sin_body"
            };
        }

        public async Task<List<RbomFilaDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/recetabom/obtener-todos?codempresa={codempresa}").ConfigureAwait(false))
            {
                // A 404 or 400 means no rows and returns an empty list. Any other non-success
                // status throws HttpRequestException to the caller, unlike the commands above.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<RbomFilaDto>();
                resp.EnsureSuccessStatusCode();
                // A JSON null body also becomes an empty list, so this method never returns null.
                return await resp.Content.ReadFromJsonAsync<List<RbomFilaDto>>().ConfigureAwait(false) ?? new List<RbomFilaDto>();
            }
        }

        public async Task<RbomFilaDto> ObtenerPorCodigo(int codempresa, int recetaid)
        {
            using (var resp = await _http.GetAsync($"api/recetabom/obtener/{codempresa}/{recetaid}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null; // sin fila → null
                resp.EnsureSuccessStatusCode();
                // This can still return null when the body is the JSON literal null.
                return await resp.Content.ReadFromJsonAsync<RbomFilaDto>().ConfigureAwait(false);
            }
        }

        public async Task<List<RbomDetalleDto>> ObtenerDetalle(int codempresa, int recetaid)
        {
            using (var resp = await _http.GetAsync($"api/recetabom/detalle/{codempresa}/{recetaid}").ConfigureAwait(false))
            {
                // Follows the same rules as ObtenerTodos: 404, 400 or a null body give an empty
                // list, and other error statuses throw.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<RbomDetalleDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<RbomDetalleDto>>().ConfigureAwait(false) ?? new List<RbomDetalleDto>();
            }
        }
    }
}
