/*
 * Exposes a set of GET endpoints under api/reportecosteohib as typed methods. Each public method
 * builds a relative query string from the company code and, for some reports, an order id, a type
 * code or a year and month, then hands it to the one generic reader. The reader sends the request
 * through the shared HttpClient and turns the JSON body into a list of the requested DTO. A 404 or
 * 400 becomes an empty list, and other failures throw. The only state is the HttpClient, so the
 * methods need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Reportería HIB (consulta y análisis). Cliente de los reportes de costos
    // desde la app cliente: hoja de costo, comparativo estimado vs real, tablero de
    // órdenes por estado, alertas pendientes y demás análisis de costeo.

    public class ReporteCosteoHibApiClient : IReporteCosteoHibService
    {
        /// <summary>
        /// Set once in the constructor and reused by every request. The routes below are relative,
        /// so this client must have a BaseAddress for them to resolve.
        /// </summary>
        private readonly HttpClient _http;

        // Usa el HttpClient recibido o, si no se indica, la instancia compartida de larga duración.
        // El cliente solo consume las filas y las pinta.
        public ReporteCosteoHibApiClient(HttpClient http = null)
        {
            // A null argument falls back to HttpFactory.LongInstance. A client passed in by the
            // caller is only stored here, never disposed.
            _http = http ?? HttpFactory.LongInstance;
        }

        // Helper de lectura genérico para todas las listas del reporte; cada método público
        // construye su ruta. Un 404/400 se trata como lista vacía (orden inexistente o sin datos).
        private async Task<List<T>> Leer<T>(string url)
        {
            // Network errors and timeouts come out of GetAsync as exceptions, not as an empty
            // list. Only the two statuses checked next are softened.
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // 400 and 404 both return an empty list, so a caller cannot tell a rejected request
            // from an order that has no data. For example, RptHojaCosto(1, 999) for an order that
            // does not exist just gives zero rows.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            // Any other non-success status, such as 403 or 500, throws HttpRequestException here
            // instead of returning rows.
            resp.EnsureSuccessStatusCode();
            // A body of "[]" gives an empty list. A body of "null" deserializes to null and is
            // replaced by an empty list, so on success a caller never receives null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        /// <summary>
        /// Order-level report. ordenid picks one production order within codempresa, and both
        /// values are sent as plain integers.
        /// </summary>
        public Task<List<RchHojaCostoDto>> RptHojaCosto(int codempresa, int ordenid) =>
            Leer<RchHojaCostoDto>($"api/reportecosteohib/rpt-hoja-costo?codempresa={codempresa}&ordenid={ordenid}");

        /// <summary>
        /// Same query shape as the cost sheet, with the same order and company pair, but read from
        /// the comparison endpoint.
        /// </summary>
        public Task<List<RchComparativoDto>> RptComparativo(int codempresa, int ordenid) =>
            Leer<RchComparativoDto>($"api/reportecosteohib/rpt-comparativo?codempresa={codempresa}&ordenid={ordenid}");

        /// <summary>
        /// Company-wide report: only codempresa is sent, so the rows cover all of that company's
        /// orders.
        /// </summary>
        public Task<List<RchTableroEstadoDto>> RptTableroEstados(int codempresa) =>
            Leer<RchTableroEstadoDto>($"api/reportecosteohib/rpt-tablero-estados?codempresa={codempresa}");

        public Task<List<RchEficienciaModDto>> RptEficienciaMod(int codempresa, int ordenid) =>
            Leer<RchEficienciaModDto>($"api/reportecosteohib/rpt-eficiencia-mod?codempresa={codempresa}&ordenid={ordenid}");

        /// <summary>
        /// Year and month are sent as separate integers without zero padding. For example, mes=3
        /// goes out as "&amp;mes=3", not "03".
        /// </summary>
        public Task<List<RchCifAplicacionDto>> RptCifAplicacion(int codempresa, int anio, int mes) =>
            Leer<RchCifAplicacionDto>($"api/reportecosteohib/rpt-cif-aplicacion?codempresa={codempresa}&anio={anio}&mes={mes}");

        /// <summary>
        /// tipo is forwarded unchanged as an integer filter next to the company code.
        /// </summary>
        public Task<List<RchAlertaDto>> RptAlertasPendientes(int codempresa, int tipo) =>
            Leer<RchAlertaDto>($"api/reportecosteohib/rpt-alertas-pendientes?codempresa={codempresa}&tipo={tipo}");

        public Task<List<RchPrecioPisoDto>> RptPrecioPiso(int codempresa) =>
            Leer<RchPrecioPisoDto>($"api/reportecosteohib/rpt-precio-piso?codempresa={codempresa}");

        public Task<List<RchConciliacionDto>> RptConciliacion(int codempresa) =>
            Leer<RchConciliacionDto>($"api/reportecosteohib/rpt-conciliacion?codempresa={codempresa}");

        /// <summary>
        /// From here on the company code is the parameter ce, but it is still sent under the query
        /// name codempresa.
        /// </summary>
        public Task<List<RchCostoUnitEvolDto>> RptCostoUnitEvol(int ce) => Leer<RchCostoUnitEvolDto>($"api/reportecosteohib/rpt-costo-unit-evol?codempresa={ce}");
        public Task<List<RchDispersionDto>> RptDispersion(int ce) => Leer<RchDispersionDto>($"api/reportecosteohib/rpt-dispersion?codempresa={ce}");
        public Task<List<RchRendimientoDto>> RptRendimiento(int ce) => Leer<RchRendimientoDto>($"api/reportecosteohib/rpt-rendimiento?codempresa={ce}");
        public Task<List<RchLeadTimeDto>> RptLeadTime(int ce) => Leer<RchLeadTimeDto>($"api/reportecosteohib/rpt-lead-time?codempresa={ce}");
        /// <summary>
        /// One of the few compact methods that also narrow the report to a single order through
        /// ordenid.
        /// </summary>
        public Task<List<RchConsumoInsumoDto>> RptConsumoInsumo(int ce, int ordenid) => Leer<RchConsumoInsumoDto>($"api/reportecosteohib/rpt-consumo-insumo?codempresa={ce}&ordenid={ordenid}");
        public Task<List<RchValorizacionReqDto>> RptValorizacionReq(int ce) => Leer<RchValorizacionReqDto>($"api/reportecosteohib/rpt-valorizacion-req?codempresa={ce}");
        public Task<List<RchRankingInsumoDto>> RptRankingInsumo(int ce) => Leer<RchRankingInsumoDto>($"api/reportecosteohib/rpt-ranking-insumo?codempresa={ce}");
        public Task<List<RchMermaDto>> RptMerma(int ce) => Leer<RchMermaDto>($"api/reportecosteohib/rpt-merma?codempresa={ce}");
        public Task<List<RchCostoKardexEvolDto>> RptCostoKardexEvol(int ce) => Leer<RchCostoKardexEvolDto>($"api/reportecosteohib/rpt-costo-kardex-evol?codempresa={ce}");
        public Task<List<RchReqAlmacenDto>> RptReqAlmacen(int ce) => Leer<RchReqAlmacenDto>($"api/reportecosteohib/rpt-req-almacen?codempresa={ce}");
        public Task<List<RchReqAnuladaDto>> RptReqAnuladas(int ce) => Leer<RchReqAnuladaDto>($"api/reportecosteohib/rpt-req-anuladas?codempresa={ce}");
        public Task<List<RchVarianzaModDto>> RptVarianzaMod(int ce) => Leer<RchVarianzaModDto>($"api/reportecosteohib/rpt-varianza-mod?codempresa={ce}");
        public Task<List<RchModEmpleadoDto>> RptModEmpleado(int ce) => Leer<RchModEmpleadoDto>($"api/reportecosteohib/rpt-mod-empleado?codempresa={ce}");
        public Task<List<RchCostoModProductoDto>> RptCostoModProducto(int ce) => Leer<RchCostoModProductoDto>($"api/reportecosteohib/rpt-costo-mod-producto?codempresa={ce}");
        public Task<List<RchModFaltanteDto>> RptModFaltante(int ce) => Leer<RchModFaltanteDto>($"api/reportecosteohib/rpt-mod-faltante?codempresa={ce}");
        public Task<List<RchTarifaMensualDto>> RptTarifaMensual(int ce) => Leer<RchTarifaMensualDto>($"api/reportecosteohib/rpt-tarifa-mensual?codempresa={ce}");
        /// <summary>
        /// Adds ordenid like the consumption report above, so the overhead-driver rows belong to
        /// one order.
        /// </summary>
        public Task<List<RchCifOrdenDriverDto>> RptCifOrdenDriver(int ce, int ordenid) => Leer<RchCifOrdenDriverDto>($"api/reportecosteohib/rpt-cif-orden-driver?codempresa={ce}&ordenid={ordenid}");
        public Task<List<RchCifComparativoDto>> RptCifComparativo(int ce) => Leer<RchCifComparativoDto>($"api/reportecosteohib/rpt-cif-comparativo?codempresa={ce}");
        /// <summary>
        /// Takes the same year and month filter as RptCifAplicacion, written into the query in the
        /// same order.
        /// </summary>
        public Task<List<RchCifCuentaDto>> RptCifCuenta(int ce, int anio, int mes) => Leer<RchCifCuentaDto>($"api/reportecosteohib/rpt-cif-cuenta?codempresa={ce}&anio={anio}&mes={mes}");
        /// <summary>
        /// Same company, year and month query as RptCifCuenta, sent to the overhead-structure
        /// endpoint.
        /// </summary>
        public Task<List<RchCifEstructuraDto>> RptCifEstructura(int ce, int anio, int mes) => Leer<RchCifEstructuraDto>($"api/reportecosteohib/rpt-cif-estructura?codempresa={ce}&anio={anio}&mes={mes}");
        public Task<List<RchTasaCifEvolDto>> RptTasaCifEvol(int ce) => Leer<RchTasaCifEvolDto>($"api/reportecosteohib/rpt-tasa-cif-evol?codempresa={ce}");
        public Task<List<RchParetoOrdenDto>> RptParetoOrden(int ce) => Leer<RchParetoOrdenDto>($"api/reportecosteohib/rpt-pareto-orden?codempresa={ce}");
        public Task<List<RchRankingMaterialAlertaDto>> RptRankingMaterialAlerta(int ce) => Leer<RchRankingMaterialAlertaDto>($"api/reportecosteohib/rpt-ranking-material-alerta?codempresa={ce}");
        public Task<List<RchEfectividadDto>> RptEfectividad(int ce) => Leer<RchEfectividadDto>($"api/reportecosteohib/rpt-efectividad?codempresa={ce}");
        public Task<List<RchTendenciaAlertaDto>> RptTendenciaAlerta(int ce) => Leer<RchTendenciaAlertaDto>($"api/reportecosteohib/rpt-tendencia-alerta?codempresa={ce}");
        public Task<List<RchAlertaOutlierDto>> RptAlertaOutlier(int ce) => Leer<RchAlertaOutlierDto>($"api/reportecosteohib/rpt-alerta-outlier?codempresa={ce}");
        public Task<List<RchMargenRecetaDto>> RptMargenReceta(int ce) => Leer<RchMargenRecetaDto>($"api/reportecosteohib/rpt-margen-receta?codempresa={ce}");
        public Task<List<RchValorizacionPtDto>> RptValorizacionPt(int ce) => Leer<RchValorizacionPtDto>($"api/reportecosteohib/rpt-valorizacion-pt?codempresa={ce}");
        public Task<List<RchVersionRecetaDto>> RptVersionReceta(int ce) => Leer<RchVersionRecetaDto>($"api/reportecosteohib/rpt-version-receta?codempresa={ce}");
    }
}
