/*
 * HTTP implementation of IRhHorasCabeceraAutService. Each of the four operations posts its input
 * DTO as JSON to an api/rh-horas-cabecera-aut endpoint, throws on a non-success status and
 * deserializes the reply. A null input is replaced by a new default DTO, so the body is an object
 * with default fields and never JSON null. A null reply is likewise replaced by a new empty DTO,
 * so callers such as RhHorasCabeceraAut receive a non-null result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhHorasCabeceraAutApiClient : IRhHorasCabeceraAutService
    {
        /// <summary>
        /// This client needs a BaseAddress because every endpoint path below is relative.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Defaults to the HttpClient from HttpFactory.Instance.
        /// </summary>
        public RhHorasCabeceraAutApiClient() : this(HttpFactory.Instance)
        {
        }

        public RhHorasCabeceraAutApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhHorasCabeceraAutTablaDto> ObtenerHistorial(RhHorasCabeceraAutEmpresaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-horas-cabecera-aut/obtener-historial", input ?? new RhHorasCabeceraAutEmpresaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhHorasCabeceraAutTablaDto>().ConfigureAwait(false) ?? new RhHorasCabeceraAutTablaDto();
        }

        public async Task<RhHorasCabeceraAutTablaDto> ObtenerDetalle(RhHorasCabeceraAutDetalleInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-horas-cabecera-aut/obtener-detalle", input ?? new RhHorasCabeceraAutDetalleInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhHorasCabeceraAutTablaDto>().ConfigureAwait(false) ?? new RhHorasCabeceraAutTablaDto();
        }

        public async Task<RhHorasCabeceraAutCalcularResultDto> CalcularPreRol(RhHorasCabeceraAutCalcularInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-horas-cabecera-aut/calcular-pre-rol", input ?? new RhHorasCabeceraAutCalcularInputDto()).ConfigureAwait(false);
            // EnsureSuccessStatusCode throws HttpRequestException here before any body is read.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhHorasCabeceraAutCalcularResultDto>().ConfigureAwait(false) ?? new RhHorasCabeceraAutCalcularResultDto();
        }

        public async Task<RhHorasCabeceraAutTablaDto> AnularCalculo(RhHorasCabeceraAutAnularInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-horas-cabecera-aut/anular-calculo", input ?? new RhHorasCabeceraAutAnularInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhHorasCabeceraAutTablaDto>().ConfigureAwait(false) ?? new RhHorasCabeceraAutTablaDto();
        }
    }
}
