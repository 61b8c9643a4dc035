/*
 * Declares the asynchronous reporting contract. Each member takes report filters and returns a
 * Task, and most resolve to one GalvefenTablaDto. Every member except LibroMayorTipodeCuenta takes
 * an int codempresa, so results are scoped per company by whatever class implements this
 * interface. Dates cross this boundary as strings (fechaini, fechafin, fecha), not DateTime, so
 * callers and the implementation must agree on one text format. The interface declares no shared
 * state and no required call order. Any member added here without a body must be implemented by
 * every implementing class before the code compiles.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IReportesService
    {
        /// <summary>
        /// codfactura and codempresa are both int and sit side by side, so swapping them
        /// positionally still compiles; named arguments prevent that. montopagado and vuelto travel
        /// as double. The contract takes both values rather than deriving one from the other.
        /// </summary>
        Task<GalvefenTablaDto> Factura(int codfactura, int codempresa, double montopagado, double vuelto);
        Task<GalvefenTablaDto> FacturaRide(int codfactura, int codempresa, double montopagado, double vuelto);
        /// <summary>
        /// FacturaContable takes no amounts, unlike Factura and FacturaRide, so callers cannot pass
        /// montopagado or vuelto to it.
        /// </summary>
        Task<GalvefenTablaDto> FacturaContable(int codfactura, int codempresa);
        /// <summary>
        /// Cotizacion2 and Cotizacion3, and Cotizacion further down, have exactly Factura's
        /// parameter list. A call site therefore picks the variant only by method name, and the
        /// compiler cannot flag a wrong choice.
        /// </summary>
        Task<GalvefenTablaDto> Cotizacion2(int codfactura, int codempresa, double montopagado, double vuelto);
        Task<GalvefenTablaDto> Cotizacion3(int codfactura, int codempresa, double montopagado, double vuelto);

        /// <summary>
        /// Here the record identifier movcaja comes first and codempresa second. tipo and sucursal
        /// are free strings whose accepted values the signature does not restrict.
        /// </summary>
        Task<GalvefenTablaDto> RetencionCaja(int movcaja, int codempresa, string tipo, string sucursal);
        Task<GalvefenTablaDto> MovBancoDiarioEmpleados2(int movbanco, int codempresa);

        /// <summary>
        /// Five string filters (the date pair, cliente, sucursal, vendedor) are followed by two int
        /// parameters, lendoc and lendoc2. Because those two are same-typed neighbours, passing
        /// them in the wrong order compiles without warning.
        /// </summary>
        Task<GalvefenTablaDto> VentasX_Cliente_Consultas(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, string vendedor, int lendoc, int lendoc2);
        /// <summary>
        /// DiarioVentas, DiarioVenta_Grid and DiarioVentasPronostico take only a start date,
        /// fechaini, and no end date.
        /// </summary>
        Task<GalvefenTablaDto> DiarioVentas(int codempresa, string fechaini, string sucursal);
        Task<GalvefenTablaDto> DiarioVenta_Grid(int codempresa, string fechaini, string sucursal);
        Task<GalvefenTablaDto> DiarioVentasPronostico(int codempresa, string fechaini, string sucursal);

        /// <summary>
        /// This member and the other BalanceGeneral variants, together with
        /// BalanceComprobacion_async and several BalanceResultado members, share one (codempresa,
        /// fechaini, fechafin, numero) list. Switching versions at a call site means changing only
        /// the method name.
        /// </summary>
        Task<GalvefenTablaDto> BalanceGeneral_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceGeneral2025_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceGeneral2026_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceGeneral2026_Dif_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceGeneral2026_Cte_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceGeneralCompleto_async(int codempresa, string fechaini, string fechafin, int numero);
        /// <summary>
        /// anio is passed separately from fechaini and fechafin, so nothing in the signature ties
        /// the year to the date range. arrastrar is an int rather than bool, so any integer is
        /// accepted at compile time.
        /// </summary>
        Task<GalvefenTablaDto> LibroMayor_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar);
        Task<GalvefenTablaDto> LibroMayor2025_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar);
        /// <summary>
        /// auxiliar is optional and defaults to an empty string. C# copies an optional default into
        /// each call site at compile time, so a changed default reaches callers only after they are
        /// rebuilt.
        /// </summary>
        Task<GalvefenTablaDto> LibroMayorV2_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar, string codcuenta2, string modo, string auxiliar = "");
        /// <summary>
        /// codcuentaresultados is optional with the same compile-time default rule. operacion and
        /// codcentrocostos are free strings.
        /// </summary>
        Task<GalvefenTablaDto> PreviewCierreAperturaV2_async(int codempresa, int anio, string operacion, string codcentrocostos, string codcuentaresultados = "");
        /// <summary>
        /// This is the only member without codempresa and the only one resolving to a string
        /// instead of a table. As far as the signature shows, its result depends on codcuenta
        /// alone.
        /// </summary>
        Task<string> LibroMayorTipodeCuenta(string codcuenta);
        /// <summary>
        /// BalanceGeneral and BalanceGeneral_async have identical parameters and both return a
        /// Task. The _async suffix is only part of the name, and the same holds for the
        /// BalanceResultado2 pair.
        /// </summary>
        Task<GalvefenTablaDto> BalanceGeneral(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceComprobacion_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceResultadoAnual_async(int codempresa, string fechaini, string fechafin, int numero);
        /// <summary>
        /// Same filters as the other balance members, plus a centro string.
        /// </summary>
        Task<GalvefenTablaDto> BalanceResultado_Centro_async(int codempresa, string fechaini, string fechafin, int numero, string centro);
        Task<GalvefenTablaDto> BalanceResultado2_async(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceResultado2(int codempresa, string fechaini, string fechafin, int numero);
        Task<GalvefenTablaDto> BalanceResultado2_Dif_async(int codempresa, string fechaini, string fechafin, int numero);
        /// <summary>
        /// Takes only codempresa and anio, with no date strings, unlike
        /// BalanceResultadoAnual_async.
        /// </summary>
        Task<GalvefenTablaDto> BalanceResultadoAnual2025_async(int codempresa, int anio);
        /// <summary>
        /// This member and the next return a List of GalvefenTablaDto rather than one table. nivel
        /// and anioDesde are their only filters, and the number of entries is set by the
        /// implementation.
        /// </summary>
        Task<System.Collections.Generic.List<GalvefenTablaDto>> BalanceGeneralComparativoAnios_async(int codempresa, int nivel, int anioDesde);
        Task<System.Collections.Generic.List<GalvefenTablaDto>> EstadoResultadoComparativoAnios_async(int codempresa, int nivel, int anioDesde);
        Task<GalvefenTablaDto> LibroMayor2026_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar);
        /// <summary>
        /// Same as LibroMayor2026_async plus a second account code, codcuenta2, placed last.
        /// </summary>
        Task<GalvefenTablaDto> LibroMayorBetween_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar, string codcuenta2);
        Task<GalvefenTablaDto> LibroDiario_async(int codempresa, string fechaini, string fechafin);
        /// <summary>
        /// Adds origen and centro string filters to the plain date-range journal.
        /// </summary>
        Task<GalvefenTablaDto> LibroDiarioOrigen_async(int codempresa, string fechaini, string fechafin, string origen, string centro);

        Task<GalvefenTablaDto> AsientoGeneral(int codpago, int codempresa);
        Task<GalvefenTablaDto> DiarioContable(int numerocomprobante, int codempresa);
        Task<GalvefenTablaDto> DiarioContableAplicaciones(int numerocomprobante, int codempresa);
        /// <summary>
        /// DiarioContaOrigen inserts origen between movbanco and codempresa, so here codempresa is
        /// the last argument, unlike the three lookups above.
        /// </summary>
        Task<GalvefenTablaDto> DiarioContaOrigen(int movbanco, string origen, int codempresa);

        /// <summary>
        /// The receipt members put the date pair first and codempresa third. forma1 and forma2 are
        /// adjacent strings, so their order is not checked by the compiler.
        /// </summary>
        Task<GalvefenTablaDto> ReciboDeCobroDocum(string fechaini, string fechafin, int codempresa, string forma1, string forma2);
        Task<GalvefenTablaDto> ReciboDeCobroForma(string fechaini, string fechafin, int codempresa);
        Task<GalvefenTablaDto> ReciboDePagoDocumP(string fechaini, string fechafin, int codempresa, string forma1, string forma2);
        Task<GalvefenTablaDto> ReciboDePagoForma(string fechaini, string fechafin, int codempresa);

        /// <summary>
        /// Guias_Pivot takes mes and anio as ints, while GastosPivotMes and VentasPivotMES take mes
        /// with no year.
        /// </summary>
        Task<GalvefenTablaDto> Guias_Pivot(int mes, int anio, int codempresa);
        Task<GalvefenTablaDto> GastosPivot(string guia, int codempresa);
        Task<GalvefenTablaDto> GastosPivotMes(int mes, int codempresa);

        /// <summary>
        /// The guia-based pivots filter by a string guia, not by an int identifier.
        /// </summary>
        Task<GalvefenTablaDto> VentasPivot(string guia, int codempresa);
        Task<GalvefenTablaDto> VentasPivotMES(int mes, int codempresa);
        Task<GalvefenTablaDto> VentasCantidadTotalPivot(string guia, int codempresa);
        Task<GalvefenTablaDto> VentasValorizadoTotalPivot(string guia, int codempresa);
        Task<GalvefenTablaDto> VentasDETALLADAPivot(string guia, int codempresa);

        Task<GalvefenTablaDto> VentasLineas_2(int anio, int codempresa);

        Task<GalvefenTablaDto> RetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin);
        Task<GalvefenTablaDto> VentasyRetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin);

        Task<GalvefenTablaDto> RetencionCxC(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> RetencionCxCTarifaCero(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> RetencionCxP(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> RetencionCxP_GRID(int codempresa, string fechaini, string fechafin);

        /// <summary>
        /// AnalisisVencimiento and AnalisisVencimientoMP take both fecha and fechafin, while
        /// AnalisisVencimientoCxC takes only fecha and a codcliente.
        /// </summary>
        Task<GalvefenTablaDto> AnalisisVencimiento(int codempresa, string fecha, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> AnalisisVencimientoMP(int codempresa, string fecha, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> AnalisisVencimientoCxC(int codempresa, string fecha, string codcliente);

        Task<GalvefenTablaDto> EstadoProveedor(int codempresa, string fechaini, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> EstadoProveedorMP(int codempresa, string fechaini, string fechafin, string codproveedor);
        /// <summary>
        /// EstadoCliente names its party filter codproveedor, as its neighbours do, so any named
        /// argument must use that name.
        /// </summary>
        Task<GalvefenTablaDto> EstadoCliente(int codempresa, string fechaini, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> EstadoClienteAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal);
        Task<GalvefenTablaDto> RecibosCobroCliente(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal);
        Task<GalvefenTablaDto> RecibosCobroClienteVacio(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal);
        Task<GalvefenTablaDto> RecibosPagosProveedorAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> RecibosPagosProveedorAllPagos(int codempresa, string fechaini, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> ListadoAdelantos(int codempresa, string fechaini, string fechafin, string codproveedor);
        Task<GalvefenTablaDto> ReportePagoPlanificado(int codempresa, string fechaini, string fechafin, string codproveedor);
        /// <summary>
        /// Same as ReportePagoPlanificado plus an int pagado; any integer compiles.
        /// </summary>
        Task<GalvefenTablaDto> ReportePagoPlanificado1(int codempresa, string fechaini, string fechafin, string codproveedor, int pagado);

        Task<GalvefenTablaDto> ListadoCompras(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> ListadoLiq(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> ListadoComprasNC(int codempresa, string fechaini, string fechafin);
        /// <summary>
        /// autorizado is an int flag. Its accepted values are left to the implementation.
        /// </summary>
        Task<GalvefenTablaDto> ListadoFacturas2(int codempresa, string fechaini, string fechafin, string serie, string sucursal, int autorizado);
        Task<GalvefenTablaDto> VentasX_Cliente(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado);
        Task<GalvefenTablaDto> VentasX_ClienteANU_CxC(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado);
        /// <summary>
        /// incSalidas, incEntradas and incAjustes are three adjacent ints, so a call that swaps
        /// them still compiles.
        /// </summary>
        Task<GalvefenTablaDto> VentasX_Cliente2(int codempresa, string fechaini, string fechafin, string codalmacen, int incSalidas, int incEntradas, int incAjustes);
        Task<GalvefenTablaDto> ListadoFacturasConRetencion(int codempresa, string fechaini, string fechafin, string serie, int autorizado);
        Task<GalvefenTablaDto> ListadoFacturasConRetencionDescrip(int codempresa, string fechaini, string fechafin, string serie, int autorizado);
        Task<GalvefenTablaDto> ListadoNotasCredito(int codempresa, string fechaini, string fechafin);

        Task<GalvefenTablaDto> ReporteCtaProducto(int codempresa);
        /// <summary>
        /// Kardex and KardexUlt put codarticulo first and take a single fecha, with no range.
        /// </summary>
        Task<GalvefenTablaDto> Kardex(string codarticulo, int codempresa, string fecha);
        Task<GalvefenTablaDto> KardexUlt(string codarticulo, int codempresa, string fecha);
        /// <summary>
        /// codalmacen, codgrupo and codsubgrupo are adjacent strings followed by an int tipo.
        /// </summary>
        Task<GalvefenTablaDto> TomaInventario(int codempresa, string codalmacen, string codgrupo, string codsubgrupo, int tipo);
        Task<GalvefenTablaDto> Toma(int toma, int codempresa);
        Task<GalvefenTablaDto> Guias(int codempresa, string fechaini, string fechafin);

        Task<GalvefenTablaDto> AjusteAux(int codajuste, int codempresa);
        Task<GalvefenTablaDto> Ajustes(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> Transferencias(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> TransferenciasDetalle(int codempresa, string fechaini, string fechafin);
        Task<GalvefenTablaDto> TransferenciasDetalle_Grid(int codempresa, string fechaini, string fechafin);

        /// <summary>
        /// MuestraCosto is an int. ValorInventario2 adds a string corte after it.
        /// </summary>
        Task<GalvefenTablaDto> ValorInventario(int codempresa, string codalmacen, int MuestraCosto);
        Task<GalvefenTablaDto> ValorInventario2(int codempresa, string codalmacen, int MuestraCosto, string corte);
        Task<GalvefenTablaDto> PlanContable(int codempresa);

        /// <summary>
        /// The Gerencial members and CorregirCostosLibroVentas share one (codempresa, fechaini,
        /// fechafin, sucursal) list.
        /// </summary>
        Task<GalvefenTablaDto> Gerencial(int codempresa, string fechaini, string fechafin, string sucursal);
        Task<GalvefenTablaDto> GerencialGrupo(int codempresa, string fechaini, string fechafin, string sucursal);
        Task<GalvefenTablaDto> GerencialSubgrupo(int codempresa, string fechaini, string fechafin, string sucursal);
        Task<GalvefenTablaDto> GerencialCliente(int codempresa, string fechaini, string fechafin, string sucursal);
        Task<GalvefenTablaDto> GerencialParroqua(int codempresa, string fechaini, string fechafin, string sucursal);
        Task<GalvefenTablaDto> CorregirCostosLibroVentas(int codempresa, string fechaini, string fechafin, string sucursal);

        Task<GalvefenTablaDto> DashInv_ListarAlmacenes(int codempresa);
        Task<GalvefenTablaDto> DashInv_StockBajo(int codempresa, string codalmacen);
        /// <summary>
        /// dias is an int window. codalmacen is a string, as in the other DashInv filters.
        /// </summary>
        Task<GalvefenTablaDto> DashInv_Rotacion(int codempresa, string codalmacen, int dias);
        Task<GalvefenTablaDto> DashInv_Transferencias(int codempresa, string fechaini, string fechafin, string codalmacen, string status);
        Task<GalvefenTablaDto> Cotizacion(int codfactura, int codempresa, double montopagado, double vuelto);
        Task<GalvefenTablaDto> HojaProduccion(int codempresa, int numero);

        Task<GalvefenTablaDto> RecepcionMantenimiento(int numero, int codempresa);
        Task<GalvefenTablaDto> Horas(int registro, int codempresa);

        Task<GalvefenTablaDto> RolGeneral(int rol, int codempresa);
        /// <summary>
        /// RolQuincena and Rol take the employee code as a string before the int rol.
        /// </summary>
        Task<GalvefenTablaDto> RolQuincena(string codempleado, int rol, int codempresa);
        Task<GalvefenTablaDto> RolGeneralQuincena(int rol, int codempresa);
        Task<GalvefenTablaDto> Rol(string codempleado, int rol, int codempresa);
        /// <summary>
        /// mes and anio are separate ints here rather than a date string.
        /// </summary>
        Task<GalvefenTablaDto> PrestamoActual(int codempresa, int mes, int anio, string codempleado);
        Task<GalvefenTablaDto> DescuentosAllEmpleado(int rol, int codempresa);
        /// <summary>
        /// codcaja is a string and comes before codempresa, followed by an int anio.
        /// </summary>
        Task<GalvefenTablaDto> FlujoCaja(string codcaja, int codempresa, int anio);

        /// <summary>
        /// The account-statement members put codcuenta and the date pair first and codempresa last.
        /// </summary>
        Task<GalvefenTablaDto> EstadoCtaBco(string codcuenta, string fechaini, string fechafin, int codempresa);
        Task<GalvefenTablaDto> EstadoCtaBco_DescripcionExtendida(string codcuenta, string fechaini, string fechafin, int codempresa);
        Task<GalvefenTablaDto> EstadoCtaCja(string codcuenta, string fechaini, string fechafin, int codempresa);
        Task<GalvefenTablaDto> MovBancoDiarioEmpleados(int movbanco, int codempresa);
        Task<GalvefenTablaDto> MovBancoDiarioEmpleadosV2(int movbanco, int codempresa);
        Task<GalvefenTablaDto> MovBancoDiarioEmpleadosV2_Reverso(int movbanco, int codempresa);
        /// <summary>
        /// conciliado is a string filter placed between the two int identifiers.
        /// </summary>
        Task<GalvefenTablaDto> Conciliacion(int codconciliacion, string conciliado, int codempresa);
        /// <summary>
        /// This is the only member resolving to a dedicated DTO, ConciliacionResumenReporteDto,
        /// rather than a table.
        /// </summary>
        Task<ConciliacionResumenReporteDto> ObtenerResumenConciliacionBancariaAsync(int codconciliacion, int codempresa);
        Task<GalvefenTablaDto> CierreDeCaja(int codarqueo, int codempresa);
        Task<GalvefenTablaDto> CierredeCajaPronostico(int codarqueo, int codempresa);
        Task<GalvefenTablaDto> ArqueoReportado(int arqueo, int codempresa);

        /// <summary>
        /// Cheque and ChequeMP take four adjacent ints after origen (codorigen, codpago, registro,
        /// codempresa), so any positional swap among them compiles.
        /// </summary>
        Task<GalvefenTablaDto> Cheque(string origen, int codorigen, int codpago, int registro, int codempresa);
        Task<GalvefenTablaDto> ChequeMP(string origen, int codorigen, int codpago, int registro, int codempresa);
        Task<GalvefenTablaDto> ChequePorMovimientoBanco(int codmovimientobanco, int codempresa);
        /// <summary>
        /// This group and the OC group take (codempresa, numero), company first, which is the
        /// reverse of the lookups around them.
        /// </summary>
        Task<GalvefenTablaDto> ProvisionCO(int codempresa, int numero);
        Task<GalvefenTablaDto> Transferencia(int codempresa, int numero);
        Task<GalvefenTablaDto> ResumenCO(int codempresa, int numero);

        Task<GalvefenTablaDto> OC(int codempresa, int numero);
        Task<GalvefenTablaDto> OCMP(int codempresa, int numero);
        Task<GalvefenTablaDto> Provision(int codempresa, int numero);
        Task<GalvefenTablaDto> ProvisionPagos(int codempresa, int numero);
        /// <summary>
        /// The Adelanto, Pago and Cobro members take the identifier first and codempresa second.
        /// </summary>
        Task<GalvefenTablaDto> Adelanto(int codpago, int codempresa);
        Task<GalvefenTablaDto> AdelantoMP(int codpago, int codempresa);
        Task<GalvefenTablaDto> AdelantoCliente(int codcobro, int codempresa);
        Task<GalvefenTablaDto> Pago(int codpago, int codempresa);
        Task<GalvefenTablaDto> PagoAux(int codpago, int codempresa);
        Task<GalvefenTablaDto> PagoMP(int codpago, int codempresa);
        Task<GalvefenTablaDto> PagoSolicitud2(int codigo, int codempresa);
        Task<GalvefenTablaDto> PagoLiquidacionTransporte(int codpago, int codempresa);

        Task<GalvefenTablaDto> Cobro(int codcobro, int codempresa);
        Task<GalvefenTablaDto> Cobro2(int codcobro, int codempresa);
    }
}
