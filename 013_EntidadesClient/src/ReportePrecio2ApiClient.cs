using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cliente del reporte de libras a mitad de precio desde la app cliente.
    // Consulta el endpoint del API y entrega cada linea como fila tipada, de modo que
    // el grid de la app recibe los valores ya calculados.
    public class ReportePrecio2ApiClient : IReportePrecio2Service
    {
        private readonly HttpClient _http;

        // Usa el HttpClient recibido o, si no se indica, la instancia compartida de larga duración.
        // El cliente solo envia el rango de fechas y, si aplica, los filtros de cliente y sucursal.
        public ReportePrecio2ApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.LongInstance;
        }

        // Indica si el usuario logueado cuenta con el permiso del reporte. Cualquier respuesta
        // no exitosa se devuelve como false para que la pantalla oculte la funcion o informe al
        // usuario en vez de lanzar una excepcion visible.
        public async Task<bool> Permitido()
        {
            var resp = await _http.GetAsync("api/reportes/precio2/permitido").ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode) return false;
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        // Devuelve las filas de venta del rango. Un 403 se traduce en
        // UnauthorizedAccessException para que el boton de la pantalla lo notifique sin traducirlo
        // a mensaje tecnico; un 400 conserva el detalle del API como InvalidOperationException.
        public async Task<List<ReportePrecio2FilaDto>> Consultar(DateTime desde, DateTime hasta, string codcliente, string sucursal)
        {
            var url = "api/reportes/precio2?desde=" + desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    + "&hasta=" + hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (!string.IsNullOrWhiteSpace(codcliente)) url += "&codcliente=" + Uri.EscapeDataString(codcliente.Trim());
            if (!string.IsNullOrWhiteSpace(sucursal)) url += "&sucursal=" + Uri.EscapeDataString(sucursal.Trim());
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                throw new UnauthorizedAccessException("No tiene acceso al reporte de libras a mitad de precio.");
            if (resp.StatusCode == HttpStatusCode.BadRequest)
            {
                var detalle = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle) ? "Parametros invalidos." : detalle);
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ReportePrecio2FilaDto>>().ConfigureAwait(false)
                   ?? new List<ReportePrecio2FilaDto>();
        }
    }
}
