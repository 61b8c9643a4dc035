/*
 * Exposes the report calls of ServiceLocator.Reportes as methods that return DataTable objects,
 * many in both an awaitable form and a blocking form that waits with GetAwaiter().GetResult(). The
 * DataTable wrappers forward their arguments, sometimes after turning DateTime values into fixed
 * invariant date strings or bool flags into 1/0, and hand the service's column/row DTO to one
 * converter: ToDt, ToDtTipado, ToDtExacto, or ToDtVarias with ToDtComparativo for the comparative
 * reports. Unwrap and UnwrapExacto turn JsonElement cells into CLR values for the first three. The
 * class keeps no instance state; its only shared data are static read-only column-name lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts;
using Entidades.Contracts.Dtos;
using System.Net.Http.Json;

namespace Entidades.Client
{
    /// <summary>
    /// MIGRACION - Fachada cliente de los reportes: hablan con <see cref="ServiceLocator.Reportes"/>.
    /// Estos DataTable son de SOLO LECTURA: ninguno se edita ni se guarda. Por eso la conversion
    /// a DataTable es sencilla y se queda aqui (ver <c>ToDt</c>, <c>ToDtTipado</c> y <c>ToDtExacto</c>).
    /// </summary>
    public class Reportes
    {
        // -------------------------------- Firmas asincronas -------------------------------

        public async Task<DataTable> FacturaAsync(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(await ServiceLocator.Reportes.Factura(codfactura, codempresa, montopagado, vuelto).ConfigureAwait(false));

        /// <summary>
        /// Like the other awaitable wrappers here, it awaits the service task with
        /// ConfigureAwait(false), so the DataTable conversion runs on whichever thread finishes the
        /// task rather than on the caller's captured context. The table is fully built before the
        /// returned task completes, and any exception thrown by the service surfaces unchanged at
        /// the caller's await.
        /// </summary>
        public async Task<DataTable> FacturaRideAsync(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(await ServiceLocator.Reportes.FacturaRide(codfactura, codempresa, montopagado, vuelto).ConfigureAwait(false));

        /// <summary>
        /// Only the document and company codes are forwarded; the result goes through ToDt, so
        /// every column is object-typed, and a null DTO from the service yields an empty DataTable
        /// with no columns rather than null.
        /// </summary>
        public async Task<DataTable> FacturaContableAsync(int codfactura, int codempresa)
            => ToDt(await ServiceLocator.Reportes.FacturaContable(codfactura, codempresa).ConfigureAwait(false));

        /// <summary>
        /// The paid amount and the change are passed through as double exactly as received; nothing
        /// in this layer rounds or validates them, so any checking belongs to the caller or the
        /// service.
        /// </summary>
        public async Task<DataTable> Cotizacion2Async(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(await ServiceLocator.Reportes.Cotizacion2(codfactura, codempresa, montopagado, vuelto).ConfigureAwait(false));

        public async Task<DataTable> Cotizacion3Async(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(await ServiceLocator.Reportes.Cotizacion3(codfactura, codempresa, montopagado, vuelto).ConfigureAwait(false));

        /// <summary>
        /// Text arguments such as tipo and sucursal go to the service untouched, null included; no
        /// trimming or defaulting happens here.
        /// </summary>
        public async Task<DataTable> RetencionCajaAsync(int movcaja, int codempresa, string tipo, string sucursal)
            => ToDt(await ServiceLocator.Reportes.RetencionCaja(movcaja, codempresa, tipo, sucursal).ConfigureAwait(false));

        public async Task<DataTable> MovBancoDiarioEmpleados2Async(int movbanco, int codempresa)
            => ToDt(await ServiceLocator.Reportes.MovBancoDiarioEmpleados2(movbanco, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Issues the same service call with the same ToDt conversion as
        /// VentasX_Cliente_ConsultasTablaAsync further down, so for identical arguments both return
        /// tables of identical shape; a change to one should be mirrored in the other.
        /// </summary>
        public async Task<DataTable> VentasX_Cliente_ConsultasAsync(int codempresa, string fechaini, string fechafin,
            string cliente, string sucursal, string vendedor, int lendoc, int lendoc2)
            => ToDt(await ServiceLocator.Reportes.VentasX_Cliente_Consultas(codempresa, fechaini, fechafin,
                cliente, sucursal, vendedor, lendoc, lendoc2).ConfigureAwait(false));

        public async Task<DataTable> DiarioVentasAsync(int codempresa, string fechaini, string sucursal)
            => ToDt(await ServiceLocator.Reportes.DiarioVentas(codempresa, fechaini, sucursal).ConfigureAwait(false));

        /// <summary>
        /// Uses ToDtTipado rather than ToDt, the same converter as the blocking DiarioVenta_Grid,
        /// so columns whose first non-null value is text come back string-typed and rows come back
        /// with changes accepted. Keeping both forms on one converter keeps their tables alike.
        /// </summary>
        public async Task<DataTable> DiarioVenta_GridAsync(int codempresa, string fechaini, string sucursal)
            => ToDtTipado(await ServiceLocator.Reportes.DiarioVenta_Grid(codempresa, fechaini, sucursal).ConfigureAwait(false));

        public async Task<DataTable> DiarioVentasPronosticoAsync(int codempresa, string fechaini, string sucursal)
            => ToDt(await ServiceLocator.Reportes.DiarioVentasPronostico(codempresa, fechaini, sucursal).ConfigureAwait(false));

        /// <summary>
        /// Returns the service's string as is; there is no table conversion, so a null from the
        /// service reaches the caller as null.
        /// </summary>
        public async Task<string> LibroMayorTipodeCuentaAsync(string codcuenta)
            => await ServiceLocator.Reportes.LibroMayorTipodeCuenta(codcuenta).ConfigureAwait(false);

        /// <summary>
        /// Goes through the service member BalanceGeneral, which is a separate call from the
        /// BalanceGeneral_async member used by BalanceGeneral_async below; the two wrappers are not
        /// aliases of each other.
        /// </summary>
        public async Task<DataTable> BalanceGeneralAsync(int codempresa, string fechaini, string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneral(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        public async Task<DataTable> BalanceResultado2Async(int codempresa, string fechaini, string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceResultado2(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        /// <summary>
        /// Converted with ToDt, which never calls AcceptChanges, so the rows of this table keep
        /// RowState Added, unlike tables built by ToDtTipado or ToDtComparativo.
        /// </summary>
        public async Task<DataTable> AsientoGeneralAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.AsientoGeneral(codpago, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Diario contable. Las filas conservan su tipo —las fechas llegan como
        /// <see cref="System.DateTime"/>— mediante <c>ToDtExacto</c>.
        /// </summary>
        public async Task<DataTable> DiarioContableAsync(int numerocomprobante, int codempresa)
            => ToDtExacto(await ServiceLocator.Reportes.DiarioContable(numerocomprobante, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Aplicaciones vinculadas al comprobante pagado, conservando el tipo de cada dato.
        /// </summary>
        public async Task<DataTable> DiarioContableAplicacionesAsync(int numerocomprobante, int codempresa)
            => ToDtExacto(await ServiceLocator.Reportes.DiarioContableAplicaciones(numerocomprobante, codempresa).ConfigureAwait(false), "RptDiarioContableAplicaciones");

        /// <summary>
        /// Diario contable de las lineas ligadas a un origen.
        /// </summary>
        public async Task<DataTable> DiarioContaOrigenAsync(int movbanco, string origen, int codempresa)
            => ToDt(await ServiceLocator.Reportes.DiarioContaOrigen(movbanco, origen, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Here the dates come first and the company code third, unlike most wrappers, and they are
        /// passed to the service in that same order; because both dates and the two forma values
        /// are strings, swapping them at a call site still compiles but sends different filters.
        /// </summary>
        public async Task<DataTable> ReciboDeCobroDocumAsync(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
            => ToDt(await ServiceLocator.Reportes.ReciboDeCobroDocum(fechaini, fechafin, codempresa, forma1, forma2).ConfigureAwait(false));

        public async Task<DataTable> ReciboDeCobroFormaAsync(string fechaini, string fechafin, int codempresa)
            => ToDt(await ServiceLocator.Reportes.ReciboDeCobroForma(fechaini, fechafin, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ReciboDePagoDocumPAsync(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
            => ToDt(await ServiceLocator.Reportes.ReciboDePagoDocumP(fechaini, fechafin, codempresa, forma1, forma2).ConfigureAwait(false));

        public async Task<DataTable> ReciboDePagoFormaAsync(string fechaini, string fechafin, int codempresa)
            => ToDt(await ServiceLocator.Reportes.ReciboDePagoForma(fechaini, fechafin, codempresa).ConfigureAwait(false));

        /// <summary>
        /// ToDt builds the columns solely from the names the DTO lists, so the column set of this
        /// table is whatever the service returns for the given mes and anio; nothing here enforces
        /// a fixed schema.
        /// </summary>
        public async Task<DataTable> Guias_PivotAsync(int mes, int anio, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Guias_Pivot(mes, anio, codempresa).ConfigureAwait(false));

        public async Task<DataTable> GastosPivotAsync(string guia, int codempresa)
            => ToDt(await ServiceLocator.Reportes.GastosPivot(guia, codempresa).ConfigureAwait(false));

        public async Task<DataTable> GastosPivotMesAsync(int mes, int codempresa)
            => ToDt(await ServiceLocator.Reportes.GastosPivotMes(mes, codempresa).ConfigureAwait(false));

        public async Task<DataTable> VentasPivotAsync(string guia, int codempresa)
            => ToDt(await ServiceLocator.Reportes.VentasPivot(guia, codempresa).ConfigureAwait(false));

        public async Task<DataTable> VentasPivotMESAsync(int mes, int codempresa)
            => ToDt(await ServiceLocator.Reportes.VentasPivotMES(mes, codempresa).ConfigureAwait(false));

        public async Task<DataTable> VentasCantidadTotalPivotAsync(string guia, int codempresa)
            => ToDt(await ServiceLocator.Reportes.VentasCantidadTotalPivot(guia, codempresa).ConfigureAwait(false));

        public async Task<DataTable> VentasValorizadoTotalPivotAsync(string guia, int codempresa)
            => ToDt(await ServiceLocator.Reportes.VentasValorizadoTotalPivot(guia, codempresa).ConfigureAwait(false));

        public async Task<DataTable> VentasDETALLADAPivotAsync(string guia, int codempresa)
            => ToDt(await ServiceLocator.Reportes.VentasDETALLADAPivot(guia, codempresa).ConfigureAwait(false));

        public async Task<DataTable> VentasLineas_2Async(int anio, int codempresa)
            => ToDt(await ServiceLocator.Reportes.VentasLineas_2(anio, codempresa).ConfigureAwait(false));

        public async Task<DataTable> RetencionPronosticosAsync(int codempresa, string sucursal, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.RetencionPronosticos(codempresa, sucursal, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> VentasyRetencionPronosticosAsync(int codempresa, string sucursal, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.VentasyRetencionPronosticos(codempresa, sucursal, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> RetencionCxCAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.RetencionCxC(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> RetencionCxCTarifaCeroAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.RetencionCxCTarifaCero(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> RetencionCxPAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.RetencionCxP(codempresa, fechaini, fechafin).ConfigureAwait(false));

        /// <summary>
        /// Differs from RetencionCxPAsync in the service member called and in using ToDtTipado:
        /// here text columns are string-typed and rows are Unchanged, whereas RetencionCxPAsync
        /// gives object columns and Added rows.
        /// </summary>
        public async Task<DataTable> RetencionCxP_GRIDAsync(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(await ServiceLocator.Reportes.RetencionCxP_GRID(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> AnalisisVencimientoAsync(int codempresa, string fecha, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.AnalisisVencimiento(codempresa, fecha, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> AnalisisVencimientoMPAsync(int codempresa, string fecha, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.AnalisisVencimientoMP(codempresa, fecha, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> AnalisisVencimientoCxCAsync(int codempresa, string fecha, string codcliente)
            => ToDt(await ServiceLocator.Reportes.AnalisisVencimientoCxC(codempresa, fecha, codcliente).ConfigureAwait(false));

        /// <summary>
        /// EstadoProveedorAsync and EstadoProveedorMPAsync take identical arguments and differ only
        /// in the service member they call; both convert with ToDt.
        /// </summary>
        public async Task<DataTable> EstadoProveedorAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.EstadoProveedor(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> EstadoProveedorMPAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.EstadoProveedorMP(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> EstadoClienteAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.EstadoCliente(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> EstadoClienteAllCategoriaAsync(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => ToDt(await ServiceLocator.Reportes.EstadoClienteAllCategoria(codempresa, fechaini, fechafin, codproveedor, sucursal).ConfigureAwait(false));

        public async Task<DataTable> RecibosCobroClienteAsync(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => ToDt(await ServiceLocator.Reportes.RecibosCobroCliente(codempresa, fechaini, fechafin, codproveedor, sucursal).ConfigureAwait(false));

        public async Task<DataTable> RecibosCobroClienteVacioAsync(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => ToDt(await ServiceLocator.Reportes.RecibosCobroClienteVacio(codempresa, fechaini, fechafin, codproveedor, sucursal).ConfigureAwait(false));

        public async Task<DataTable> RecibosPagosProveedorAllCategoriaAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.RecibosPagosProveedorAllCategoria(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> RecibosPagosProveedorAllPagosAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(await ServiceLocator.Reportes.RecibosPagosProveedorAllPagos(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        /// <summary>
        /// ToDtTipado picks each column's type from the first non-null value across all rows, so
        /// the same call can yield a string column on one run and an object column on another when
        /// the returned data differs.
        /// </summary>
        public async Task<DataTable> ListadoAdelantosAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoAdelantos(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        public async Task<DataTable> ReportePagoPlanificadoAsync(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDtTipado(await ServiceLocator.Reportes.ReportePagoPlanificado(codempresa, fechaini, fechafin, codproveedor).ConfigureAwait(false));

        /// <summary>
        /// The pagado value is an int forwarded unchanged; it is not normalised to 0 or 1 in this
        /// layer.
        /// </summary>
        public async Task<DataTable> ReportePagoPlanificado1Async(int codempresa, string fechaini, string fechafin, string codproveedor, int pagado)
            => ToDtTipado(await ServiceLocator.Reportes.ReportePagoPlanificado1(codempresa, fechaini, fechafin, codproveedor, pagado).ConfigureAwait(false));

        public async Task<DataTable> ListadoComprasAsync(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoCompras(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> ListadoLiqAsync(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoLiq(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> ListadoComprasNCAsync(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoComprasNC(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> ListadoFacturas2Async(int codempresa, string fechaini, string fechafin, string serie, string sucursal, int autorizado)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoFacturas2(codempresa, fechaini, fechafin, serie, sucursal, autorizado).ConfigureAwait(false));

        public async Task<DataTable> VentasX_ClienteAsync(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
            => ToDt(await ServiceLocator.Reportes.VentasX_Cliente(codempresa, fechaini, fechafin, cliente, sucursal, autorizado).ConfigureAwait(false));

        public async Task<DataTable> VentasX_ClienteANU_CxCAsync(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
            => ToDt(await ServiceLocator.Reportes.VentasX_ClienteANU_CxC(codempresa, fechaini, fechafin, cliente, sucursal, autorizado).ConfigureAwait(false));

        /// <summary>
        /// Dates become invariant yyyyMMdd strings and the three flags become 1 or 0 before the
        /// call; for example incSalidas true, incEntradas false and incAjustes true are sent as 1,
        /// 0, 1. Any time of day in fechaini or fechafin is dropped by that format.
        /// </summary>
        public async Task<DataTable> VentasX_Cliente2Async(int codempresa, DateTime fechaini, DateTime fechafin, string codalmacen, bool incSalidas, bool incEntradas, bool incAjustes)
            => ToDt(await ServiceLocator.Reportes.VentasX_Cliente2(codempresa,
                fechaini.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), fechafin.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                codalmacen, incSalidas ? 1 : 0, incEntradas ? 1 : 0, incAjustes ? 1 : 0).ConfigureAwait(false));

        public async Task<DataTable> ListadoFacturasConRetencionAsync(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoFacturasConRetencion(codempresa, fechaini, fechafin, serie, autorizado).ConfigureAwait(false));

        public async Task<DataTable> ListadoFacturasConRetencionDescripAsync(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoFacturasConRetencionDescrip(codempresa, fechaini, fechafin, serie, autorizado).ConfigureAwait(false));

        public async Task<DataTable> ListadoNotasCreditoAsync(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(await ServiceLocator.Reportes.ListadoNotasCredito(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> ReporteCtaProductoAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.Reportes.ReporteCtaProducto(codempresa).ConfigureAwait(false));

        public async Task<DataTable> KardexAsync(string codarticulo, int codempresa, string fecha)
            => ToDt(await ServiceLocator.Reportes.Kardex(codarticulo, codempresa, fecha).ConfigureAwait(false));

        public async Task<DataTable> KardexUltAsync(string codarticulo, int codempresa, string fecha)
            => ToDt(await ServiceLocator.Reportes.KardexUlt(codarticulo, codempresa, fecha).ConfigureAwait(false));

        /// <summary>
        /// The tipo integer and the grouping codes are forwarded unchanged, and ToDt leaves each
        /// cell's type to whatever Unwrap produces.
        /// </summary>
        public async Task<DataTable> TomaInventarioAsync(int codempresa, string codalmacen, string codgrupo, string codsubgrupo, int tipo)
            => ToDt(await ServiceLocator.Reportes.TomaInventario(codempresa, codalmacen, codgrupo, codsubgrupo, tipo).ConfigureAwait(false));

        public async Task<DataTable> TomaAsync(int toma, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Toma(toma, codempresa).ConfigureAwait(false));

        public async Task<DataTable> GuiasAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.Guias(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> AjusteAuxAsync(int codajuste, int codempresa)
            => ToDt(await ServiceLocator.Reportes.AjusteAux(codajuste, codempresa).ConfigureAwait(false));

        public async Task<DataTable> AjustesAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.Ajustes(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> TransferenciasAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.Transferencias(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> TransferenciasDetalleAsync(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.TransferenciasDetalle(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> TransferenciasDetalle_GridAsync(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(await ServiceLocator.Reportes.TransferenciasDetalle_Grid(codempresa, fechaini, fechafin).ConfigureAwait(false));

        /// <summary>
        /// MuestraCosto is forwarded as an int; this overload sends no cut-off date, unlike
        /// ValorInventario2Async just below.
        /// </summary>
        public async Task<DataTable> ValorInventarioAsync(int codempresa, string codalmacen, int MuestraCosto)
            => ToDt(await ServiceLocator.Reportes.ValorInventario(codempresa, codalmacen, MuestraCosto).ConfigureAwait(false));

        /// <summary>
        /// The cut-off date is sent as an invariant yyyy-MM-dd string with hyphens, while
        /// VentasX_Cliente2 and DashInv_Transferencias send yyyyMMdd; each wrapper fixes its own
        /// format inline, so changing one does not change the others.
        /// </summary>
        public async Task<DataTable> ValorInventario2Async(int codempresa, string codalmacen, int MuestraCosto, DateTime corte)
            => ToDt(await ServiceLocator.Reportes.ValorInventario2(codempresa, codalmacen, MuestraCosto, corte.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)).ConfigureAwait(false));

        public async Task<DataTable> PlanContableAsync(int codempresa)
            => ToDt(await ServiceLocator.Reportes.PlanContable(codempresa).ConfigureAwait(false));

        public async Task<DataTable> GerencialAsync(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(await ServiceLocator.Reportes.Gerencial(codempresa, fechaini, fechafin, sucursal).ConfigureAwait(false));

        public async Task<DataTable> GerencialGrupoAsync(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(await ServiceLocator.Reportes.GerencialGrupo(codempresa, fechaini, fechafin, sucursal).ConfigureAwait(false));

        public async Task<DataTable> GerencialSubgrupoAsync(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(await ServiceLocator.Reportes.GerencialSubgrupo(codempresa, fechaini, fechafin, sucursal).ConfigureAwait(false));

        public async Task<DataTable> GerencialClienteAsync(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(await ServiceLocator.Reportes.GerencialCliente(codempresa, fechaini, fechafin, sucursal).ConfigureAwait(false));

        public async Task<DataTable> GerencialParroquaAsync(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(await ServiceLocator.Reportes.GerencialParroqua(codempresa, fechaini, fechafin, sucursal).ConfigureAwait(false));

        public async Task<DataTable> CorregirCostosLibroVentasAsync(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(await ServiceLocator.Reportes.CorregirCostosLibroVentas(codempresa, fechaini, fechafin, sucursal).ConfigureAwait(false));

        public async Task<DataTable> DashInv_ListarAlmacenesAsync(int codempresa)
            => ToDt(await ServiceLocator.Reportes.DashInv_ListarAlmacenes(codempresa).ConfigureAwait(false));

        public async Task<DataTable> DashInv_StockBajoAsync(int codempresa, string codalmacen)
            => ToDt(await ServiceLocator.Reportes.DashInv_StockBajo(codempresa, codalmacen).ConfigureAwait(false));

        public async Task<DataTable> DashInv_RotacionAsync(int codempresa, string codalmacen, int dias)
            => ToDt(await ServiceLocator.Reportes.DashInv_Rotacion(codempresa, codalmacen, dias).ConfigureAwait(false));

        /// <summary>
        /// Both DateTime arguments become invariant yyyyMMdd strings, so only the calendar day
        /// reaches the service; codalmacen and status pass through unchanged.
        /// </summary>
        public async Task<DataTable> DashInv_TransferenciasAsync(int codempresa, DateTime fechaini, DateTime fechafin, string codalmacen, string status)
            => ToDt(await ServiceLocator.Reportes.DashInv_Transferencias(codempresa, fechaini.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), fechafin.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), codalmacen, status).ConfigureAwait(false));

        /// <summary>
        /// Calls the service member Cotizacion, distinct from Cotizacion2 and Cotizacion3 above,
        /// although all three take the same four arguments and convert with ToDt.
        /// </summary>
        public async Task<DataTable> CotizacionAsync(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(await ServiceLocator.Reportes.Cotizacion(codfactura, codempresa, montopagado, vuelto).ConfigureAwait(false));

        public async Task<DataTable> HojaProduccionAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.HojaProduccion(codempresa, numero).ConfigureAwait(false));

        public async Task<DataTable> RecepcionMantenimientoAsync(int numero, int codempresa)
            => ToDt(await ServiceLocator.Reportes.RecepcionMantenimiento(numero, codempresa).ConfigureAwait(false));

        public async Task<DataTable> HorasAsync(int registro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Horas(registro, codempresa).ConfigureAwait(false));

        public async Task<DataTable> RolGeneralAsync(int rol, int codempresa)
            => ToDt(await ServiceLocator.Reportes.RolGeneral(rol, codempresa).ConfigureAwait(false));

        public async Task<DataTable> RolAsync(string codempleado, int rol, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Rol(codempleado, rol, codempresa).ConfigureAwait(false));

        public async Task<DataTable> RolQuincenaAsync(string codempleado, int rol, int codempresa)
            => ToDt(await ServiceLocator.Reportes.RolQuincena(codempleado, rol, codempresa).ConfigureAwait(false));

        public async Task<DataTable> RolGeneralQuincenaAsync(int rol, int codempresa)
            => ToDt(await ServiceLocator.Reportes.RolGeneralQuincena(rol, codempresa).ConfigureAwait(false));

        public async Task<DataTable> PrestamoActualAsync(int codempresa, int mes, int anio, string codempleado)
            => ToDt(await ServiceLocator.Reportes.PrestamoActual(codempresa, mes, anio, codempleado).ConfigureAwait(false));

        public async Task<DataTable> DescuentosAllEmpleadoAsync(int rol, int codempresa)
            => ToDt(await ServiceLocator.Reportes.DescuentosAllEmpleado(rol, codempresa).ConfigureAwait(false));

        /// <summary>
        /// The anio value is forwarded without any range check; the cash code comes first and the
        /// company second.
        /// </summary>
        public async Task<DataTable> FlujoCajaAsync(string codcaja, int codempresa, int anio)
            => ToDt(await ServiceLocator.Reportes.FlujoCaja(codcaja, codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> EstadoCtaBcoAsync(string codcuenta, string fechaini, string fechafin, int codempresa)
            => ToDt(await ServiceLocator.Reportes.EstadoCtaBco(codcuenta, fechaini, fechafin, codempresa).ConfigureAwait(false));

        public async Task<DataTable> EstadoCtaBco_DescripcionExtendidaAsync(string codcuenta, string fechaini, string fechafin, int codempresa)
            => ToDt(await ServiceLocator.Reportes.EstadoCtaBco_DescripcionExtendida(codcuenta, fechaini, fechafin, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Estado de cuenta de caja.
        /// </summary>
        public async Task<DataTable> EstadoCtaCjaAsync(string codcuenta, string fechaini, string fechafin, int codempresa)
            => ToDt(await ServiceLocator.Reportes.EstadoCtaCja(codcuenta, fechaini, fechafin, codempresa).ConfigureAwait(false));

        /// <summary>
        /// MovBancoDiarioEmpleados, MovBancoDiarioEmpleadosV2 and MovBancoDiarioEmpleadosV2_Reverso
        /// all take a bank movement code and a company code and differ only in the service member
        /// they call.
        /// </summary>
        public async Task<DataTable> MovBancoDiarioEmpleadosAsync(int movbanco, int codempresa)
            => ToDt(await ServiceLocator.Reportes.MovBancoDiarioEmpleados(movbanco, codempresa).ConfigureAwait(false));

        public async Task<DataTable> MovBancoDiarioEmpleadosV2Async(int movbanco, int codempresa)
            => ToDt(await ServiceLocator.Reportes.MovBancoDiarioEmpleadosV2(movbanco, codempresa).ConfigureAwait(false));

        public async Task<DataTable> MovBancoDiarioEmpleadosV2_ReversoAsync(int movbanco, int codempresa)
            => ToDt(await ServiceLocator.Reportes.MovBancoDiarioEmpleadosV2_Reverso(movbanco, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Conciliado is forwarded as text; no mapping to a boolean or code happens here.
        /// </summary>
        public async Task<DataTable> ConciliacionAsync(int codconciliacion, string Conciliado, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Conciliacion(codconciliacion, Conciliado, codempresa).ConfigureAwait(false));

        public async Task<DataTable> CierreDeCajaAsync(int codarqueo, int codempresa)
            => ToDt(await ServiceLocator.Reportes.CierreDeCaja(codarqueo, codempresa).ConfigureAwait(false));

        public async Task<DataTable> CierredeCajaPronosticoAsync(int codarqueo, int codempresa)
            => ToDt(await ServiceLocator.Reportes.CierredeCajaPronostico(codarqueo, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ArqueoReportadoAsync(int arqueo, int codempresa)
            => ToDt(await ServiceLocator.Reportes.ArqueoReportado(arqueo, codempresa).ConfigureAwait(false));

        /// <summary>Version asincrona del stored procedure legacy rptCheque.</summary>
        public async Task<DataTable> ChequeLegacyAsync(string origen, int codorigen, int codpago, int registro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Cheque(origen, codorigen, codpago, registro, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Shares its argument list with ChequeLegacyAsync but calls the service's ChequeMP member
        /// instead of Cheque.
        /// </summary>
        public async Task<DataTable> ChequeMPAsync(string origen, int codorigen, int codpago, int registro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.ChequeMP(origen, codorigen, codpago, registro, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ChequePorMovimientoBancoAsync(int codmovimientobanco, int codempresa)
            => ToDt(await ServiceLocator.Reportes.ChequePorMovimientoBanco(codmovimientobanco, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ProvisionCOAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.ProvisionCO(codempresa, numero).ConfigureAwait(false));

        public async Task<DataTable> TransferenciaAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.Transferencia(codempresa, numero).ConfigureAwait(false));

        public async Task<DataTable> ResumenCOAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.ResumenCO(codempresa, numero).ConfigureAwait(false));

        public async Task<DataTable> OCAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.OC(codempresa, numero).ConfigureAwait(false));

        public async Task<DataTable> OCMPAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.OCMP(codempresa, numero).ConfigureAwait(false));

        /// <summary>Version asincrona del stored procedure legacy Rpt_Provision.</summary>
        public async Task<DataTable> ProvisionLegacyAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.Provision(codempresa, numero).ConfigureAwait(false));

        /// <summary>
        /// Provision de pagos: conserva el tipo de cada dato y los nombres de columna
        /// (ver <c>ToDtExacto</c>).
        /// </summary>
        public async Task<DataTable> ProvisionPagosAsync(int codempresa, int numero)
            => ToDtExacto(await ServiceLocator.Reportes.ProvisionPagos(codempresa, numero).ConfigureAwait(false), "RptProvisionPagos");

        /// <summary>
        /// Adelanto, AdelantoMP and AdelantoCliente each call their own service member;
        /// AdelantoCliente takes a cobro code in the first position where the other two take a pago
        /// code.
        /// </summary>
        public async Task<DataTable> AdelantoAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Adelanto(codpago, codempresa).ConfigureAwait(false));

        public async Task<DataTable> AdelantoMPAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.AdelantoMP(codpago, codempresa).ConfigureAwait(false));

        public async Task<DataTable> AdelantoClienteAsync(int codcobro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.AdelantoCliente(codcobro, codempresa).ConfigureAwait(false));

        public async Task<DataTable> PagoAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Pago(codpago, codempresa).ConfigureAwait(false));

        public async Task<DataTable> PagoAuxAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.PagoAux(codpago, codempresa).ConfigureAwait(false));

        public async Task<DataTable> PagoMPAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.PagoMP(codpago, codempresa).ConfigureAwait(false));

        public async Task<DataTable> PagoSolicitud2Async(int codigo, int codempresa)
            => ToDt(await ServiceLocator.Reportes.PagoSolicitud2(codigo, codempresa).ConfigureAwait(false));

        public async Task<DataTable> PagoLiquidacionTransporteAsync(int codpago, int codempresa)
            => ToDt(await ServiceLocator.Reportes.PagoLiquidacionTransporte(codpago, codempresa).ConfigureAwait(false));

        public async Task<DataTable> CobroAsync(int codcobro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Cobro(codcobro, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Last of the first block of awaitable wrappers; the blocking methods that follow mirror
        /// most of them with the same arguments and converter, and some awaitable-only methods are
        /// interleaved among them.
        /// </summary>
        public async Task<DataTable> Cobro2Async(int codcobro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Cobro2(codcobro, codempresa).ConfigureAwait(false));

        // ---------------------------- Firmas del contrato sincronico ----------------------
        // Estas sobrecargas sincronas bloquean con .GetAwaiter().GetResult().

        public Reportes() { }

        /// <summary>
        /// The blocking wrappers wait with GetAwaiter().GetResult(), which holds the calling thread
        /// until the service task ends and rethrows the task's own exception rather than wrapping
        /// it in an AggregateException; the conversion then runs on that same thread.
        /// </summary>
        public DataTable Factura(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(ServiceLocator.Reportes.Factura(codfactura, codempresa, montopagado, vuelto).GetAwaiter().GetResult());

        public DataTable FacturaRide(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(ServiceLocator.Reportes.FacturaRide(codfactura, codempresa, montopagado, vuelto).GetAwaiter().GetResult());

        /// <summary>
        /// Same service member and same ToDt converter as FacturaContableAsync, so blocking and
        /// awaitable callers get tables of the same shape.
        /// </summary>
        public DataTable FacturaContable(int codfactura, int codempresa)
            => ToDt(ServiceLocator.Reportes.FacturaContable(codfactura, codempresa).GetAwaiter().GetResult());

        public DataTable Cotizacion2(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(ServiceLocator.Reportes.Cotizacion2(codfactura, codempresa, montopagado, vuelto).GetAwaiter().GetResult());

        public DataTable Cotizacion3(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(ServiceLocator.Reportes.Cotizacion3(codfactura, codempresa, montopagado, vuelto).GetAwaiter().GetResult());

        public DataTable RetencionCaja(int movcaja, int codempresa, string tipo, string sucursal)
            => ToDt(ServiceLocator.Reportes.RetencionCaja(movcaja, codempresa, tipo, sucursal).GetAwaiter().GetResult());

        public DataTable MovBancoDiarioEmpleados2(int movbanco, int codempresa)
            => ToDt(ServiceLocator.Reportes.MovBancoDiarioEmpleados2(movbanco, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking counterpart of VentasX_Cliente_ConsultasAsync and
        /// VentasX_Cliente_ConsultasTablaAsync; all three reach one service member with the same
        /// eight arguments in the same order.
        /// </summary>
        public DataTable VentasX_Cliente_Consultas(int codempresa, string fechaini, string fechafin,
            string cliente, string sucursal, string vendedor, int lendoc, int lendoc2)
            => ToDt(ServiceLocator.Reportes.VentasX_Cliente_Consultas(codempresa, fechaini, fechafin,
                cliente, sucursal, vendedor, lendoc, lendoc2).GetAwaiter().GetResult());

        /// <summary>
        /// Version asincrona del mismo <c>Rpt_VentasX_Cliente_Consultas</c>.
        /// </summary>
        public async Task<DataTable> VentasX_Cliente_ConsultasTablaAsync(int codempresa, string fechaini, string fechafin,
            string cliente, string sucursal, string vendedor, int lendoc, int lendoc2)
            => ToDt(await ServiceLocator.Reportes.VentasX_Cliente_Consultas(codempresa, fechaini, fechafin,
                cliente, sucursal, vendedor, lendoc, lendoc2).ConfigureAwait(false));

        /// <summary>
        /// Converted with ToDt, while DiarioVenta_Grid just below uses ToDtTipado, so the two daily
        /// sales tables differ in how column types are assigned and in row state.
        /// </summary>
        public DataTable DiarioVentas(int codempresa, string fechaini, string sucursal)
            => ToDt(ServiceLocator.Reportes.DiarioVentas(codempresa, fechaini, sucursal).GetAwaiter().GetResult());

        /// <summary>Libro Diario de Ventas — grid, con columnas tipadas (ver <c>ToDtTipado</c>).</summary>
        public DataTable DiarioVenta_Grid(int codempresa, string fechaini, string sucursal)
            => ToDtTipado(ServiceLocator.Reportes.DiarioVenta_Grid(codempresa, fechaini, sucursal).GetAwaiter().GetResult());

        public DataTable DiarioVentasPronostico(int codempresa, string fechaini, string sucursal)
            => ToDt(ServiceLocator.Reportes.DiarioVentasPronostico(codempresa, fechaini, sucursal)
                .GetAwaiter().GetResult());

        /// <summary>
        /// Although placed among the blocking methods, this and the following methods ending in
        /// _async are awaitable; each forwards to the service member of exactly the same name, not
        /// to the member behind the similarly named method ending in Async.
        /// </summary>
        public async Task<DataTable> BalanceGeneral_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneral_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        /// <summary>
        /// BalanceGeneral2025_async and BalanceGeneral2026_async take the same four arguments as
        /// BalanceGeneral_async and differ only in the service member called; the year is part of
        /// the member name, not an argument.
        /// </summary>
        public async Task<DataTable> BalanceGeneral2025_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneral2025_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        public async Task<DataTable> BalanceGeneral2026_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneral2026_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        /// <summary>
        /// Converted with ToDt like the other balance variants, so no column is forced to decimal
        /// even when it carries amounts; numbers arrive as long or double from Unwrap.
        /// </summary>
        public async Task<DataTable> BalanceGeneralCompleto_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneralCompleto_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));
        public async Task<DataTable> BalanceGeneral2026_Dif_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneral2026_Dif_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        public async Task<DataTable> BalanceGeneral2026_Cte_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceGeneral2026_Cte_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));
        /// <summary>
        /// arrastrar is an int forwarded unchanged next to both a date range and a separate anio;
        /// nothing here checks that anio agrees with the dates.
        /// </summary>
        public async Task<DataTable> LibroMayor_async(int codempresa, string fechaini, string fechafin, int anio,
            string codcuenta, int arrastrar)
            => ToDt(await ServiceLocator.Reportes.LibroMayor_async(codempresa, fechaini, fechafin, anio, codcuenta,
                arrastrar).ConfigureAwait(false));
        /// <summary>Libro Mayor de transición 2025.</summary>
        public async Task<DataTable> LibroMayor2025_async(int codempresa, string fechaini, string fechafin, int anio,
            string codcuenta, int arrastrar)
            => ToDt(await ServiceLocator.Reportes.LibroMayor2025_async(codempresa, fechaini, fechafin, anio, codcuenta,
                arrastrar).ConfigureAwait(false));

        /// <summary>
        /// Libro Mayor v2: desde codcuenta hasta codcuenta2 segun el modo indicado.
        /// </summary>
        public async Task<DataTable> LibroMayorV2_async(int codempresa, string fechaini, string fechafin, int anio,
            string codcuenta, int arrastrar, string codcuenta2, string modo)
            => ToDt(await ServiceLocator.Reportes.LibroMayorV2_async(codempresa, fechaini, fechafin, anio, codcuenta,
                arrastrar, codcuenta2, modo, "").ConfigureAwait(false));

        /// <summary>Vista previa de los asientos de cierre/apertura v2.</summary>
        public async Task<DataTable> PreviewCierreAperturaV2_async(int codempresa, int anio, string operacion,
            string codcentrocostos, string codcuentaresultados = "")
            => ToDt(await ServiceLocator.Reportes.PreviewCierreAperturaV2_async(codempresa, anio, operacion,
                codcentrocostos, codcuentaresultados).ConfigureAwait(false));

        /// <summary>
        /// Blocking counterpart of LibroMayorTipodeCuentaAsync; the string from the service is
        /// returned with no conversion.
        /// </summary>
        public string LibroMayorTipodeCuenta(string codcuenta)
            => ServiceLocator.Reportes.LibroMayorTipodeCuenta(codcuenta).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of BalanceGeneralAsync, calling the service's BalanceGeneral member rather
        /// than BalanceGeneral_async.
        /// </summary>
        public DataTable BalanceGeneral(int codempresa, string fechaini, string fechafin, int numero)
            => ToDt(ServiceLocator.Reportes.BalanceGeneral(codempresa, fechaini, fechafin, numero).GetAwaiter().GetResult());

        /// <summary>
        /// Balance de comprobación.
        /// </summary>
        public async Task<DataTable> BalanceComprobacion_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceComprobacion_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        /// <summary>
        /// Balance de resultados anual.
        /// </summary>
        public async Task<DataTable> BalanceResultadoAnual_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceResultadoAnual_async(codempresa, fechaini,
                fechafin, numero).ConfigureAwait(false));

        /// <summary>
        /// Balance de resultados por centro de costos.
        /// </summary>
        public async Task<DataTable> BalanceResultado_Centro_async(int codempresa, string fechaini,
            string fechafin, int numero, string centro)
            => ToDt(await ServiceLocator.Reportes.BalanceResultado_Centro_async(codempresa, fechaini, fechafin, numero, centro).ConfigureAwait(false));

        /// <summary>
        /// Calls BalanceResultado2_async on the service, whereas the blocking BalanceResultado2
        /// just below calls the BalanceResultado2 member; both results go through ToDt.
        /// </summary>
        public async Task<DataTable> BalanceResultado2_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceResultado2_async(codempresa, fechaini,
                fechafin, numero).ConfigureAwait(false));

        public DataTable BalanceResultado2(int codempresa, string fechaini, string fechafin, int numero)
            => ToDt(ServiceLocator.Reportes.BalanceResultado2(codempresa, fechaini, fechafin, numero).GetAwaiter().GetResult());

        public async Task<DataTable> BalanceResultado2_Dif_async(int codempresa, string fechaini,
            string fechafin, int numero)
            => ToDt(await ServiceLocator.Reportes.BalanceResultado2_Dif_async(codempresa, fechaini, fechafin, numero).ConfigureAwait(false));

        /// <summary>
        /// Estados comparativos por año: devuelve siempre tres tablas.
        /// </summary>
        public async Task<DataTable[]> BalanceGeneralComparativoAnios_async(int codempresa, int nivel, int anioDesde = 2020)
            => ToDtVarias(await ServiceLocator.Reportes.BalanceGeneralComparativoAnios_async(codempresa, nivel, anioDesde).ConfigureAwait(false));

        /// <summary>
        /// Same three-table conversion as BalanceGeneralComparativoAnios_async; because both share
        /// the static column-name lists, a column named utilidad, for example, is decimal in either
        /// report. When anioDesde is omitted its default is forwarded to the service as is.
        /// </summary>
        public async Task<DataTable[]> EstadoResultadoComparativoAnios_async(int codempresa, int nivel, int anioDesde = 2020)
            => ToDtVarias(await ServiceLocator.Reportes.EstadoResultadoComparativoAnios_async(codempresa, nivel, anioDesde).ConfigureAwait(false));

        /// <summary>
        /// The array length never depends on the service: with two DTOs the result is converted,
        /// converted, empty; with four DTOs the fourth is ignored; with a null list all three are
        /// empty tables with no columns.
        /// </summary>
        private static DataTable[] ToDtVarias(List<GalvefenTablaDto> tablas)
        {
            // The literal size fixes how many tables both comparative methods return; callers
            // index into this array by position.
            var resultado = new DataTable[3];
            // The null and Count checks let a missing entry reach ToDtComparativo as null, which
            // it turns into an empty table instead of throwing.
            for (int i = 0; i < resultado.Length; i++)
                resultado[i] = ToDtComparativo(tablas != null && i < tablas.Count ? tablas[i] : null);
            return resultado;
        }

        /// <summary>
        /// Columnas del comparativo que se declaran como importe, entero o logico; las demas quedan en texto.
        /// </summary>
        private static readonly string[] ColumnasImporteComparativo =
        {
            "saldo", "activo", "pasivo",
            "patrimonio", "resultadosAnteriores",
            "resultadoEjercicio", "sinGrupo",
            "diferencia", "ingresos", "gastos",
            "utilidad", "resultadoCerrado"
        };
        /// <summary>
        /// Names listed here become int columns; matching is exact and case-sensitive because
        /// Array.IndexOf uses string equality, so a column sent as Anio would stay text.
        /// </summary>
        private static readonly string[] ColumnasEnterasComparativo =
            { "anio", "nivel", "posicion",
              "cierresExcluidos" };
        /// <summary>
        /// Names listed here become bool columns; ValorComparativo decides which JSON values count
        /// as true.
        /// </summary>
        private static readonly string[] ColumnasLogicasComparativo =
            { "enCurso", "sintetica", "cuadra" };

        /// <summary>
        /// Builds one comparative table whose column types come from the name lists: checked in the
        /// order importe, entero, logico, then the single name hasta as DateTime, with string for
        /// everything else. Each cell is converted by ValorComparativo, and AcceptChanges at the
        /// end leaves every row Unchanged.
        /// </summary>
        private static DataTable ToDtComparativo(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO yields an empty table with no columns, which is what ToDtVarias relies on
            // to fill missing slots.
            if (dto is null) return dt;
            foreach (var columna in dto.Columnas)
            {
                // string is the fallback, so a new numeric column from the service stays text
                // until its name is added to one of the lists.
                Type tipo = typeof(string);
                // Because the lists are checked in order, a name present in two lists takes the
                // first match: decimal before int before bool before DateTime.
                if (System.Array.IndexOf(ColumnasImporteComparativo, columna) >= 0) tipo = typeof(decimal);
                else if (System.Array.IndexOf(ColumnasEnterasComparativo, columna) >= 0) tipo = typeof(int);
                else if (System.Array.IndexOf(ColumnasLogicasComparativo, columna) >= 0) tipo = typeof(bool);
                else if (columna == "hasta") tipo = typeof(DateTime);

                // Columns are added in DTO order, and the row loop fills cells by position, so the
                // i-th value of a row lands in the i-th column added here.
                dt.Columns.AddDedup(columna, tipo);
            }

            foreach (var fila in dto.Filas)
            {
                var r = dt.NewRow();
                // Cells beyond the column count are skipped and a short row leaves its trailing
                // columns at DBNull; a null result from ValorComparativo is stored as
                // DBNull.Value.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    r[i] = ValorComparativo(fila[i], dt.Columns[i].DataType) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            // Marks the freshly added rows Unchanged, so HasChanges and GetChanges report nothing
            // for a table that only mirrors server data.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// JsonElement cells are read according to their JSON kind; any other value goes through
        /// Convert.ChangeType with the invariant culture, so a boxed double 12.5 bound for a
        /// decimal column becomes 12.5m, while a value that cannot be converted throws.
        /// </summary>
        private static object ValorComparativo(object v, Type tipo)
        {
            // Both a C# null and a JSON null come back as null and end up as DBNull in the row.
            if (v is null) return null;
            if (v is JsonElement je)
            {
                if (je.ValueKind == JsonValueKind.Null) return null;
                // Decimal columns take a JSON number directly or parse a JSON string with the
                // invariant culture, so text must use a dot as the decimal point, e.g. "1234.50"
                // gives 1234.50m; a JSON boolean, array or object here makes GetString throw
                // InvalidOperationException.
                if (tipo == typeof(decimal)) return je.ValueKind == JsonValueKind.Number ? je.GetDecimal() : decimal.Parse(je.GetString(), System.Globalization.CultureInfo.InvariantCulture);
                // Int columns read JSON numbers with GetInt32, which throws FormatException for a
                // fractional or out-of-range value such as 3.5; JSON text is parsed with the
                // invariant culture and throws on non-digits.
                if (tipo == typeof(int)) return je.ValueKind == JsonValueKind.Number ? je.GetInt32() : int.Parse(je.GetString(), System.Globalization.CultureInfo.InvariantCulture);
                // Only a JSON true or a non-zero whole number gives true; false, zero and every
                // other kind, text included, give false, and a fractional number makes GetInt32
                // throw.
                if (tipo == typeof(bool)) return je.ValueKind == JsonValueKind.True || (je.ValueKind == JsonValueKind.Number && je.GetInt32() != 0);
                // DateTime columns accept only JSON strings, parsed with the invariant culture;
                // any other JSON kind becomes null and therefore DBNull.
                if (tipo == typeof(DateTime)) return je.ValueKind == JsonValueKind.String ? DateTime.Parse(je.GetString(), System.Globalization.CultureInfo.InvariantCulture) : (DateTime?)null;
                // Text columns keep string values as they are and store the raw JSON for
                // everything else, so a number 42 becomes "42" and a JSON true becomes "true".
                return je.ValueKind == JsonValueKind.String ? je.GetString() : je.GetRawText();
            }
            // Values that are not JsonElement are converted straight to the column type; a value
            // without IConvertible, or one that cannot be converted to that type, throws.
            return Convert.ChangeType(v, tipo, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Resultados anuales del 2025.
        /// </summary>
        public async Task<DataTable> BalanceResultadoAnual2025_async(int codempresa, int anio)
            => ToDt(await ServiceLocator.Reportes.BalanceResultadoAnual2025_async(codempresa, anio).ConfigureAwait(false));

        /// <summary>
        /// Same arguments as LibroMayor_async and LibroMayor2025_async; only the service member
        /// differs, and the result goes through ToDt.
        /// </summary>
        public async Task<DataTable> LibroMayor2026_async(int codempresa, string fechaini, string fechafin, int anio,
            string codcuenta, int arrastrar)
            => ToDt(await ServiceLocator.Reportes.LibroMayor2026_async(codempresa, fechaini, fechafin, anio, codcuenta,
                arrastrar).ConfigureAwait(false));

        /// <summary>
        /// Takes codcuenta2 besides codcuenta; unlike LibroMayorV2_async it has no modo parameter
        /// and adds no fixed trailing argument.
        /// </summary>
        public async Task<DataTable> LibroMayorBetween_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar, string codcuenta2)
            => ToDt(await ServiceLocator.Reportes.LibroMayorBetween_async(codempresa, fechaini, fechafin, anio, codcuenta, arrastrar, codcuenta2).ConfigureAwait(false));
        /// <summary>
        /// Takes only a company and a date range, and converts with ToDt like the other ledger
        /// reports.
        /// </summary>
        public async Task<DataTable> LibroDiario_async(int codempresa, string fechaini, string fechafin)
            => ToDt(await ServiceLocator.Reportes.LibroDiario_async(codempresa, fechaini, fechafin).ConfigureAwait(false));

        public async Task<DataTable> LibroDiarioOrigen_async(int codempresa, string fechaini, string fechafin, string origen, string centro)
            => ToDt(await ServiceLocator.Reportes.LibroDiarioOrigen_async(codempresa, fechaini, fechafin, origen, centro).ConfigureAwait(false));

        public DataTable AsientoGeneral(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.AsientoGeneral(codpago, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Uses the one-argument ToDtExacto, so the table is named RptDiarioContable and keeps
        /// long, decimal and DateTime cell types, matching DiarioContableAsync.
        /// </summary>
        public DataTable DiarioContable(int numerocomprobante, int codempresa)
            => ToDtExacto(ServiceLocator.Reportes.DiarioContable(numerocomprobante, codempresa)
                .GetAwaiter().GetResult());

        /// <summary>
        /// Como <see cref="ToDt(GalvefenTablaDto)"/>, pero conservando el tipo que trajo cada
        /// dato (fechas ISO 8601 como DateTime, numeros como long o decimal). Lo usan los
        /// reportes cuyo diseno depende del tipo de columna.
        /// </summary>
        internal static DataTable ToDtExacto(GalvefenTablaDto dto)
            => ToDtExacto(dto, "RptDiarioContable");

        /// <summary>Diario Contable - Aplicaciones vinculadas al comprobante pagado.</summary>
        public DataTable DiarioContableAplicaciones(int numerocomprobante, int codempresa)
            => ToDtExacto(ServiceLocator.Reportes.DiarioContableAplicaciones(numerocomprobante, codempresa).GetAwaiter().GetResult(), "RptDiarioContableAplicaciones");

        /// <summary>
        /// Every column is object-typed and each cell keeps the CLR type that UnwrapExacto gives
        /// it, so one column may hold a long in one row and a decimal in the next; tableName
        /// becomes the DataTable name, and since AcceptChanges is not called the rows stay Added.
        /// </summary>
        internal static DataTable ToDtExacto(GalvefenTablaDto dto, string tableName)
        {
            var dt = new DataTable(tableName);
            // A null DTO still yields a table carrying the requested name, only with no columns or
            // rows.
            if (dto is null) return dt;

            // object porque aqui CADA celda decide su tipo
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            foreach (var fila in dto.Filas)
            {
                var r = dt.NewRow();
                // Cells are matched to columns by position; extra cells are dropped and missing
                // ones stay DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    r[i] = UnwrapExacto(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// Handles strings, booleans and nulls as Unwrap does, but numbers that are not whole
        /// become decimal instead of double, so 0.1 keeps its exact decimal digits rather than the
        /// nearest binary double.
        /// </summary>
        private static object UnwrapExacto(object v)
        {
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        // un valor fecha 8601 lleva la T como separador directo entre dia y hora
                        // ("yyyy-MM-ddTHH:mm[:ss]"); un string sin T en esa posicion se queda como texto.
                        string s = je.GetString();
                        // The length test comes first so s[10] is never read on a short string:
                        // text shaped yyyy-MM-ddTHH:mm:ss has length 19 and is tried as a date, a
                        // bare yyyy-MM-dd has length 10 and stays text, and text that
                        // TryGetDateTime rejects also stays text.
                        if (s is { Length: > 10 } && s[10] == 'T'
                            && je.TryGetDateTime(out DateTime dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Whole numbers that fit in 64 bits come back as long, e.g. 150 gives
                        // 150L.
                        if (je.TryGetInt64(out long l)) return l;
                        // Fractional numbers, and whole numbers too large for long but within
                        // decimal's range, come back as decimal, e.g. 12.75 gives 12.75m.
                        if (je.TryGetDecimal(out decimal d)) return d;
                        // A number outside decimal's range, such as 1e300, is kept as its raw JSON
                        // text.
                        return je.GetRawText();
                    // True, false, null and structured kinds fall through to Unwrap, which gives
                    // bool, null or the JsonElement itself.
                    default:
                        return Unwrap(v);
                }
            }
            // Values that are not JsonElement go to Unwrap, which returns them unchanged.
            return Unwrap(v);
        }

        /// <summary>
        /// Blocking counterpart of DiarioContaOrigenAsync; the int movbanco comes first and the
        /// string origen second.
        /// </summary>
        public DataTable DiarioContaOrigen(int movbanco, string origen, int codempresa)
            => ToDt(ServiceLocator.Reportes.DiarioContaOrigen(movbanco, origen, codempresa).GetAwaiter().GetResult());

        public DataTable ReciboDeCobroDocum(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
            => ToDt(ServiceLocator.Reportes.ReciboDeCobroDocum(fechaini, fechafin, codempresa, forma1, forma2).GetAwaiter().GetResult());

        public DataTable ReciboDeCobroForma(string fechaini, string fechafin, int codempresa)
            => ToDt(ServiceLocator.Reportes.ReciboDeCobroForma(fechaini, fechafin, codempresa).GetAwaiter().GetResult());

        public DataTable ReciboDePagoDocumP(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
            => ToDt(ServiceLocator.Reportes.ReciboDePagoDocumP(fechaini, fechafin, codempresa, forma1, forma2).GetAwaiter().GetResult());

        public DataTable ReciboDePagoForma(string fechaini, string fechafin, int codempresa)
            => ToDt(ServiceLocator.Reportes.ReciboDePagoForma(fechaini, fechafin, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking counterpart of Guias_PivotAsync; mes, anio and codempresa are forwarded in that
        /// order.
        /// </summary>
        public DataTable Guias_Pivot(int mes, int anio, int codempresa)
            => ToDt(ServiceLocator.Reportes.Guias_Pivot(mes, anio, codempresa).GetAwaiter().GetResult());

        public DataTable GastosPivot(string guia, int codempresa)
            => ToDt(ServiceLocator.Reportes.GastosPivot(guia, codempresa).GetAwaiter().GetResult());

        public DataTable GastosPivotMes(int mes, int codempresa)
            => ToDt(ServiceLocator.Reportes.GastosPivotMes(mes, codempresa).GetAwaiter().GetResult());

        public DataTable VentasPivot(string guia, int codempresa)
            => ToDt(ServiceLocator.Reportes.VentasPivot(guia, codempresa).GetAwaiter().GetResult());

        public DataTable VentasPivotMES(int mes, int codempresa)
            => ToDt(ServiceLocator.Reportes.VentasPivotMES(mes, codempresa).GetAwaiter().GetResult());

        public DataTable VentasCantidadTotalPivot(string guia, int codempresa)
            => ToDt(ServiceLocator.Reportes.VentasCantidadTotalPivot(guia, codempresa).GetAwaiter().GetResult());

        public DataTable VentasValorizadoTotalPivot(string guia, int codempresa)
            => ToDt(ServiceLocator.Reportes.VentasValorizadoTotalPivot(guia, codempresa).GetAwaiter().GetResult());

        public DataTable VentasDETALLADAPivot(string guia, int codempresa)
            => ToDt(ServiceLocator.Reportes.VentasDETALLADAPivot(guia, codempresa).GetAwaiter().GetResult());

        public DataTable VentasLineas_2(int anio, int codempresa)
            => ToDt(ServiceLocator.Reportes.VentasLineas_2(anio, codempresa).GetAwaiter().GetResult());

        public DataTable RetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.RetencionPronosticos(codempresa, sucursal, fechaini, fechafin)
                .GetAwaiter().GetResult());

        public DataTable VentasyRetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.VentasyRetencionPronosticos(codempresa, sucursal, fechaini, fechafin)
                .GetAwaiter().GetResult());

        public DataTable RetencionCxC(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.RetencionCxC(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable RetencionCxCTarifaCero(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.RetencionCxCTarifaCero(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable RetencionCxP(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.RetencionCxP(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        /// <summary>
        /// Grid variant converted with ToDtTipado, as in RetencionCxP_GRIDAsync, so it differs in
        /// column types and row state from the plain RetencionCxP above.
        /// </summary>
        public DataTable RetencionCxP_GRID(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(ServiceLocator.Reportes.RetencionCxP_GRID(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable AnalisisVencimiento(int codempresa, string fecha, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.AnalisisVencimiento(codempresa, fecha, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable AnalisisVencimientoMP(int codempresa, string fecha, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.AnalisisVencimientoMP(codempresa, fecha, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable AnalisisVencimientoCxC(int codempresa, string fecha, string codcliente)
            => ToDt(ServiceLocator.Reportes.AnalisisVencimientoCxC(codempresa, fecha, codcliente).GetAwaiter().GetResult());

        public DataTable EstadoProveedor(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.EstadoProveedor(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable EstadoProveedorMP(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.EstadoProveedorMP(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable EstadoCliente(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.EstadoCliente(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable EstadoClienteAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => ToDt(ServiceLocator.Reportes.EstadoClienteAllCategoria(codempresa, fechaini, fechafin, codproveedor, sucursal).GetAwaiter().GetResult());

        public DataTable RecibosCobroCliente(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => ToDt(ServiceLocator.Reportes.RecibosCobroCliente(codempresa, fechaini, fechafin, codproveedor, sucursal).GetAwaiter().GetResult());

        public DataTable RecibosCobroClienteVacio(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => ToDt(ServiceLocator.Reportes.RecibosCobroClienteVacio(codempresa, fechaini, fechafin, codproveedor, sucursal).GetAwaiter().GetResult());

        public DataTable RecibosPagosProveedorAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.RecibosPagosProveedorAllCategoria(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable RecibosPagosProveedorAllPagos(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDt(ServiceLocator.Reportes.RecibosPagosProveedorAllPagos(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        /// <summary>
        /// Same ToDtTipado conversion as ListadoAdelantosAsync; a column whose first non-null value
        /// is a string, or that holds no data at all, comes back string-typed.
        /// </summary>
        public DataTable ListadoAdelantos(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDtTipado(ServiceLocator.Reportes.ListadoAdelantos(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable ReportePagoPlanificado(int codempresa, string fechaini, string fechafin, string codproveedor)
            => ToDtTipado(ServiceLocator.Reportes.ReportePagoPlanificado(codempresa, fechaini, fechafin, codproveedor).GetAwaiter().GetResult());

        public DataTable ReportePagoPlanificado1(int codempresa, string fechaini, string fechafin, string codproveedor, int pagado)
            => ToDtTipado(ServiceLocator.Reportes.ReportePagoPlanificado1(codempresa, fechaini, fechafin, codproveedor, pagado).GetAwaiter().GetResult());

        public DataTable ListadoCompras(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(ServiceLocator.Reportes.ListadoCompras(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable ListadoLiq(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(ServiceLocator.Reportes.ListadoLiq(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable ListadoComprasNC(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(ServiceLocator.Reportes.ListadoComprasNC(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable ListadoFacturas2(int codempresa, string fechaini, string fechafin, string serie, string sucursal, int autorizado)
            => ToDtTipado(ServiceLocator.Reportes.ListadoFacturas2(codempresa, fechaini, fechafin, serie, sucursal, autorizado).GetAwaiter().GetResult());

        public DataTable VentasX_Cliente(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
            => ToDt(ServiceLocator.Reportes.VentasX_Cliente(codempresa, fechaini, fechafin, cliente, sucursal, autorizado).GetAwaiter().GetResult());

        public DataTable VentasX_ClienteANU_CxC(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
            => ToDt(ServiceLocator.Reportes.VentasX_ClienteANU_CxC(codempresa, fechaini, fechafin, cliente, sucursal, autorizado).GetAwaiter().GetResult());

        /// <summary>Sobrecarga sin filtros de movimiento: solo salidas del almacén (mantiene el comportamiento histórico).</summary>
        public DataTable VentasX_Cliente2(int codempresa, DateTime fechaini, DateTime fechafin, string sucursal)
            => VentasX_Cliente2(codempresa, fechaini, fechafin, sucursal, true, false, false);

        /// <summary>
        /// The four-argument overload above routes here, passing its fourth argument, named
        /// sucursal there, in the codalmacen position with the flags true, false, false, which are
        /// sent as 1, 0, 0.
        /// </summary>
        public DataTable VentasX_Cliente2(int codempresa, DateTime fechaini, DateTime fechafin, string codalmacen, bool incSalidas, bool incEntradas, bool incAjustes)
            => ToDt(ServiceLocator.Reportes.VentasX_Cliente2(codempresa,
                fechaini.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), fechafin.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                codalmacen, incSalidas ? 1 : 0, incEntradas ? 1 : 0, incAjustes ? 1 : 0).GetAwaiter().GetResult());

        public DataTable ListadoFacturasConRetencion(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
            => ToDtTipado(ServiceLocator.Reportes.ListadoFacturasConRetencion(codempresa, fechaini, fechafin, serie, autorizado).GetAwaiter().GetResult());

        public DataTable ListadoFacturasConRetencionDescrip(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
            => ToDtTipado(ServiceLocator.Reportes.ListadoFacturasConRetencionDescrip(codempresa, fechaini, fechafin, serie, autorizado).GetAwaiter().GetResult());

        public DataTable ListadoNotasCredito(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(ServiceLocator.Reportes.ListadoNotasCredito(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable ReporteCtaProducto(int codempresa)
            => ToDtTipado(ServiceLocator.Reportes.ReporteCtaProducto(codempresa).GetAwaiter().GetResult());

        public DataTable Kardex(string codarticulo, int codempresa, string fecha)
            => ToDt(ServiceLocator.Reportes.Kardex(codarticulo, codempresa, fecha).GetAwaiter().GetResult());

        public DataTable KardexUlt(string codarticulo, int codempresa, string fecha)
            => ToDt(ServiceLocator.Reportes.KardexUlt(codarticulo, codempresa, fecha).GetAwaiter().GetResult());

        public DataTable TomaInventario(int codempresa, string codalmacen, string codgrupo, string codsubgrupo, int tipo)
            => ToDt(ServiceLocator.Reportes.TomaInventario(codempresa, codalmacen, codgrupo, codsubgrupo, tipo).GetAwaiter().GetResult());

        public DataTable Toma(int toma, int codempresa)
            => ToDt(ServiceLocator.Reportes.Toma(toma, codempresa).GetAwaiter().GetResult());

        public DataTable Guias(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.Guias(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable AjusteAux(int codajuste, int codempresa)
            => ToDt(ServiceLocator.Reportes.AjusteAux(codajuste, codempresa).GetAwaiter().GetResult());

        public DataTable Ajustes(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.Ajustes(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable Transferencias(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.Transferencias(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable TransferenciasDetalle(int codempresa, string fechaini, string fechafin)
            => ToDt(ServiceLocator.Reportes.TransferenciasDetalle(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable TransferenciasDetalle_Grid(int codempresa, string fechaini, string fechafin)
            => ToDtTipado(ServiceLocator.Reportes.TransferenciasDetalle_Grid(codempresa, fechaini, fechafin).GetAwaiter().GetResult());

        public DataTable ValorInventario(int codempresa, string codalmacen, int MuestraCosto)
            => ToDt(ServiceLocator.Reportes.ValorInventario(codempresa, codalmacen, MuestraCosto).GetAwaiter().GetResult());

        /// <summary>
        /// Sends the cut-off date as yyyy-MM-dd, the same format as ValorInventario2Async.
        /// </summary>
        public DataTable ValorInventario2(int codempresa, string codalmacen, int MuestraCosto, DateTime corte)
            => ToDt(ServiceLocator.Reportes.ValorInventario2(codempresa, codalmacen, MuestraCosto, corte.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)).GetAwaiter().GetResult());

        public DataTable PlanContable(int codempresa)
            => ToDt(ServiceLocator.Reportes.PlanContable(codempresa).GetAwaiter().GetResult());

        public DataTable Gerencial(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(ServiceLocator.Reportes.Gerencial(codempresa, fechaini, fechafin, sucursal).GetAwaiter().GetResult());

        public DataTable GerencialGrupo(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(ServiceLocator.Reportes.GerencialGrupo(codempresa, fechaini, fechafin, sucursal).GetAwaiter().GetResult());

        public DataTable GerencialSubgrupo(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(ServiceLocator.Reportes.GerencialSubgrupo(codempresa, fechaini, fechafin, sucursal).GetAwaiter().GetResult());

        public DataTable GerencialCliente(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(ServiceLocator.Reportes.GerencialCliente(codempresa, fechaini, fechafin, sucursal).GetAwaiter().GetResult());

        public DataTable GerencialParroqua(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(ServiceLocator.Reportes.GerencialParroqua(codempresa, fechaini, fechafin, sucursal).GetAwaiter().GetResult());

        public DataTable CorregirCostosLibroVentas(int codempresa, string fechaini, string fechafin, string sucursal)
            => ToDt(ServiceLocator.Reportes.CorregirCostosLibroVentas(codempresa, fechaini, fechafin, sucursal).GetAwaiter().GetResult());

        public DataTable DashInv_ListarAlmacenes(int codempresa)
            => ToDt(ServiceLocator.Reportes.DashInv_ListarAlmacenes(codempresa).GetAwaiter().GetResult());

        public DataTable DashInv_StockBajo(int codempresa, string codalmacen)
            => ToDt(ServiceLocator.Reportes.DashInv_StockBajo(codempresa, codalmacen).GetAwaiter().GetResult());

        public DataTable DashInv_Rotacion(int codempresa, string codalmacen, int dias)
            => ToDt(ServiceLocator.Reportes.DashInv_Rotacion(codempresa, codalmacen, dias).GetAwaiter().GetResult());

        /// <summary>
        /// Both dates become yyyyMMdd strings as in DashInv_TransferenciasAsync, so any time of day
        /// is dropped.
        /// </summary>
        public DataTable DashInv_Transferencias(int codempresa, DateTime fechaini, DateTime fechafin, string codalmacen, string status)
            => ToDt(ServiceLocator.Reportes.DashInv_Transferencias(codempresa, fechaini.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), fechafin.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), codalmacen, status).GetAwaiter().GetResult());

        public DataTable Cotizacion(int codfactura, int codempresa, double montopagado, double vuelto)
            => ToDt(ServiceLocator.Reportes.Cotizacion(codfactura, codempresa, montopagado, vuelto).GetAwaiter().GetResult());

        public DataTable HojaProduccion(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.HojaProduccion(codempresa, numero).GetAwaiter().GetResult());

        public DataTable RecepcionMantenimiento(int numero, int codempresa)
            => ToDt(ServiceLocator.Reportes.RecepcionMantenimiento(numero, codempresa).GetAwaiter().GetResult());

        public DataTable Horas(int registro, int codempresa)
            => ToDt(ServiceLocator.Reportes.Horas(registro, codempresa).GetAwaiter().GetResult());

        public DataTable RolGeneral(int rol, int codempresa)
            => ToDt(ServiceLocator.Reportes.RolGeneral(rol, codempresa).GetAwaiter().GetResult());

        public DataTable Rol(string codempleado, int rol, int codempresa)
            => ToDt(ServiceLocator.Reportes.Rol(codempleado, rol, codempresa).GetAwaiter().GetResult());

        public DataTable RolQuincena(string codempleado, int rol, int codempresa)
            => ToDt(ServiceLocator.Reportes.RolQuincena(codempleado, rol, codempresa).GetAwaiter().GetResult());

        public DataTable RolGeneralQuincena(int rol, int codempresa)
            => ToDt(ServiceLocator.Reportes.RolGeneralQuincena(rol, codempresa).GetAwaiter().GetResult());

        public DataTable PrestamoActual(int codempresa, int mes, int anio, string codempleado)
            => ToDt(ServiceLocator.Reportes.PrestamoActual(codempresa, mes, anio, codempleado).GetAwaiter().GetResult());

        public DataTable DescuentosAllEmpleado(int rol, int codempresa)
            => ToDt(ServiceLocator.Reportes.DescuentosAllEmpleado(rol, codempresa).GetAwaiter().GetResult());

        public DataTable FlujoCaja(string codcaja, int codempresa, int anio)
            => ToDt(ServiceLocator.Reportes.FlujoCaja(codcaja, codempresa, anio).GetAwaiter().GetResult());

        public DataTable EstadoCtaBco(string codcuenta, string fechaini, string fechafin, int codempresa)
            => ToDt(ServiceLocator.Reportes.EstadoCtaBco(codcuenta, fechaini, fechafin, codempresa).GetAwaiter().GetResult());

        public DataTable EstadoCtaBco_DescripcionExtendida(string codcuenta, string fechaini, string fechafin, int codempresa)
            => ToDt(ServiceLocator.Reportes.EstadoCtaBco_DescripcionExtendida(codcuenta, fechaini, fechafin, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Estado de cuenta de caja.
        /// </summary>
        public DataTable EstadoCtaCja(string codcuenta, string fechaini, string fechafin, int codempresa)
            => ToDt(ServiceLocator.Reportes.EstadoCtaCja(codcuenta, fechaini, fechafin, codempresa).GetAwaiter().GetResult());

        public DataTable MovBancoDiarioEmpleados(int movbanco, int codempresa)
            => ToDt(ServiceLocator.Reportes.MovBancoDiarioEmpleados(movbanco, codempresa).GetAwaiter().GetResult());

        public DataTable MovBancoDiarioEmpleadosV2(int movbanco, int codempresa)
            => ToDt(ServiceLocator.Reportes.MovBancoDiarioEmpleadosV2(movbanco, codempresa).GetAwaiter().GetResult());

        public DataTable MovBancoDiarioEmpleadosV2_Reverso(int movbanco, int codempresa)
            => ToDt(ServiceLocator.Reportes.MovBancoDiarioEmpleadosV2_Reverso(movbanco, codempresa).GetAwaiter().GetResult());

        public DataTable Conciliacion(int codconciliacion, string Conciliado, int codempresa)
            => ToDt(ServiceLocator.Reportes.Conciliacion(codconciliacion, Conciliado, codempresa).GetAwaiter().GetResult());

        public DataTable CierreDeCaja(int codarqueo, int codempresa)
            => ToDt(ServiceLocator.Reportes.CierreDeCaja(codarqueo, codempresa).GetAwaiter().GetResult());

        public DataTable CierredeCajaPronostico(int codarqueo, int codempresa)
            => ToDt(ServiceLocator.Reportes.CierredeCajaPronostico(codarqueo, codempresa).GetAwaiter().GetResult());

        public DataTable ArqueoReportado(int arqueo, int codempresa)
            => ToDt(ServiceLocator.Reportes.ArqueoReportado(arqueo, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Sobrecarga sincronica del stored procedure legacy rptCheque.
        /// </summary>
        public DataTable Cheque(string origen, int codorigen, int codpago, int registro, int codempresa)
            => ToDt(ServiceLocator.Reportes.Cheque(origen, codorigen, codpago, registro, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Version asincrona de <see cref="Cheque"/>.
        /// </summary>
        public async Task<DataTable> ChequeAsync(string origen, int codorigen, int codpago, int registro, int codempresa)
            => ToDt(await ServiceLocator.Reportes.Cheque(origen, codorigen, codpago, registro, codempresa));

        /// <summary>
        /// Unlike ChequeAsync just above, which awaits without ConfigureAwait(false) and so resumes
        /// its ToDt call on the caller's captured context when there is one, this blocking form
        /// converts on the calling thread after GetResult returns.
        /// </summary>
        public DataTable ChequeMP(string origen, int codorigen, int codpago, int registro, int codempresa)
            => ToDt(ServiceLocator.Reportes.ChequeMP(origen, codorigen, codpago, registro, codempresa).GetAwaiter().GetResult());

        public DataTable ChequePorMovimientoBanco(int codmovimientobanco, int codempresa)
            => ToDt(ServiceLocator.Reportes.ChequePorMovimientoBanco(codmovimientobanco, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// ProvisionCO calls its own service member; the Provision, ProvisionAsync and
        /// ProvisionLegacyAsync wrappers all share the Provision member and ToDt, while
        /// ProvisionPagosAsync uses ToDtExacto with a table name.
        /// </summary>
        public DataTable ProvisionCO(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.ProvisionCO(codempresa, numero).GetAwaiter().GetResult());

        public DataTable Transferencia(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.Transferencia(codempresa, numero).GetAwaiter().GetResult());

        public DataTable ResumenCO(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.ResumenCO(codempresa, numero).GetAwaiter().GetResult());

        public DataTable OC(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.OC(codempresa, numero).GetAwaiter().GetResult());

        public DataTable OCMP(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.OCMP(codempresa, numero).GetAwaiter().GetResult());

        /// <summary>
        /// Sobrecarga sincronica del stored procedure Rpt_Provision legacy.
        /// </summary>
        public DataTable Provision(int codempresa, int numero)
            => ToDt(ServiceLocator.Reportes.Provision(codempresa, numero).GetAwaiter().GetResult());

        /// <summary>Version asincrona del stored procedure legacy <see cref="Provision"/>.</summary>
        public async Task<DataTable> ProvisionAsync(int codempresa, int numero)
            => ToDt(await ServiceLocator.Reportes.Provision(codempresa, numero).ConfigureAwait(false));

        public DataTable Adelanto(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.Adelanto(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable AdelantoMP(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.AdelantoMP(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable AdelantoCliente(int codcobro, int codempresa)
            => ToDt(ServiceLocator.Reportes.AdelantoCliente(codcobro, codempresa).GetAwaiter().GetResult());

        public DataTable Pago(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.Pago(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable PagoAux(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.PagoAux(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable PagoMP(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.PagoMP(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable PagoSolicitud2(int codigo, int codempresa)
            => ToDt(ServiceLocator.Reportes.PagoSolicitud2(codigo, codempresa).GetAwaiter().GetResult());

        public DataTable PagoLiquidacionTransporte(int codpago, int codempresa)
            => ToDt(ServiceLocator.Reportes.PagoLiquidacionTransporte(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable Cobro(int codcobro, int codempresa)
            => ToDt(ServiceLocator.Reportes.Cobro(codcobro, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Last blocking wrapper; like most of them it ends in ToDt, so its columns are
        /// object-typed and its rows stay Added.
        /// </summary>
        public DataTable Cobro2(int codcobro, int codempresa)
            => ToDt(ServiceLocator.Reportes.Cobro2(codcobro, codempresa).GetAwaiter().GetResult());

        // ------------------------------ Conversion (solo lectura) --------------------------------

        /// <summary>
        /// Filas sin forzar tipos: todas las columnas son <c>object</c> y cada celda se queda con
        /// el valor que le da <see cref="Unwrap"/>. Los nombres de columna repetidos se resuelven
        /// con <c>DataColumnDedupExtensions.AddDedup</c>.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO gives an empty table rather than null, so callers can read Rows.Count
            // without a null check.
            if (dto is null) return dt;

            // object porque aqui NO hay que forzar nada
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            // Rows are built in DTO order; with columns a, b and c, a row of four cells fills a, b
            // and c and drops the fourth, and a row of two cells leaves c at DBNull.
            foreach (var fila in dto.Filas)
            {
                var r = dt.NewRow();
                // Unwrap turns JsonElement cells into long, double, bool, string or DateTime; its
                // null for a JSON null is stored as DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++) r[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            // AcceptChanges is not called here, so every row keeps RowState Added.
            return dt;
        }

        /// <summary>
        /// Version para grids: cada columna se declara <c>string</c> cuando su primer dato no nulo
        /// es texto o cuando no trae ningun dato; en otro caso se declara <c>object</c>.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto is null) return dt;

            // The column count comes from the DTO header and each row is read into an array of
            // that size, so short rows get null slots and long rows are cut.
            int ncols = dto.Columnas.Count;
            // All rows are unwrapped before any column is declared, because a column's type
            // depends on values found in the rows; the unwrapped values wait in celdas until the
            // table is filled.
            var celdas = new List<object[]>();
            foreach (var fila in dto.Filas)
            {
                var vals = new object[ncols];
                for (int i = 0; i < ncols && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                celdas.Add(vals);
            }

            // For each column the rows are scanned until the first non-null value, and that single
            // value decides the type.
            for (int i = 0; i < ncols; i++)
            {
                bool hayDato = false, esTexto = false;
                foreach (var vals in celdas)
                {
                    if (vals[i] is null) continue;
                    hayDato = true;
                    // Only the first non-null value is checked: values null, "x", 5 give a string
                    // column, while null, 5, "x" give an object column; dates come from Unwrap as
                    // DateTime, so a date column becomes object.
                    esTexto = vals[i] is string;
                    break;
                }
                // An all-null or row-less column is declared string; a column whose first value is
                // a number, bool or DateTime is declared object.
                dt.Columns.AddDedup(dto.Columnas[i], esTexto || !hayDato ? typeof(string) : typeof(object));
            }

            // Values are written back by position, with null stored as DBNull.
            foreach (var vals in celdas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < ncols; i++) r[i] = vals[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            // ya salen tipados del servidor: no hace falta que el DataTable los tenga modificados
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Convierte un valor de servidor a su tipo nativo: los textos con fecha ISO 8601 y
        /// hora pasan a <see cref="DateTime"/>, los numeros a <c>long</c> o <c>double</c> y los
        /// valores logicos a <c>bool</c>.
        /// </summary>
        private static object Unwrap(object v)
        {
            // Only JsonElement values are translated, and the switch maps each JSON kind to one
            // CLR type.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        string s = je.GetString();
                        // Same date rule as UnwrapExacto: longer than ten characters, T at index
                        // 10 and accepted by TryGetDateTime; otherwise the text is returned
                        // unchanged.
                        if (s is { Length: > 10 } && s[10] == 'T'
                            && je.TryGetDateTime(out DateTime fecha)) return fecha;
                        return s;
                    case JsonValueKind.Number:
                        // Whole numbers in the long range come back as long, e.g. 7 gives 7L.
                        if (je.TryGetInt64(out long l)) return l;
                        // Other numbers come back as double, so 0.1 becomes the nearest double
                        // rather than an exact decimal; this is where UnwrapExacto differs.
                        if (je.TryGetDouble(out double d)) return d;
                        // If TryGetDouble fails the raw JSON text is returned instead.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and an Undefined element are returned as the JsonElement
                    // itself.
                    default: return v;
                }
            }
            // Values that are not JsonElement pass through unchanged.
            return v;
        }
    }
}
