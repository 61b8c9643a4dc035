/*
 * Implements the cash-reconciliation service contract by calling HTTP endpoints under
 * api/conciliacion-caja through one HttpClient, and the relative paths resolve against that
 * client's BaseAddress. Queries go out as GET requests with query-string parameters, and only
 * CorregirFecha posts a JSON body. Every method throws HttpRequestException on a non-success
 * status. A response body that deserializes to null is replaced by an empty list or a new DTO, so
 * callers do not receive null.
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
    // Cliente HTTP de conciliación de caja.
    // Usa HttpFactory.Instance por defecto.
    public class ConciliacionCajaApiClient : IConciliacionCajaService
    {
        private readonly HttpClient _http;

        public ConciliacionCajaApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client is rejected here, so later calls can use _http without checks. The
        /// parameterless constructor passes HttpFactory.Instance instead.
        /// </summary>
        public ConciliacionCajaApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<List<ConciliacionCajaCajaCboDto>> CajasActivas(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/conciliacion-caja/cajas-activas?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ConciliacionCajaCajaCboDto>>().ConfigureAwait(false)
                   ?? new List<ConciliacionCajaCajaCboDto>();
        }
        public async Task<ConciliacionCajaTablaDto> ResumenDiario(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            // Dates are written in the round-trip "o" format and then escaped, because their
            // colons, and the plus sign of a local offset, would otherwise be misread in a query
            // string. codcaja is escaped the same way.
            var url = $"api/conciliacion-caja/resumen-diario?codempresa={codempresa}" +
                      $"&codcaja={E(codcaja)}&desde={E(desde.ToString("o"))}&hasta={E(hasta.ToString("o"))}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConciliacionCajaTablaDto>().ConfigureAwait(false)
                   ?? new ConciliacionCajaTablaDto();
        }
        public async Task<ConciliacionCajaDetalleDiaDto> DetalleDia(int codempresa, string codcaja, DateTime fecha)
        {
            var url = $"api/conciliacion-caja/detalle-dia?codempresa={codempresa}&codcaja={E(codcaja)}&fecha={E(fecha.ToString("o"))}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConciliacionCajaDetalleDiaDto>().ConfigureAwait(false)
                   ?? new ConciliacionCajaDetalleDiaDto();
        }
        public async Task<ConciliacionCajaTablaDto> Huerfanos(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            var url = $"api/conciliacion-caja/huerfanos?codempresa={codempresa}" +
                      $"&codcaja={E(codcaja)}&desde={E(desde.ToString("o"))}&hasta={E(hasta.ToString("o"))}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConciliacionCajaTablaDto>().ConfigureAwait(false)
                   ?? new ConciliacionCajaTablaDto();
        }

        public async Task<ConciliacionCajaMovimientoResumenDto> ObtenerMovimientoResumen(int codempresa, int codmovimiento)
        {
            var url = $"api/conciliacion-caja/movimiento-resumen?codempresa={codempresa}&codmovimiento={codmovimiento}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConciliacionCajaMovimientoResumenDto>().ConfigureAwait(false)
                   ?? new ConciliacionCajaMovimientoResumenDto();
        }
        public async Task<ConciliacionCajaTablaDto> CorregirFecha(int codempresa, int codmovimiento, DateTime fechaNueva, bool sincronizar, bool aplicar)
        {
            // The anonymous object is serialized to JSON with these property names, so the names
            // must match what the endpoint binds. The response has the same column-and-row table
            // shape as the query methods.
            var body = new { codempresa, codmovimiento, fechaNueva, sincronizar, aplicar };
            using var resp = await _http.PostAsJsonAsync("api/conciliacion-caja/corregir-fecha", body).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConciliacionCajaTablaDto>().ConfigureAwait(false)
                   ?? new ConciliacionCajaTablaDto();
        }

        /// <summary>
        /// Null becomes an empty string, so a missing value is sent as an empty parameter such as
        /// codcaja= rather than being left out.
        /// </summary>
        private static string E(string? v) => Uri.EscapeDataString(v ?? "");
    }
}
