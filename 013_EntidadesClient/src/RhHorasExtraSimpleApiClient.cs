/*
 * Wraps the horas-extra-simple HTTP endpoints behind IRhHorasExtraSimpleService. Reads go out as
 * GET requests. Each write (preview, saving rules, processing) is built by NuevaEscritura as a
 * JSON POST, passed through IdempotencyKeyHelper.Apply, and sent with SendAsync. Every method
 * throws on a non-success status. Where a body is read, a JSON null is replaced with an empty list
 * or DTO, so callers never receive null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Cliente API para horas extra simple.</summary>
    public class RhHorasExtraSimpleApiClient : IRhHorasExtraSimpleService
    {
        /// <summary>
        /// Every path used below is relative, so this client needs a BaseAddress for the requests
        /// to resolve.
        /// </summary>
        private readonly HttpClient _http;

        public RhHorasExtraSimpleApiClient(HttpClient http = null)
        {
            // When no client is passed, HttpFactory.LongInstance is used instead of failing.
            _http = http ?? HttpFactory.LongInstance;
        }

        public async Task<List<RhHorasExtraSimplePreviewDto>> ObtenerPreviewAsync(RhHorasExtraSimplePreviewInputDto input)
        {
            // A null input is replaced by an empty DTO, so the POST body is still a JSON object.
            // The request message and the response are both disposed when the block ends.
            using (var msg = NuevaEscritura("api/rh-horas-extra-simple/preview", input ?? new RhHorasExtraSimplePreviewInputDto()))
            using (var response = await _http.SendAsync(msg).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // A body of literal JSON null deserializes to null, and the ?? turns that into an
                // empty list.
                return await response.Content.ReadFromJsonAsync<List<RhHorasExtraSimplePreviewDto>>().ConfigureAwait(false)
                       ?? new List<RhHorasExtraSimplePreviewDto>();
            }
        }

        public async Task<List<RhReglaHoraExtraSimpleAreaDto>> ObtenerReglasAsync(int codempresa)
        {
            // codempresa goes into the query string as-is; for example, 7 gives
            // reglas?codempresa=7.
            using (var response = await _http.GetAsync(
                $"api/rh-horas-extra-simple/reglas?codempresa={codempresa}").ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<List<RhReglaHoraExtraSimpleAreaDto>>().ConfigureAwait(false)
                       ?? new List<RhReglaHoraExtraSimpleAreaDto>();
            }
        }

        public async Task GuardarReglasAsync(RhReglaHoraExtraSimpleGuardarInputDto input)
        {
            // No body is read, so success rests only on the status check, which throws
            // HttpRequestException on any non-2xx reply.
            using (var msg = NuevaEscritura("api/rh-horas-extra-simple/reglas", input ?? new RhReglaHoraExtraSimpleGuardarInputDto()))
            using (var response = await _http.SendAsync(msg).ConfigureAwait(false))
                response.EnsureSuccessStatusCode();
        }

        public async Task<RhHorasExtraSimpleProcesarResultDto> ProcesarAsync(RhHorasExtraSimpleProcesarInputDto input)
        {
            using (var msg = NuevaEscritura("api/rh-horas-extra-simple/procesar", input ?? new RhHorasExtraSimpleProcesarInputDto()))
            using (var response = await _http.SendAsync(msg).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<RhHorasExtraSimpleProcesarResultDto>().ConfigureAwait(false)
                       ?? new RhHorasExtraSimpleProcesarResultDto();
            }
        }

        public async Task<RhHorasExtraRolPendienteDto> ObtenerPendienteRolAsync(int codempresa, DateTime fechaCorte)
        {
            // Invariant formatting keeps each date as a four-digit year, month and day joined by
            // dashes, whatever the current culture is. Only the date part is sent, so any time of
            // day on fechaCorte is dropped.
            var url = $"api/rh-horas-extra-simple/pendiente-rol" +
                      FormattableString.Invariant($"?codempresa={codempresa}&fechaCorte={fechaCorte:yyyy-MM-dd}");
            using (var response = await _http.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<RhHorasExtraRolPendienteDto>().ConfigureAwait(false)
                       ?? new RhHorasExtraRolPendienteDto();
            }
        }

        public async Task<GalvefenTablaDto> ObtenerRegistradasAsync(int codempresa, DateTime desde, DateTime hasta)
        {
            var url = $"api/rh-horas-extra-simple/registradas" +
                      FormattableString.Invariant($"?codempresa={codempresa}&desde={desde:yyyy-MM-dd}&hasta={hasta:yyyy-MM-dd}");
            // GetFromJsonAsync throws on a non-success status by itself, so no explicit status
            // check appears here. A null body still becomes an empty table DTO.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false)
                   ?? new GalvefenTablaDto();
        }

        // Escritura POST con clave de idempotencia.
        private static HttpRequestMessage NuevaEscritura<T>(string url, T content)
        {
            // The message is returned undisposed; each caller owns it and disposes it with using
            // after SendAsync.
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = JsonContent.Create(content)
            };
            // Apply runs after Content is set, on every write built here, so the preview, rules
            // and procesar POSTs all go out with it.
            IdempotencyKeyHelper.Apply(request);
            return request;
        }
    }
}
