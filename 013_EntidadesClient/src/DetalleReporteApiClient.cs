/*
 * Implements the report-detail service over HTTP with a single GET, relative to the client's
 * BaseAddress, that returns all rows of one report.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleReporteApiClient : IDetalleReporteService
    {
        private readonly HttpClient _http;

        public DetalleReporteApiClient() : this(HttpFactory.Instance)
        {
        }

        public DetalleReporteApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<List<DetalleReporteDto>> ObtenerTodos(string codreporte)
        {
            // The report code is escaped for the query string, a null code is sent as empty, and a
            // JSON null body becomes an empty list.
            using var resp = await _http.GetAsync("api/detalle-reporte/obtener-todos?codreporte=" + System.Uri.EscapeDataString(codreporte ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleReporteDto>>().ConfigureAwait(false) ?? new List<DetalleReporteDto>();
        }
    }
}
