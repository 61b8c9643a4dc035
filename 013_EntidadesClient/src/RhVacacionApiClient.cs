/*
 * Wraps the api/rh-vacaciones endpoints behind IRhVacacionService. Balance and list reads go
 * straight through GetFromJsonAsync, and list results are never returned as null. Each state
 * transition posts through PostAtomicoAsync, which fixes one idempotency key per call and resends
 * once after an HTTP failure. Aplicar and Reversar pass the client returned by
 * HttpFactory.GuardadoPara in place of the default one. Opening registration skips that helper and
 * goes through the instance's DurableHttpPostClient, also on the GuardadoPara client.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para api/rh-vacaciones. Las operaciones atómicas de transición (crear, solicitar, aprobar,
    /// rechazar, aplicar, anular, reversar) incluyen Idempotency-Key estable entre reintentos de cada llamada.
    /// </summary>
    public sealed class RhVacacionApiClient : IRhVacacionService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// One durable post channel per instance, used only by RegistrarAperturaAsync.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();

        /// <summary>
        /// A null argument falls back to the shared HttpFactory.Instance client, so the
        /// parameterless form reuses that client.
        /// </summary>
        public RhVacacionApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<RhVacacionSaldoDto> ObtenerSaldoAsync(int codempresa, string codempleado)
        {
            // GetFromJsonAsync throws on a non-success status. A JSON null body yields null here,
            // because this result is not coalesced. A null codempleado is sent as an empty value.
            return await _http.GetFromJsonAsync<RhVacacionSaldoDto>(
                $"api/rh-vacaciones/saldo?codempresa={codempresa}&codempleado=" + Uri.EscapeDataString(codempleado ?? string.Empty))
                .ConfigureAwait(false);
        }

        public async Task<IReadOnlyList<RhVacacionSolicitudDto>> ListarSolicitudesAsync(int codempresa, string codempleado, string estado)
        {
            // Both filters are escaped, and a null becomes an empty parameter; for example, estado
            // null produces "...&estado=". A null body becomes an empty list.
            return await _http.GetFromJsonAsync<List<RhVacacionSolicitudDto>>(
                $"api/rh-vacaciones/solicitudes?codempresa={codempresa}&codempleado=" + Uri.EscapeDataString(codempleado ?? string.Empty)
                + "&estado=" + Uri.EscapeDataString(estado ?? string.Empty)).ConfigureAwait(false) ?? new List<RhVacacionSolicitudDto>();
        }

        public async Task<IReadOnlyList<RhVacacionMovimientoDto>> ListarMovimientosAsync(int codempresa, string codempleado)
        {
            return await _http.GetFromJsonAsync<List<RhVacacionMovimientoDto>>(
                $"api/rh-vacaciones/movimientos?codempresa={codempresa}&codempleado=" + Uri.EscapeDataString(codempleado ?? string.Empty))
                .ConfigureAwait(false) ?? new List<RhVacacionMovimientoDto>();
        }

        /// <summary>
        /// Create and the three transitions after it post on the instance's default client.
        /// </summary>
        public Task<RhVacacionSolicitudDto> CrearSolicitudAsync(RhVacacionSolicitudCrearInputDto input) => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/crear-atomico", input);
        public Task<RhVacacionSolicitudDto> SolicitarAsync(RhVacacionTransicionInputDto input) => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/solicitar-atomico", input);
        public Task<RhVacacionSolicitudDto> AprobarAsync(RhVacacionTransicionInputDto input) => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/aprobar-atomico", input);
        public Task<RhVacacionSolicitudDto> RechazarAsync(RhVacacionTransicionInputDto input) => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/rechazar-atomico", input);

        // Aplicar y Reversar mueven saldo: se envían por el cliente de guardado.
        public Task<RhVacacionSolicitudDto> AplicarAsync(RhVacacionTransicionInputDto input)
            => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/aplicar-atomico", input, http: HttpFactory.GuardadoPara(_http));

        public Task<RhVacacionSolicitudDto> AnularAsync(RhVacacionTransicionInputDto input) => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/anular-atomico", input);
        public Task<RhVacacionSolicitudDto> ReversarAsync(RhVacacionTransicionInputDto input)
            => PostAtomicoAsync<RhVacacionSolicitudDto>("api/rh-vacaciones/solicitudes/reversar-atomico", input, http: HttpFactory.GuardadoPara(_http));

        /// <summary>
        /// Unlike the transitions, this call does not go through PostAtomicoAsync's key-and-retry
        /// loop.
        /// </summary>
        public Task<RhVacacionSaldoDto> RegistrarAperturaAsync(RhVacacionAperturaInputDto input)
            => _durable.PostForResultAsync<RhVacacionSaldoDto>(HttpFactory.GuardadoPara(_http), "api/rh-vacaciones/apertura/registrar-atomico", input);

        private async Task<TResponse> PostAtomicoAsync<TResponse>(string path, object input, HttpClient http = null)
        {
            // Generated once, before the loop, so that a resend carries the same key as the first
            // attempt.
            var idempotencyKey = IdempotencyKeyHelper.NewKey();
            // The loop has no exit condition: it ends by returning a result or by an exception
            // escaping the catch filter.
            for (int intento = 1; ; intento++)
            {
                // A new request and new content are built on each attempt, because HttpClient does
                // not send the same HttpRequestMessage twice.
                using (var request = new HttpRequestMessage(HttpMethod.Post, path))
                {
                    request.Content = JsonContent.Create(input);
                    IdempotencyKeyHelper.Apply(request, idempotencyKey);
                    try
                    {
                        using (var response = await (http ?? _http).SendAsync(request).ConfigureAwait(false))
                        {
                            // A non-success status throws HttpRequestException, so it is retried
                            // exactly like a transport failure.
                            response.EnsureSuccessStatusCode();
                            return await response.Content.ReadFromJsonAsync<TResponse>().ConfigureAwait(false);
                        }
                    }
                    catch (HttpRequestException) when (intento == 1) { }
                }
            }
        }
    }
}
