/*
 * Implements the cash-box service as JSON POSTs to api/sucursal-cajas, one endpoint per method,
 * through the injected HttpClient. Each call sends an empty DTO in place of a null input, throws
 * on a non-success status, and replaces a JSON null reply with an empty DTO or an empty string.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // HttpClient -> api/sucursal-cajas. Input null se envia como DTO vacio.
    public class SucursalCajasApiClient : ISucursalCajasService
    {
        private readonly HttpClient _http;

        public SucursalCajasApiClient() : this(HttpFactory.Instance) { }

        public SucursalCajasApiClient(HttpClient http)
        {
            // A null http is rejected at construction.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<SucursalCajasTablaDto> ObtenerCajasDeSucursal(SucursalCajasInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/sucursal-cajas/obtener-cajas-de-sucursal", input ?? new SucursalCajasInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<SucursalCajasTablaDto>().ConfigureAwait(false) ?? new SucursalCajasTablaDto();
        }

        public async Task<string> ObtenerCajaPorTipo(CajaPorTipoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/sucursal-cajas/caja-por-tipo", input ?? new CajaPorTipoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null reply becomes "", the same value callers get when there is no box of
            // that type.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<bool> Agregar(SucursalCajaWriteDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/sucursal-cajas/agregar", input ?? new SucursalCajaWriteDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The bool comes from the JSON body; a success status alone does not make it true.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Eliminar(SucursalCajaWriteDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/sucursal-cajas/eliminar", input ?? new SucursalCajaWriteDto()).ConfigureAwait(false);
            // Only the status is checked; any body is ignored.
            resp.EnsureSuccessStatusCode();
        }
    }
}
