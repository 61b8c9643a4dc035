/*
 * Calls a REST API for per-branch sales budgets and implements IPresupuestoVentaSucursalService,
 * so callers can work against the interface. Each method builds a relative URL, sends one request
 * through the HttpClient and throws HttpRequestException on any non-success status. Keys travel in
 * the query string, and only Guardar sends a JSON body.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class PresupuestoVentaSucursalApiClient : IPresupuestoVentaSucursalService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Falls back to the HttpClient from HttpFactory.Instance. Because the URLs are relative,
        /// that client needs a BaseAddress.
        /// </summary>
        public PresupuestoVentaSucursalApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public PresupuestoVentaSucursalApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<PresupuestoVentaSucursalDto> ObtenerPorSucursal(string codsucursal, int codempresa)
        {
            // A null codsucursal is sent as an empty value, and escaping keeps separators intact:
            // "A&B" becomes "A%26B" instead of splitting the query.
            var url = $"api/presupuesto-venta-sucursal/obtener-por-sucursal?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty DTO, so callers never receive null.
            return await resp.Content.ReadFromJsonAsync<PresupuestoVentaSucursalDto>().ConfigureAwait(false) ?? new PresupuestoVentaSucursalDto();
        }

        public async Task<bool> Existe(string codsucursal, int codempresa)
        {
            var url = $"api/presupuesto-venta-sucursal/existe?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Guardar(PresupuestoVentaSucursalDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/presupuesto-venta-sucursal/guardar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codsucursal, int codempresa)
        {
            var url = $"api/presupuesto-venta-sucursal/eliminar?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}";
            // POST with no content; the key is carried only in the query string.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
