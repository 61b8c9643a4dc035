/*
 * Implements the energy production service over HTTP, turning each call into a request against
 * relative "api/energiaproduccion" paths. Writes go through Post, which sends the DTO as JSON,
 * returns the typed value from the response body, and turns any non-success status into an
 * InvalidOperationException carrying the text from ApiErrorHelper.LeerDetalleAsync. List reads go
 * through GetLista, which treats 404 and 400 as an empty list and throws on other failures;
 * single-object reads use the same status rule but return null or an empty DTO. Every call uses
 * the injected or default client except Conciliar, which posts through HttpFactory.LongInstance.
 */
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
    public class EnergiaProduccionApiClient : IEnergiaProduccionService
    {
        /// <summary>
        /// Client for every request in this class except Conciliar; the relative URLs below need it
        /// to have a base address set.
        /// </summary>
        private readonly HttpClient _http;

        public EnergiaProduccionApiClient(HttpClient http = null)
        {
            // With no argument, falls back to the shared HttpFactory.Instance.
            _http = http ?? HttpFactory.Instance;
        }

        public Task<int> GuardarArea(EnergiaAreaDto dto)
        {
            // Returns the int the server writes in the response body; rejected requests surface as
            // InvalidOperationException from Post.
            return Post<int>("api/energiaproduccion/guardar-area", dto);
        }

        public Task<int> GuardarMedidor(EnergiaMedidorDto dto)
        {
            return Post<int>("api/energiaproduccion/guardar-medidor", dto);
        }

        public Task<int> GuardarEquipo(EnergiaEquipoDto dto)
        {
            return Post<int>("api/energiaproduccion/guardar-equipo", dto);
        }

        /// <summary>
        /// Lecturas, consumos and facturas come back as long rather than int.
        /// </summary>
        public Task<long> RegistrarLectura(EnergiaLecturaInputDto dto)
        {
            return Post<long>("api/energiaproduccion/registrar-lectura", dto);
        }

        public Task<long> RegistrarConsumo(EnergiaConsumoInputDto dto)
        {
            return Post<long>("api/energiaproduccion/registrar-consumo", dto);
        }

        public Task<long> GuardarFactura(EnergiaFacturaDto dto)
        {
            return Post<long>("api/energiaproduccion/guardar-factura", dto);
        }

        public Task<List<EnergiaAreaDto>> ObtenerAreas(int codempresa, bool incluirInactivos = true)
        {
            // Bool sends lowercase "true"/"false"; bool.ToString would give "True"/"False".
            return GetLista<EnergiaAreaDto>($"api/energiaproduccion/areas?codempresa={codempresa}&incluirInactivos={Bool(incluirInactivos)}");
        }

        public Task<List<EnergiaMedidorDto>> ObtenerMedidores(int codempresa, bool incluirInactivos = true)
        {
            return GetLista<EnergiaMedidorDto>($"api/energiaproduccion/medidores?codempresa={codempresa}&incluirInactivos={Bool(incluirInactivos)}");
        }

        public Task<List<EnergiaEquipoDto>> ObtenerEquipos(int codempresa, bool incluirInactivos = true)
        {
            return GetLista<EnergiaEquipoDto>($"api/energiaproduccion/equipos?codempresa={codempresa}&incluirInactivos={Bool(incluirInactivos)}");
        }

        public Task<List<EnergiaLecturaDto>> ObtenerLecturas(int codempresa, DateTime desde, DateTime hasta, int? medidorid = null)
        {
            // Both bounds go through Fecha, so only the calendar day reaches the server and any
            // time of day is dropped.
            var url = $"api/energiaproduccion/lecturas?codempresa={codempresa}&desde={Fecha(desde)}&hasta={Fecha(hasta)}";
            // The filter is added only when given; null omits the parameter entirely instead of
            // sending an empty value.
            if (medidorid.HasValue) url += $"&medidorid={medidorid.Value}";
            return GetLista<EnergiaLecturaDto>(url);
        }

        public Task<List<EnergiaConsumoDto>> ObtenerConsumos(int codempresa, DateTime desde, DateTime hasta, int? ordenid = null)
        {
            var url = $"api/energiaproduccion/consumos?codempresa={codempresa}&desde={Fecha(desde)}&hasta={Fecha(hasta)}";
            if (ordenid.HasValue) url += $"&ordenid={ordenid.Value}";
            return GetLista<EnergiaConsumoDto>(url);
        }

        public Task<List<EnergiaFacturaDto>> ObtenerFacturas(int codempresa, int anio, int mes)
        {
            return GetLista<EnergiaFacturaDto>($"api/energiaproduccion/facturas?codempresa={codempresa}&anio={anio}&mes={mes}");
        }

        public async Task<EnergiaConciliacionDto> Conciliar(int codempresa, int anio, int mes, string usuario)
        {
            // A null usuario is sent as an empty parameter; other values are percent-escaped so
            // spaces or '&' cannot break the query string.
            var url = $"api/energiaproduccion/conciliar?codempresa={codempresa}&anio={anio}&mes={mes}" +
                      $"&usuario={Uri.EscapeDataString(usuario ?? "")}";
            // Posts with no body through HttpFactory.LongInstance rather than _http, so a client
            // passed to the constructor does not affect this call.
            using var response = await HttpFactory.LongInstance.PostAsync(url, null).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false));

            return await response.Content.ReadFromJsonAsync<EnergiaConciliacionDto>().ConfigureAwait(false);
        }

        public async Task<EnergiaConciliacionDto> ObtenerConciliacion(int codempresa, int anio, int mes)
        {
            using var response = await _http.GetAsync(
                $"api/energiaproduccion/conciliacion?codempresa={codempresa}&anio={anio}&mes={mes}").ConfigureAwait(false);
            // 404 and 400 both mean "no reconciliation" and yield null; any other failure status
            // throws HttpRequestException from EnsureSuccessStatusCode.
            if (response.StatusCode == HttpStatusCode.NotFound ||
                response.StatusCode == HttpStatusCode.BadRequest)
                return null;

            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<EnergiaConciliacionDto>().ConfigureAwait(false);
        }

        public async Task<EnergiaDiagramaDto> ObtenerDiagrama(int codempresa)
        {
            using var response = await _http.GetAsync(
                $"api/energiaproduccion/diagrama?codempresa={codempresa}").ConfigureAwait(false);
            // Unlike ObtenerConciliacion, callers never get null here: a missing result or a JSON
            // null body both become an empty EnergiaDiagramaDto.
            if (response.StatusCode == HttpStatusCode.NotFound ||
                response.StatusCode == HttpStatusCode.BadRequest)
                return new EnergiaDiagramaDto();

            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<EnergiaDiagramaDto>().ConfigureAwait(false)
                   ?? new EnergiaDiagramaDto();
        }

        /// <summary>
        /// Shared write path: a refused request raises InvalidOperationException with the server's
        /// detail text, while transport failures propagate as HttpClient throws them.
        /// </summary>
        private async Task<T> Post<T>(string url, object body)
        {
            using var response = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false));

            return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }

        /// <summary>
        /// Shared list read: 404/400 and a null JSON body give an empty list, so callers can
        /// enumerate the result without a null check.
        /// </summary>
        private async Task<List<T>> GetLista<T>(string url)
        {
            using var response = await _http.GetAsync(url).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.NotFound ||
                response.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();

            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        private static string Fecha(DateTime value)
        {
            // Invariant culture keeps the separators and digits fixed regardless of the machine's
            // regional settings.
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Bool(bool value) => value ? "true" : "false";
    }
}
