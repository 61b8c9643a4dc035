/*
 * Implements IGrupoService over HTTP by calling api/grupo endpoints and reading JSON replies.
 * String query values are null-coalesced to "" and passed through Uri.EscapeDataString, while
 * integers are placed in the URL as they are. Every method except GuardarAtomico calls
 * EnsureSuccessStatusCode, so an error status throws HttpRequestException. Those methods also turn
 * a JSON null body into a default: an empty list, "0", or a blank GrupoDto. ValidarNombre has no
 * such default. GuardarAtomico never throws; it reports every failure as a result with Success
 * false and a code naming the failing step.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class GrupoApiClient : IGrupoService
    {
        /// <summary>
        /// The same client is reused for every call, and this class never disposes it.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Uses the shared HttpFactory.Instance client; the other constructor rejects null with
        /// ArgumentNullException.
        /// </summary>
        public GrupoApiClient() : this(HttpFactory.Instance) { }
        public GrupoApiClient(HttpClient http)
            => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<GrupoDto> Top1(string codgrupo, int codempresa)
        {
            // Escaping keeps reserved characters from breaking the query; for example, codgrupo
            // "A&B" is sent as "A%26B", and a null code is sent as codgrupo=.
            using var resp = await _http.GetAsync($"api/grupo/top1?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null reply becomes a GrupoDto with empty strings and company 0, so callers
            // never receive null from this method.
            return await resp.Content.ReadFromJsonAsync<GrupoDto>().ConfigureAwait(false)
                   ?? new GrupoDto { codgrupo = "", descripcion = "", codempresa = 0 };
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An int result cannot be null, so there is no fallback as the list and string methods
            // have.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<GrupoListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can enumerate the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<GrupoListaDto>>().ConfigureAwait(false)
                   ?? new List<GrupoListaDto>();
        }

        public async Task<List<GrupoCboDto>> CboGrupo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/cbo-grupo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GrupoCboDto>>().ConfigureAwait(false)
                   ?? new List<GrupoCboDto>();
        }

        public async Task<bool> ExisteReg(string codgrupo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/existe?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientos(string codgrupo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/existen-movimientos?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegNombre(string nombre, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/existe-nombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<GrupoValidarNombreDto> ValidarNombre(string nombre, string codgrupo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/validar-nombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // No fallback here, so a JSON null body reaches the caller as null.
            return await resp.Content.ReadFromJsonAsync<GrupoValidarNombreDto>().ConfigureAwait(false);
        }

        public async Task<string> ObtCodigo(string descripcion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/obt-codigo?descripcion={Uri.EscapeDataString(descripcion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var s = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            // A JSON null becomes the string "0" rather than null or an empty string.
            return s ?? "0";
        }

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/grupo/obtener-ult-num?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var s = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            return s ?? "0";
        }

        public async Task Agregar(GrupoDto input)
        {
            // Only the status code is checked; any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/grupo/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(GrupoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/grupo/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codgrupo, int codempresa)
        {
            // The delete is a POST with no body; the key values travel only in the query string.
            using var resp = await _http.PostAsync(
                $"api/grupo/eliminar?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<GrupoListaDto>> Buscar(GrupoBuscarInputDto input)
        {
            // The filter goes in the JSON body rather than the query string, so the strings in it
            // are not URL-escaped.
            using var resp = await _http.PostAsJsonAsync("api/grupo/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GrupoListaDto>>().ConfigureAwait(false)
                   ?? new List<GrupoListaDto>();
        }

        /// <summary>
        /// Guarda el grupo en una sola llamada al Server y devuelve el resultado;
        /// los errores de red, timeout o respuesta se devuelven como resultado fallido.
        /// </summary>
        public async Task<GrupoGuardarAtomicoResultDto> GuardarAtomico(GrupoGuardarAtomicoInputDto input)
        {
            // Declared outside the try so the finally block can dispose the response whichever
            // branch returns.
            HttpResponseMessage? resp = null;
            try
            {
                // The request goes through the client that HttpFactory.GuardadoPara returns for
                // _http. The status is not checked, so an error reply's body is still read as a
                // result.
                resp = await HttpFactory.GuardadoPara(_http)
                    .PostAsJsonAsync("api/grupo/guardar-atomico", input).ConfigureAwait(false);

                GrupoGuardarAtomicoResultDto? result = null;
                // A body that cannot be read as the result type is swallowed here and handled by
                // the synthesized result below.
                try { result = await resp.Content.ReadFromJsonAsync<GrupoGuardarAtomicoResultDto>().ConfigureAwait(false); }
                catch { }

                // For example, a 500 reply with reason "Internal Server Error" and no readable
                // body gives Error "HTTP 500: Internal Server Error" and PasoQueFallo
                // "http_response_sin_body".
                return result ?? new GrupoGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException hre)
            {
                // Connection and send failures end up here and are reported as a network error.
                return new GrupoGuardarAtomicoResultDto
                {
                    Success = false, Error = $"Error de red: {hre.Message}", PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException tce)
            {
                // HttpClient reports its timeouts as TaskCanceledException, so any cancellation is
                // labelled a timeout.
                return new GrupoGuardarAtomicoResultDto
                {
                    Success = false, Error = $"Timeout: {tce.Message}", PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                // Any other exception is turned into a failed result too, so callers only need to
                // check Success.
                return new GrupoGuardarAtomicoResultDto
                {
                    Success = false, Error = $"Error inesperado: {ex.Message}", PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                // Runs on every path, including the early returns from the catch blocks.
                resp?.Dispose();
            }
        }
    }
}
