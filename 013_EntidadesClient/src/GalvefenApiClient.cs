/*
 * Implements IGalvefenService over HTTP against the api/galvefen routes. Query methods build a GET
 * path whose string arguments are escaped by E, and Get returns the parsed GalvefenTablaDto. In
 * Get, 400 and 404 become an empty table, while other error statuses throw HttpRequestException.
 * The sales summary is sent as a JSON POST through PostResumen, which turns every error status
 * into an exception. CargaVentas is not offered remotely and throws.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente REMOTO GalvefenService.
    /// </summary>
    public class GalvefenApiClient : IGalvefenService
    {
        /// <summary>
        /// The paths are relative, so the HttpClient must carry a BaseAddress. Otherwise the
        /// request methods throw InvalidOperationException.
        /// </summary>
        private readonly HttpClient _http;

        public GalvefenApiClient() : this(HttpFactory.GalvefenInstance) { }
        /// <summary>
        /// Rejecting null here means the request helpers never need their own null check.
        /// </summary>
        public GalvefenApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// Integers are interpolated directly, and strings pass through E, so a null mes is sent as
        /// an empty value instead of the text "null".
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerCompras(int codempresa, string mes, string anio, int verGALVEFEN)
            => Get($"api/galvefen/obtener-compras?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}&verGALVEFEN={verGALVEFEN}");

        /// <summary>
        /// The exception is thrown at the moment of the call, not stored in a returned Task, so
        /// even a caller that only starts the task without awaiting it sees the failure.
        /// </summary>
        public Task<GalvefenTablaDto> CargaVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
            => throw new NotSupportedException("La preparación GALVEFEN es interna del backend. Use CargarResumenVentas.");

        /// <summary>
        /// Null strings are replaced with "" before serialization, so the server always receives
        /// all six fields with non-null text.
        /// </summary>
        public Task<GalvefenResumenVentasDto> CargarResumenVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
            => PostResumen("api/galvefen/resumen-ventas", new GalvefenCargaVentasInputDto
            {
                codempresa = codempresa,
                mes = mes ?? "",
                ano = ano ?? "",
                tipo1 = tipo1 ?? "",
                tipo2 = tipo2 ?? "",
                semestre = semestre
            });

        public Task<GalvefenTablaDto> CargaFormaPago(int codempresa, string mes, string codcliente)
            => Get($"api/galvefen/carga-forma-pago?codempresa={codempresa}&mes={E(mes)}&codcliente={E(codcliente)}");

        /// <summary>
        /// The semester variants take the month range as two integers, while the monthly ones take
        /// a single month string.
        /// </summary>
        public Task<GalvefenTablaDto> CargaFormaPagoSemestral(int codempresa, int mes1, int mes2, string codcliente)
            => Get($"api/galvefen/carga-forma-pago-semestral?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&codcliente={E(codcliente)}");

        public Task<GalvefenTablaDto> CargaFormaPagoCompra(int codempresa, int codcompra)
            => Get($"api/galvefen/carga-forma-pago-compra?codempresa={codempresa}&codcompra={codcompra}");

        public Task<GalvefenTablaDto> ObtenerTotalesVentasElectronicas(int codempresa, string mes, string anio)
            => Get($"api/galvefen/obtener-totales-ventas-electronicas?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalesNC(int codempresa, string mes, string anio)
            => Get($"api/galvefen/obtener-totales-nc?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalCompras(int codempresa, string mes, string anio)
            => Get($"api/galvefen/obtener-total-compras?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalComprasSemestral(int codempresa, int mes1, int mes2, string anio)
            => Get($"api/galvefen/obtener-total-compras-semestral?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalRet(int codempresa, string mes, string anio)
            => Get($"api/galvefen/obtener-total-ret?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalRetSemestral(int codempresa, int mes1, int mes2, string anio)
            => Get($"api/galvefen/obtener-total-ret-semestral?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerAvisosRetencionesCompras(int codempresa, int mes1, int mes2, string anio)
            => Get($"api/galvefen/obtener-avisos-retenciones-compras?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalRetSemestralVentas(int codempresa, int mes1, int mes2, string anio)
            => Get($"api/galvefen/obtener-total-ret-semestral-ventas?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerTotalRetVtas(int codempresa, string mes, string anio, string tipo1, string tipo2)
            => Get($"api/galvefen/obtener-total-ret-vtas?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}&tipo1={E(tipo1)}&tipo2={E(tipo2)}");

        public Task<GalvefenTablaDto> Obteneranulados(int codempresa, string mes, string anio)
            => Get($"api/galvefen/obteneranulados?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObteneranuladosSemestral(int codempresa, int mes1, int mes2, string anio)
            => Get($"api/galvefen/obteneranulados-semestral?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerSustento(int codempresa, string mes, string anio)
            => Get($"api/galvefen/obtener-sustento?codempresa={codempresa}&mes={E(mes)}&anio={E(anio)}");

        public Task<GalvefenTablaDto> ObtenerSustentoSemestral(int codempresa, int mes1, int mes2, string anio)
            => Get($"api/galvefen/obtener-sustento-semestral?codempresa={codempresa}&mes1={mes1}&mes2={mes2}&anio={E(anio)}");

        private async Task<GalvefenTablaDto> Get(string path)
        {
            // Disposing the response releases the connection even when the status checks below
            // return early or throw.
            using var resp = await _http.GetAsync(path).ConfigureAwait(false);
            // 400/404 = validación/no encontrado: se devuelve tabla vacía
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new GalvefenTablaDto();
            // Any other non-success status, such as 500, throws HttpRequestException with the
            // status code.
            resp.EnsureSuccessStatusCode();
            // A body of literal JSON null deserializes to null and is replaced with an empty DTO.
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        private async Task<GalvefenTablaDto> Post(string path, object input)
        {
            using var resp = await _http.PostAsJsonAsync(path, input).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new GalvefenTablaDto();
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            return dto ?? new GalvefenTablaDto();
        }

        /// <summary>
        /// Deserializes the response into the three-table summary DTO instead of a single table.
        /// </summary>
        private async Task<GalvefenResumenVentasDto> PostResumen(string path, object input)
        {
            using var resp = await _http.PostAsJsonAsync(path, input).ConfigureAwait(false);
            // Unlike Get, there is no empty-result mapping here: a 400 or 404 throws
            // HttpRequestException like any other error status.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenResumenVentasDto>().ConfigureAwait(false)
                   ?? new GalvefenResumenVentasDto();
        }

        /// <summary>
        /// Percent-encodes each query value and turns null into "". For example, "A B" becomes
        /// "A%20B" and "10/2" becomes "10%2F2", so the values cannot break the query string.
        /// </summary>
        private static string E(string v) => Uri.EscapeDataString(v ?? "");
    }
}
