/*
 * Implements IRhHorasPorTurnoService over the rh-horas-por-turno endpoints by posting each input
 * DTO as JSON and reading back the typed result. CalcularPorTurno, CalcularPorTurnoFinSemana and
 * AnularMovimientos post on the client given at construction. GenerarMovimientos posts on the
 * client that HttpFactory.GuardadoPara returns for it. Every call throws on a non-success status
 * and replaces a null body with an empty result DTO.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente REST para horas por turno.
    /// Consume /api/rh-horas-por-turno/*.
    /// <see cref="GenerarMovimientos"/> se envía por el cliente de guardado.
    /// </summary>
    public class RhHorasPorTurnoApiClient : IRhHorasPorTurnoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Parameterless construction uses HttpFactory.Instance.
        /// </summary>
        public RhHorasPorTurnoApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public RhHorasPorTurnoApiClient(HttpClient http)
        {
            // Unlike the night-hours and extra-hours clients, this one rejects a null client
            // rather than replacing it with a default.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhHorasPorTurnoCalcularResultDto> CalcularPorTurno(
            RhHorasPorTurnoCalcularInputDto input)
        {
            // A null input is still sent, as an empty DTO; the response is disposed once the
            // result is read.
            using (var resp = await _http.PostAsJsonAsync("api/rh-horas-por-turno/calcular-por-turno",
                input ?? new RhHorasPorTurnoCalcularInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty result, so callers get an object whose table
                // parts may be null.
                return await resp.Content.ReadFromJsonAsync<RhHorasPorTurnoCalcularResultDto>().ConfigureAwait(false)
                       ?? new RhHorasPorTurnoCalcularResultDto();
            }
        }

        public async Task<RhHorasPorTurnoCalcularResultDto> CalcularPorTurnoFinSemana(
            RhHorasPorTurnoCalcularInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-horas-por-turno/calcular-por-turno-fin-semana",
                input ?? new RhHorasPorTurnoCalcularInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RhHorasPorTurnoCalcularResultDto>().ConfigureAwait(false)
                       ?? new RhHorasPorTurnoCalcularResultDto();
            }
        }

        public async Task<RhHorasPorTurnoGenerarResultDto> GenerarMovimientos(RhHorasPorTurnoGenerarInputDto input)
        {
            // Escritura: va por el cliente de guardado (HttpFactory.GuardadoPara).
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/rh-horas-por-turno/generar-movimientos",
                input ?? new RhHorasPorTurnoGenerarInputDto()).ConfigureAwait(false))
            {
                // The body is read only after the status check passes, so a failed generation
                // never yields a result object.
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RhHorasPorTurnoGenerarResultDto>().ConfigureAwait(false)
                       ?? new RhHorasPorTurnoGenerarResultDto();
            }
        }

        public async Task<RhHorasCabeceraAutTablaDto> AnularMovimientos(RhHorasPorTurnoAnularInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-horas-por-turno/anular-movimientos",
                input ?? new RhHorasPorTurnoAnularInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The cancellation result comes back as a single table DTO, which the
                // RhHorasPorTurno layer reduces to its first row.
                return await resp.Content.ReadFromJsonAsync<RhHorasCabeceraAutTablaDto>().ConfigureAwait(false)
                       ?? new RhHorasCabeceraAutTablaDto();
            }
        }
    }
}
