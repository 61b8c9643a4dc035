/*
 * Builds and runs report queries against a SQL Server database and returns the rows as DataTable
 * objects, with one public method per report. Each query method creates a fresh DBDatos and sends
 * it a command text. Most build an "exec dbo.<procedure>" string: integers are concatenated bare,
 * and text arguments are escaped with TextoSql and wrapped in single quotes. A few run inline
 * SELECTs, and Conciliacion passes typed SqlParameter objects instead.
 * ObtenerResumenConciliacionBancaria is the only method that processes results in memory: it runs
 * the reconciliation procedure, validates the result and aggregates it into a four-table DataSet.
 * The class holds no fields, so calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DBAccess;
using System.Data.SqlClient;
using System.Data;

namespace Entidades
{
    /// <summary>
    /// Has no fields, so one instance can be reused or a new one created per call. Almost every
    /// query method forwards a codempresa argument to its query; LibroMayorTipodeCuenta is the
    /// exception.
    /// </summary>
    public class Reportes
    {
        /// <summary>
        /// Escapes a value for use inside a single-quoted T-SQL literal: null becomes the empty
        /// string and each ' is doubled, so "a'b" becomes "a''b" and the literal stays closed.
        /// Callers must supply the surrounding quotes themselves. The result is only meaningful in
        /// quoted positions, never in numeric or unquoted ones.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return (valor ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// The DateTime is concatenated through its default ToString(), so the text sent follows
        /// the current culture's date format rather than the yyyyMMdd format used elsewhere in this
        /// class; the procedure must be able to convert that text. A null codproveedor is sent as
        /// ''.
        /// </summary>
        public DataTable ObtenerVencimiento(int codempresa, DateTime fecha, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptReportedeVencimientoCxP " + codempresa.ToString() + ",'" + fecha + "','" + TextoSql(codproveedor) + "' ");
        }
        /// <summary>
        /// Escapes codcliente2 inline with the same null-to-empty and quote-doubling rule as
        /// TextoSql, so both paths produce identical text. Arguments go out in signature order:
        /// company, from, to, client.
        /// </summary>
        public DataTable ReporteLibrasPrecio2(int codempresa, string desde, string hasta, string codcliente2)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spReporteLibrasPrecio2 " + codempresa.ToString() + ", '" + TextoSql(desde) + "', '" + TextoSql(hasta) + "', '" + (codcliente2 == null ? "" : codcliente2.Replace("'", "''")) + "'");
        }
        /// <summary>
        /// Both dates are forwarded as the caller's strings without parsing, so their format is
        /// whatever the procedure accepts. An empty or null supplier code arrives as '' rather than
        /// NULL.
        /// </summary>
        public DataTable AnalisisVencimiento(int codempresa, string fecha, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAnalisisVencimientoCXP " + codempresa.ToString() + ",'" + TextoSql(fecha) + "','" + TextoSql(fechafin) + "','" + TextoSql(codproveedor) + "' ");
        }
        /// <summary>
        /// Builds exactly the same command text as AnalisisVencimiento for the same arguments.
        /// </summary>
        public DataTable AnalisisVencimientoMP(int codempresa, string fecha, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAnalisisVencimientoCXP " + codempresa.ToString() + ",'" + TextoSql(fecha) + "','" + TextoSql(fechafin) + "','" + TextoSql(codproveedor) + "' ");
        }
        /// <summary>
        /// Sends three arguments: the company number unquoted, then the two escaped, quoted date
        /// strings.
        /// </summary>
        public DataTable ReporteHoras(int codempresa, string fecha, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAnalisisVencimientoCXP " + codempresa.ToString() + ",'" + TextoSql(fecha) + "','" + TextoSql(fechafin) + "'");
        }
        /// <summary>
        /// Takes a single date rather than a range; the client code follows the date as the third,
        /// quoted argument.
        /// </summary>
        public DataTable AnalisisVencimientoCxC(int codempresa, string fecha, string codcliente)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAnalisisVencimientoCXC " + codempresa.ToString() + ",'" + TextoSql(fecha) + "','" + TextoSql(codcliente) + "' ");
        }

        /// <summary>
        /// Same argument shape as ListadoLiq and ListadoComprasNC: company unquoted, then start and
        /// end dates quoted and escaped.
        /// </summary>
        public DataTable ListadoCompras(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoCompra " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "' ");
        }
        public DataTable ListadoLiq(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoLiqui " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "' ");
        }
        public DataTable ListadoComprasNC(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoCompraNC " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "' ");
        }
        /// <summary>
        /// serie and sucursal are escaped and quoted, so empty values arrive as ''. autorizado is
        /// appended unquoted as the last integer, e.g. 1 gives "...,'S1','B2',1".
        /// </summary>
        public DataTable ListadoFacturas(int codempresa, string fechaini, string fechafin, string serie, string sucursal, int autorizado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoFactura " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(serie) + "','" + TextoSql(sucursal) + "'," + autorizado.ToString());
        }
        /// <summary>
        /// Same six-argument layout as ListadoFacturas; only the procedure differs.
        /// </summary>
        public DataTable ListadoFacturas2(int codempresa, string fechaini, string fechafin, string serie, string sucursal, int autorizado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoFactura2 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(serie) + "','" + TextoSql(sucursal) + "'," + autorizado.ToString());
        }

        /// <summary>
        /// Same layout as ListadoFacturas, with the client code in the position where
        /// ListadoFacturas puts the series.
        /// </summary>
        public DataTable VentasX_Cliente(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spFacturasX_Detalles " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(cliente) + "','" + TextoSql(sucursal) + "'," + autorizado.ToString());
        }

        /// <summary>
        /// Same six-argument layout as VentasX_Cliente, sent to a different procedure.
        /// </summary>
        public DataTable VentasX_ClienteANU_CxC(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoFacturaConAnuladas " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(cliente) + "','" + TextoSql(sucursal) + "'," + autorizado.ToString());
        }

        /// <summary>
        /// Convenience overload: forwards sucursal as the warehouse code and sets only the first
        /// flag. It is equivalent to calling the seven-argument overload with incSalidas=true,
        /// incEntradas=false and incAjustes=false.
        /// </summary>
        public DataTable VentasX_Cliente2(int codempresa, DateTime fechaini, DateTime fechafin, string sucursal)
        {
            return VentasX_Cliente2(codempresa, fechaini, fechafin, sucursal, true, false, false);
        }

        /// <summary>
        /// Dates are formatted as yyyyMMdd, which SQL Server reads the same way regardless of
        /// language settings. Each boolean becomes 1 or 0, so (true, false, true) appends ",1,0,1".
        /// A null codalmacen is sent as ''.
        /// </summary>
        public DataTable VentasX_Cliente2(int codempresa, DateTime fechaini, DateTime fechafin, string codalmacen, bool incSalidas, bool incEntradas, bool incAjustes)
        {
            DBDatos Base = new DBDatos();
            string query = "exec dbo.spFacturasX_Detalles2 " + codempresa.ToString()
                + ",'" + fechaini.ToString("yyyyMMdd")
                + "','" + fechafin.ToString("yyyyMMdd")
                + "','" + (codalmacen ?? "").Replace("'", "''")
                + "'," + (incSalidas ? 1 : 0).ToString()
                + "," + (incEntradas ? 1 : 0).ToString()
                + "," + (incAjustes ? 1 : 0).ToString();
            return Base.DatosTabla(query);
        }

        /// <summary>
        /// Runs an inline SELECT rather than a procedure. The integer company is concatenated
        /// directly, and the rows come back as codalmacen and nombre, ordered by nombre.
        /// </summary>
        public DataTable DashInv_ListarAlmacenes(int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("select codalmacen, nombre from Almacen where codempresa=" + codempresa.ToString() + " order by nombre");
        }

        /// <summary>
        /// A null or empty warehouse code is sent as ''; the procedure decides what an empty code
        /// means.
        /// </summary>
        public DataTable DashInv_StockBajo(int codempresa, string codalmacen)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spDashInvStockBajo " + codempresa.ToString()
                + ",'" + (codalmacen ?? "").Replace("'", "''") + "'");
        }

        /// <summary>
        /// dias is appended unquoted after the quoted warehouse code, so codalmacen "A1" with dias
        /// 30 yields ",'A1',30".
        /// </summary>
        public DataTable DashInv_Rotacion(int codempresa, string codalmacen, int dias)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spDashInvRotacion " + codempresa.ToString()
                + ",'" + (codalmacen ?? "").Replace("'", "''") + "',"
                + dias.ToString());
        }

        /// <summary>
        /// Both dates use yyyyMMdd. The warehouse and status are each escaped and sent as '' when
        /// null.
        /// </summary>
        public DataTable DashInv_Transferencias(int codempresa, DateTime fechaini, DateTime fechafin, string codalmacen, string status)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spDashInvTransferencias " + codempresa.ToString()
                + ",'" + fechaini.ToString("yyyyMMdd")
                + "','" + fechafin.ToString("yyyyMMdd")
                + "','" + (codalmacen ?? "").Replace("'", "''")
                + "','" + (status ?? "").Replace("'", "''") + "'");
        }

        /// <summary>
        /// The client, branch and vendor codes are quoted. lendoc and lendoc2 follow them as the
        /// final two unquoted integers, in that order.
        /// </summary>
        public DataTable VentasX_Cliente_Consultas(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, string vendedor, int lendoc, int lendoc2)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spFacturasX_Detalles_Consultas " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(cliente) + "','" + TextoSql(sucursal) + "','" + TextoSql(vendedor) + "'," + lendoc.ToString() + "," + lendoc2.ToString());
        }

        /// <summary>
        /// Unlike ListadoFacturas there is no branch argument: autorizado follows the series
        /// directly.
        /// </summary>
        public DataTable ListadoFacturasConRetencion(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoFacturaConRetencion " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(serie) + "' ," + autorizado.ToString());
        }

        /// <summary>
        /// Same five-argument layout as ListadoFacturasConRetencion, sent to a different procedure.
        /// </summary>
        public DataTable ListadoFacturasConRetencionDescrip(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoFacturaConRetencionDescripcion " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(serie) + "' ," + autorizado.ToString());
        }

        /// <summary>
        /// Company number, then the quoted start and end dates.
        /// </summary>
        public DataTable ListadoNotasCredito(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoNotadeCredito " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "' ");
        }

        /// <summary>
        /// Company number, then the quoted start and end dates.
        /// </summary>
        public DataTable ListadoPagos(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoPagos " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "' ");
        }

        /// <summary>
        /// The supplier code goes fourth, after the date range, and is sent as '' when null.
        /// </summary>
        public DataTable ListadoAdelantos(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAdelantos " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }

        /// <summary>
        /// Company, date range, then the value of codproveedor as the fourth, quoted argument.
        /// </summary>
        public DataTable EstadoProveedor(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaProveedor2 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }
        /// <summary>
        /// Whatever the caller passes as codproveedor is sent as the fourth, quoted argument to
        /// this client statement procedure.
        /// </summary>
        public DataTable EstadoCliente(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaCliente_2025 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }

        /// <summary>
        /// Same four-argument layout as EstadoCliente, sent to a different procedure.
        /// </summary>
        public DataTable EstadoCliente2026(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaCliente_2026 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }

        /// <summary>
        /// Adds the branch as a fifth quoted argument after the code passed in codproveedor.
        /// </summary>
        public DataTable EstadoClienteAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaCliente_2025All " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "', '" + TextoSql(sucursal) + "' ");
        }
        /// <summary>
        /// Five arguments: company, date range, the code from codproveedor, and the branch.
        /// </summary>
        public DataTable RecibosCobroCliente(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptClientesCxC_Cobros " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "', '" + TextoSql(sucursal) + "' ");
        }
        /// <summary>
        /// Same argument list as RecibosCobroCliente; only the procedure name differs.
        /// </summary>
        public DataTable RecibosCobroClienteVacio(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptClientesCxC_CobrosVacio " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "', '" + TextoSql(sucursal) + "' ");
        }

        /// <summary>
        /// Company, date range and supplier code, in that order.
        /// </summary>
        public DataTable RecibosPagosProveedorAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaProveedor_2025All " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }
        /// <summary>
        /// Same argument list as RecibosPagosProveedorAllCategoria, sent to a different procedure.
        /// </summary>
        public DataTable RecibosPagosProveedorAllPagos(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptProveedoresCxP_Pagos " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }

        /// <summary>
        /// Builds the same command text as EstadoProveedor for the same arguments.
        /// </summary>
        public DataTable EstadoProveedorMP(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaProveedor2 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(codproveedor) + "' ");
        }
        /// <summary>
        /// Takes a single date plus branch, not a range; both are quoted.
        /// </summary>
        public DataTable DiarioVentas(int codempresa, string fechaini, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptDiarioVentas " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Same single-date-plus-branch layout as DiarioVentas.
        /// </summary>
        public DataTable DiarioVentasPronostico(int codempresa, string fechaini, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptDiariodeVentaPronosticoDeportivo " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Same single-date-plus-branch layout as DiarioVentas, sent to a different procedure.
        /// </summary>
        public DataTable DiarioVenta_Grid(int codempresa, string fechaini, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptDiarioVenta " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// The Gerencial family shares one four-argument layout (company, start, end, branch); only
        /// the procedure name varies.
        /// </summary>
        public DataTable Gerencial(int codempresa, string fechaini, string fechafin, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptVentaGerencial " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Same layout as Gerencial.
        /// </summary>
        public DataTable GerencialGrupo(int codempresa, string fechaini, string fechafin, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptVentaGerencialGR " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Same layout as Gerencial.
        /// </summary>
        public DataTable GerencialSubgrupo(int codempresa, string fechaini, string fechafin, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptVentaGerencialSG " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Same layout as Gerencial.
        /// </summary>
        public DataTable GerencialCliente(int codempresa, string fechaini, string fechafin, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptVentaGerencialCli " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Same layout as Gerencial.
        /// </summary>
        public DataTable GerencialParroqua(int codempresa, string fechaini, string fechafin, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptVentaGerencialPar " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(sucursal) + "'");
        }

        /// <summary>
        /// Goes through DatosTabla like the reports. The method only sends the command and returns
        /// whatever table the procedure produces; any data changes happen inside the procedure.
        /// </summary>
        public DataTable CorregirCostosLibroVentas(int codempresa, string fechaini, string fechafin, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spCorregirCostosLibroVentas " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(sucursal) + "'");
        }

        /// <summary>
        /// Runs an inline SELECT over factura rows for the company whose ruccliente is non-empty
        /// and whose fecemis falls in año. Two correlated subqueries fill in the extra columns:
        /// Sucursal is looked up by matching ruccliente against Sucursal.codsucursal, and the
        /// client name comes from cliente, with isnull turning a missing client into ''. Both
        /// integers are concatenated unquoted.
        /// </summary>
        public DataTable VentasLineas_2(int año, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("Select (select Sucursal from Sucursal where codempresa=factura.codempresa and codsucursal=factura.ruccliente) as Sucursal, numeroplanillaexp as Documento, fecemis as Fecha,Total, Cliente = isnull((select nombre from cliente where codempresa =" + codempresa.ToString() + " and codcliente = factura.codcliente),''), Efectivo " +
                                    " From factura where codempresa = " + codempresa.ToString() +
                                    " and ruccliente<>'' and year(fecemis)=" + año.ToString());
        }

        /// <summary>
        /// Awaits DatosTablaAsync instead of blocking. It runs the same procedure and arguments as
        /// BalanceGeneral, with numero as the last unquoted integer.
        /// </summary>
        public async Task<DataTable> BalanceGeneral_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptBalanceGeneralBetween " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Same four-argument layout as BalanceGeneral_async, sent to a different procedure.
        /// </summary>
        public async Task<DataTable> BalanceGeneral2025_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptBalanceGeneralBetween2025 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Same four-argument layout as BalanceGeneral_async, sent to a different procedure.
        /// </summary>
        public async Task<DataTable> BalanceGeneral2026_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptBalanceGeneralBetween_2026 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Same four-argument layout as BalanceGeneral_async, sent to a different procedure.
        /// </summary>
        public async Task<DataTable> BalanceGeneral2026_Dif_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptBalanceGeneralBetween_2026_Dif " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Asynchronous twin of BalanceGeneral2026_Cte; both send the same command text.
        /// </summary>
        public async Task<DataTable> BalanceGeneral2026_Cte_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptBalanceGeneralBetween_2026_Cte " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Blocking version of BalanceGeneral2026_Cte_async, with the identical command.
        /// </summary>
        public DataTable BalanceGeneral2026_Cte(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptBalanceGeneralBetween_2026_Cte " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Same four-argument layout as the other balance methods, sent to a different procedure.
        /// </summary>
        public DataTable BalanceGeneral2026_Apertura(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptBalanceGeneralBetween_2026_Apertura " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Blocking version of BalanceGeneral_async, with the identical command.
        /// </summary>
        public DataTable BalanceGeneral(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptBalanceGeneralBetween " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Company, quoted date range, then numero unquoted.
        /// </summary>
        public async Task<DataTable> BalanceComprobacion_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptBalanceComprobacionBetween " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Company, quoted date range, then numero unquoted.
        /// </summary>
        public async Task<DataTable> BalanceResultado_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptEstadoResultadoBetween " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Same layout as BalanceResultado_async, sent to a different procedure.
        /// </summary>
        public async Task<DataTable> BalanceResultadoAnual_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptEstadoResultadoBetween2025_anual " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// The cost-centre code is appended quoted after numero, making it the fifth argument.
        /// </summary>
        public async Task<DataTable> BalanceResultado_Centro_async(int codempresa, string fechaini, string fechafin, int numero, string centro)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptEstadoResultadoBetweenXcentro " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString() + ",'" + TextoSql(centro) + "'");
        }

        /// <summary>
        /// Asynchronous twin of BalanceResultado2; both send the same command text.
        /// </summary>
        public async Task<DataTable> BalanceResultado2_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptEstadoResultadoBetween_2 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Blocking version of BalanceResultado2_async.
        /// </summary>
        public DataTable BalanceResultado2(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoResultadoBetween_2 " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Same layout as BalanceResultado2_async, sent to a different procedure.
        /// </summary>
        public async Task<DataTable> BalanceResultado2_Dif_async(int codempresa, string fechaini, string fechafin, int numero)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptEstadoResultadoBetween_2_Dif " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + numero.ToString());
        }

        /// <summary>
        /// Only the company and year vary. The last two procedure arguments are always sent as
        /// empty strings ''.
        /// </summary>
        public async Task<DataTable> BalanceResultadoAnual2025_async(int codempresa, int año)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.RptEstadoResultadosAnual " + codempresa.ToString() + "," + año.ToString() + ",'',''");
        }

        /// <summary>
        /// Returns the first character of the trimmed tiposaldo for the account in structure 1, so
        /// " AB " yields "A". It returns "0" when no row matches, and an empty string when the
        /// column is NULL. This method takes no company argument.
        /// </summary>
        public string LibroMayorTipodeCuenta(string codcuenta)
        {
            DBDatos Base = new DBDatos();
            DataRow d = Base.RegistroTabla("SELECT TOP 1  LEFT(LTRIM(RTRIM(de.tiposaldo)), 1) as 'tiposaldo' FROM dbo.DetalleEstructura de WHERE de.codestructura = 1 AND de.codcuenta = '" + TextoSql(codcuenta) + "'");
            if (d == null) { return "0"; }
            return d[0].ToString();
        }

        /// <summary>
        /// Matches accounts whose first character equals codcuenta, so only a one-character code
        /// can ever match. For example, "1" returns some account of the company with tipo_pat '0'
        /// starting with 1, while "11" matches nothing and yields "0". TOP 1 has no ORDER BY, so
        /// the row returned is whichever one the server yields first.
        /// </summary>
        public string CuentaPadre(int codempresa, string codcuenta)
        {
            DBDatos Base = new DBDatos();
            DataRow d = Base.RegistroTabla("select top 1 codcuenta from PlanContable where codempresa=" + codempresa.ToString() + " and tipo_pat='0' and SUBSTRING(codcuenta,1,1) = '" + TextoSql(codcuenta) + "'");
            if (d == null) { return "0"; }
            return d[0].ToString();
        }

        /// <summary>
        /// The procedure's argument order differs from this signature: dates first, then año,
        /// codempresa, the quoted account code, and arrastrar as an integer.
        /// </summary>
        public async Task<DataTable> LibroMayor_async(int codempresa, string fechaini, string fechafin, int año, string codcuenta, int arrastrar)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.sprptLibroMayorDet2025 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + año.ToString() + ", " + codempresa.ToString() + ",'" + TextoSql(codcuenta) + "'," + arrastrar.ToString());
        }

        /// <summary>
        /// Same argument order as LibroMayor_async, sent to a different procedure.
        /// </summary>
        public async Task<DataTable> LibroMayor2026_async(int codempresa, string fechaini, string fechafin, int año, string codcuenta, int arrastrar)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.sprptLibroMayorDet2026 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + año.ToString() + ", " + codempresa.ToString() + ",'" + TextoSql(codcuenta) + "'," + arrastrar.ToString());
        }

        /// <summary>
        /// Builds the same command text as LibroMayor_async.
        /// </summary>
        public async Task<DataTable> LibroMayor2025_async(int codempresa, string fechaini, string fechafin, int año, string codcuenta, int arrastrar)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.sprptLibroMayorDet2025 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + año.ToString() + ", " + codempresa.ToString() + ",'" + TextoSql(codcuenta) + "'," + arrastrar.ToString());
        }

        /// <summary>
        /// Same order as LibroMayor_async, with codcuenta2 appended last as a quoted argument after
        /// arrastrar.
        /// </summary>
        public async Task<DataTable> LibroMayorBetween_async(int codempresa, string fechaini, string fechafin, int año, string codcuenta, int arrastrar, string codcuenta2)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.sprptLibroMayorDet_between '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + año.ToString() + ", " + codempresa.ToString() + ",'" + TextoSql(codcuenta) + "'," + arrastrar.ToString() + ",'" + TextoSql(codcuenta2) + "'");
        }

        /// <summary>
        /// The company comes after the two quoted dates here, not first.
        /// </summary>
        public async Task<DataTable> LibroDiario_async(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.spRptLibroDiario '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString());
        }

        public async Task<DataTable> LibroDiarioOrigen_async(int codempresa, string fechaini, string fechafin, string origen, string centro)
        {
            DBDatos Base = new DBDatos();
            return await Base.DatosTablaAsync("exec dbo.spRptLibroDiario_Origen '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString() + ",'" + TextoSql(origen) + "','" + TextoSql(origen) + "'");
        }

        /// <summary>
        /// The payment number precedes the company in the procedure call.
        /// </summary>
        public DataTable AsientoGeneral(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptDiarioGeneral " + codpago.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// The branch is sent before the dates here, while VentasyRetencionPronosticos sends the
        /// dates first and the branch last; keep each order when editing.
        /// </summary>
        public DataTable RetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRetencionesPronosticos " + codempresa.ToString() + ", '" + TextoSql(sucursal) + "','" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// Dates first, then the branch as the last quoted argument.
        /// </summary>
        public DataTable VentasyRetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptReporteVentasRetencion15porc " + codempresa.ToString() + ",'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "', '" + TextoSql(sucursal) + "'");
        }

        /// <summary>
        /// Company, then the quoted date range.
        /// </summary>
        public DataTable RetencionCxC(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRetencionesCC " + codempresa.ToString() + ", '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// Same layout as RetencionCxC, sent to a different procedure.
        /// </summary>
        public DataTable RetencionCxCTarifaCero(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRetencionesCCTarifaCero " + codempresa.ToString() + ", '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// Same layout as RetencionCxC, sent to a different procedure.
        /// </summary>
        public DataTable RetencionCxP(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRetenciones " + codempresa.ToString() + ", '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// Same layout as RetencionCxP, sent to a different procedure.
        /// </summary>
        public DataTable RetencionCxP_GRID(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRetencionesGRID " + codempresa.ToString() + ", '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// The cash code is sent first and quoted, then the year, then the company.
        /// </summary>
        public DataTable FlujoCaja(string codcaja, int codempresa, int año)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptFlujoDeCaja '" + TextoSql(codcaja) + "'," + año.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// The account code comes first and the company last, with the quoted date range between
        /// them.
        /// </summary>
        public DataTable EstadoCtaBco(string codcuenta, string fechaini, string fechafin, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaBanco '" + TextoSql(codcuenta) + "','" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Same layout as EstadoCtaBco, sent to a different procedure.
        /// </summary>
        public DataTable EstadoCtaBco_DescripcionExtendida(string codcuenta, string fechaini, string fechafin, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaBanco_DescripcionExtendida '" + TextoSql(codcuenta) + "','" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Same layout as EstadoCtaBco, sent to a different procedure.
        /// </summary>
        public DataTable EstadoCtaCja(string codcuenta, string fechaini, string fechafin, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptEstadoCuentaCaja '" + TextoSql(codcuenta) + "','" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Sends the document number before the company, whereas Transferencia sends the company
        /// first.
        /// </summary>
        public DataTable ProvisionCO(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptProvisionCO " + numero.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Company first, then the document number.
        /// </summary>
        public DataTable Transferencia(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptTransferencia " + codempresa.ToString() + "," + numero.ToString());
        }
        /// <summary>
        /// Document number first, then company.
        /// </summary>
        public DataTable ResumenCO(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCompra " + numero.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Document number first, then company.
        /// </summary>
        public DataTable OC(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptOC " + numero.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same layout as OC, sent to a different procedure.
        /// </summary>
        public DataTable OCMP(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptOCMP " + numero.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Document number first, then company.
        /// </summary>
        public DataTable Provision(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptProvision " + numero.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Takes only the company number.
        /// </summary>
        public DataTable PlanContable(int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptPlanContable " + codempresa.ToString());
        }

        /// <summary>
        /// Payment code first, then company.
        /// </summary>
        public DataTable Adelanto(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAdelanto " + codpago.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same layout as Adelanto, sent to a different procedure.
        /// </summary>
        public DataTable AdelantoMP(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAdelanto2 " + codpago.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Receipt code first, then company.
        /// </summary>
        public DataTable AdelantoCliente(int codcobro, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spRptAdelantoCaja " + codcobro.ToString() + "," + codempresa.ToString());
        }


        /// <summary>
        /// The payment methods from here on all send the document code first and the company
        /// second.
        /// </summary>
        public DataTable Pago(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAd_pago " + codpago.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same two-integer layout as Pago.
        /// </summary>
        public DataTable PagoAux(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptPagosAbonos " + codpago.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same two-integer layout as Pago.
        /// </summary>
        public DataTable PagoAux2(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptPagosAbonos2 " + codpago.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same two-integer layout as Pago.
        /// </summary>
        public DataTable PagoMP(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAd_pagoMP " + codpago.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same two-integer layout as Pago.
        /// </summary>
        public DataTable PagoSolicitud(int codigo, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptPagoSolicitud " + codigo.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same two-integer layout as PagoSolicitud.
        /// </summary>
        public DataTable PagoSolicitud2(int codigo, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptPagoSolicitud2 " + codigo.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Payment code first, then company.
        /// </summary>
        public DataTable PagoLiquidacionTransporte(int codpago, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptLiquidacionTransporte " + codpago.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Receipt code first, then company.
        /// </summary>
        public DataTable Cobro(int codcobro, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rptCobros_ " + codcobro.ToString() + "," + codempresa.ToString());
        }
        /// <summary>
        /// Same layout as Cobro, sent to a different procedure.
        /// </summary>
        public DataTable Cobro2(int codcobro, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rptCobros_2 " + codcobro.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// The article code is sent first and quoted, then the company, then the quoted date. The
        /// trailing + "" adds nothing to the text.
        /// </summary>
        public DataTable Kardex(string codarticulo, int codempresa, string fecha)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptKardexPromedio '" + TextoSql(codarticulo) + "' , " + codempresa.ToString() + ",'" + TextoSql(fecha) + "'" + "");
        }
        /// <summary>
        /// Same three-argument layout as Kardex.
        /// </summary>
        public DataTable KardexUlt(string codarticulo, int codempresa, string fecha)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptKardexUltimo '" + TextoSql(codarticulo) + "' , " + codempresa.ToString() + ",'" + TextoSql(fecha) + "'" + "");
        }

        /// <summary>
        /// Warehouse, group and subgroup are quoted and sent as '' when null; tipo is appended
        /// unquoted as the last argument.
        /// </summary>
        public DataTable TomaInventario(int codempresa, string codalmacen, string codgrupo, string codsubgrupo, int tipo)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptTomadeInventario " + codempresa.ToString() + ",'" + TextoSql(codalmacen) + "','" + TextoSql(codgrupo) + "','" + TextoSql(codsubgrupo) + "', " + tipo.ToString());
        }

        /// <summary>
        /// Count number first, then company.
        /// </summary>
        public DataTable Toma(int toma, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptToma " + toma.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Company, then the quoted date range.
        /// </summary>
        public DataTable Guias(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoRemision " + codempresa.ToString() + " ,'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }
        /// <summary>
        /// Adjustment code first, then company.
        /// </summary>
        public DataTable AjusteAux(int codajuste, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAjusteAux " + codajuste.ToString() + " ," + codempresa.ToString());
        }

        /// <summary>
        /// Company, then the quoted date range.
        /// </summary>
        public DataTable Ajustes(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptAjuste " + codempresa.ToString() + " ,'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }
        /// <summary>
        /// Company, then the quoted date range.
        /// </summary>
        public DataTable Transferencias(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoTransferencias " + codempresa.ToString() + " ,'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// Same layout as Transferencias, sent to a different procedure.
        /// </summary>
        public DataTable TransferenciasDetalle(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoTransferenciasDetalle " + codempresa.ToString() + " ,'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// Same layout as Transferencias, sent to a different procedure.
        /// </summary>
        public DataTable TransferenciasDetalle_Grid(int codempresa, string fechaini, string fechafin)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptListadoTransferenciasDetalle_GRid " + codempresa.ToString() + " ,'" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'");
        }

        /// <summary>
        /// MuestraCosto is appended unquoted as the final integer flag.
        /// </summary>
        public DataTable ValorInventario(int codempresa, string codalmacen, int MuestraCosto)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptValorInventarioActualAlmacen " + codempresa.ToString() + ",'" + TextoSql(codalmacen) + "'," + MuestraCosto.ToString());
        }

        /// <summary>
        /// Chooses the procedure by warehouse code. Only the exact empty string selects the variant
        /// without a warehouse argument. Any other value, null included, goes to the warehouse
        /// variant, where TextoSql sends null as ''. The cut-off date uses the default
        /// DateTime.ToString(), so its text follows the current culture.
        /// </summary>
        public DataTable ValorInventario2(int codempresa, string codalmacen, int MuestraCosto, DateTime corte)
        {
            DBDatos Base = new DBDatos();
            if (codalmacen != "")
            {
                return Base.DatosTabla("exec dbo.RptValorInventarioActualAlmacen2 " + codempresa.ToString() + ",'" + TextoSql(codalmacen) + "'," + MuestraCosto.ToString() + ",'" + corte.ToString() + "'");

            }
            return Base.DatosTabla("exec dbo.RptValorInventarioActualAlmacen3 " + codempresa.ToString() + "," + MuestraCosto.ToString() + ",'" + corte.ToString() + "'");
        }
        /// <summary>
        /// Calls a procedure without the dbo prefix, so the name is resolved by the connection's
        /// default schema. The company is sent last here.
        /// </summary>
        public DataTable ReportePagoPlanificado(int codempresa, string fechaini, string fechafin, string codproveedor)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla(" exec RptPagoPlanificado2 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "','" + TextoSql(codproveedor) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Here the company sits in the third position, between the dates and the supplier code;
        /// pagado goes last, unquoted.
        /// </summary>
        public DataTable ReportePagoPlanificado1(int codempresa, string fechaini, string fechafin, string codproveedor, int pagado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla(" exec RptPagoPlanificado '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString() + ",'" + TextoSql(codproveedor) + "'," + pagado.ToString());
        }

        /// <summary>
        /// List number and company are unquoted; ruta is escaped and quoted.
        /// </summary>
        public DataTable CatalogoArticulos(int codempresa, int codlista, string ruta)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptArticuloCatalogo " + codempresa.ToString() + "," + codlista.ToString() + ",'" + TextoSql(ruta) + "' ");
        }

        /// <summary>
        /// Document number first, then company.
        /// </summary>
        public DataTable HojaProduccion(int codempresa, int numero)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptHojadeProduccion " + numero.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// montopagado and vuelto are converted with double.ToString() under the current culture
        /// and appended unquoted after the invoice and company numbers.
        /// </summary>
        public DataTable Factura(int codfactura, int codempresa, double montopagado, double vuelto)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptFActuraTicket " + codfactura.ToString() + "," + codempresa.ToString() + "," + montopagado.ToString() + "," + vuelto.ToString());
        }
        /// <summary>
        /// Same four-argument layout as Factura, sent to a different procedure.
        /// </summary>
        public DataTable FacturaRide(int codfactura, int codempresa, double montopagado, double vuelto)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptFActura_RIDE " + codfactura.ToString() + "," + codempresa.ToString() + "," + montopagado.ToString() + "," + vuelto.ToString());
        }
        /// <summary>
        /// Same four-argument layout as Factura; the first argument is named codfactura but here
        /// holds the document number of the quotation passed by the caller.
        /// </summary>
        public DataTable Cotizacion(int codfactura, int codempresa, double montopagado, double vuelto)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCotizacionTicket " + codfactura.ToString() + "," + codempresa.ToString() + "," + montopagado.ToString() + "," + vuelto.ToString());
        }
        /// <summary>
        /// Same four-argument layout as Cotizacion, sent to a different procedure.
        /// </summary>
        public DataTable Cotizacion2(int codfactura, int codempresa, double montopagado, double vuelto)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCotizacion2Ticket " + codfactura.ToString() + "," + codempresa.ToString() + "," + montopagado.ToString() + "," + vuelto.ToString());
        }
        /// <summary>
        /// Same four-argument layout as Cotizacion, sent to a different procedure.
        /// </summary>
        public DataTable Cotizacion3(int codfactura, int codempresa, double montopagado, double vuelto)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCotizacion2Sucursal " + codfactura.ToString() + "," + codempresa.ToString() + "," + montopagado.ToString() + "," + vuelto.ToString());
        }
        /// <summary>
        /// Invoice code first, then company.
        /// </summary>
        public DataTable FacturaContable(int codfactura, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptFacturaContable " + codfactura.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Cash-count code first, then company.
        /// </summary>
        public DataTable CierreDeCaja(int codarqueo, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spRptCierreCajaEnc " + codarqueo.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// The origin code is quoted and first, followed by four unquoted integers: origin id,
        /// payment code, registro and company.
        /// </summary>
        public DataTable Cheque(string origen, int codorigen, int codpago, int registro, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptChequeEstandar '" + TextoSql(origen) + "'," + codorigen.ToString() + "," + codpago.ToString() + "," + registro.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Same layout as Cheque, sent to a different procedure.
        /// </summary>
        public DataTable ChequeMP(string origen, int codorigen, int codpago, int registro, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptChequeEstandar2 '" + TextoSql(origen) + "'," + codorigen.ToString() + "," + codpago.ToString() + "," + registro.ToString() + "," + codempresa.ToString());

        }

        /// <summary>
        /// Bank-movement code first, then company.
        /// </summary>
        public DataTable ChequePorMovimientoBanco(int codmovimientobanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCheque_PorMovimientoBanco " + codmovimientobanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Cash-movement number first, then company.
        /// </summary>
        public DataTable MovCaja(int movcaja, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovCaja " + movcaja.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Movement and company come first; tipo and sucursal follow as quoted, escaped strings.
        /// </summary>
        public DataTable RetencionCaja(int movcaja, int codempresa, string tipo, string sucursal)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRetencionLoteria " + movcaja.ToString() + "," + codempresa.ToString() + ",'" + TextoSql(tipo) + "','" + TextoSql(sucursal) + "'");
        }
        /// <summary>
        /// Cash-count code first, then company.
        /// </summary>
        public DataTable CierredeCajaPronostico(int codarqueo, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCierrePronostico " + codarqueo.ToString() + "," + codempresa.ToString());

        }
        /// <summary>
        /// The bank-movement methods that follow all send the movement number first and the company
        /// second.
        /// </summary>
        public DataTable MovBanco(int movbanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovBanco " + movbanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Same two-integer layout as MovBanco.
        /// </summary>
        public DataTable MovBancoDiario(int movbanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovimientoBanco " + movbanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Same two-integer layout as MovBanco.
        /// </summary>
        public DataTable MovBancoDiarioEmpleados(int movbanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovimientoBancoEmpleado " + movbanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Same two-integer layout as MovBanco.
        /// </summary>
        public DataTable MovBancoDiarioEmpleadosV2(int movbanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovimientoBancoEmpleado2 " + movbanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Same two-integer layout as MovBanco.
        /// </summary>
        public DataTable MovBancoDiarioEmpleadosV2_Reverso(int movbanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovimientoBancoEmpleadoReverso " + movbanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// The quoted origin code sits between the movement number and the company.
        /// </summary>
        public DataTable DiarioContaOrigen(int movbanco,string origen, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptDiarioOrigen " + movbanco.ToString() + ",'"+ TextoSql(origen) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Same two-integer layout as MovBanco.
        /// </summary>
        public DataTable MovBancoDiarioEmpleados2(int movbanco, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptMovimientoBancoEmpleadoCAJA " + movbanco.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Unlike the other methods, this one passes typed SqlParameter objects through
        /// EjecutarSPTabla, so values are not concatenated and need no escaping. conciliado is
        /// declared VarChar(9), and null is sent as an empty string.
        /// </summary>
        public DataTable Conciliacion(int codconciliacion, string Conciliado, int codempresa)
        {
            DBDatos Base = new DBDatos();
            SqlParameter[] myParam = new SqlParameter[]
            {
                new SqlParameter("@codempresa",SqlDbType.Int){Value=codempresa},
                new SqlParameter("@codconciliacion",SqlDbType.Int){Value=codconciliacion},
                new SqlParameter("@conciliado",SqlDbType.VarChar,9){Value=Conciliado ?? string.Empty}
            };
            return Base.EjecutarSPTabla("dbo.RptConciliacion2", myParam);
        }

        /// <summary>
        /// Runs Conciliacion with an empty conciliado and validates the result. A single pass over
        /// the rows then builds the movement summary for all detail rows, and categories, pending
        /// totals and detail lines for unreconciled rows only. Header figures come from the first
        /// row. The result is a DataSet with four tables: Cabecera, CategoriasPendientes,
        /// PartidasPendientes and ResumenMovimientos. It throws InvalidOperationException when
        /// there are no rows or the data fails validation.
        /// </summary>
        public DataSet ObtenerResumenConciliacionBancaria(int codconciliacion, int codempresa)
        {
            DataTable conciliacion = Conciliacion(codconciliacion, string.Empty, codempresa);
            // An empty result throws instead of producing an empty summary, because the header
            // values are later read from Rows[0].
            if (conciliacion == null || conciliacion.Rows.Count == 0)
            {
                throw new InvalidOperationException("La conciliacion no devolvio datos para generar el resumen.");
            }
            // Validation runs before any aggregation, so a bad row fails the whole call and no
            // partially filled tables are returned.
            ValidarContratoResumenConciliacion(conciliacion);

            DataSet resultado = new DataSet("ResumenConciliacionBancaria");
            DataTable cabecera = CrearTablaCabeceraResumenConciliacion();
            DataTable categorias = CrearTablaCategoriasPendientesConciliacion();
            DataTable partidas = CrearTablaPartidasPendientesConciliacion();
            DataTable movimientos = CrearTablaMovimientosResumenConciliacion();

            // The dictionaries compare keys with OrdinalIgnoreCase, so keys differing only in
            // letter case accumulate into one entry.
            Dictionary<string, decimal> totalesCategoria = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> cantidadesCategoria = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, decimal> totalesMovimiento = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> cantidadesMovimiento = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // For each movement key, holds the estado, operacion, tipo and Nombre of the first row
            // seen; these become the descriptive columns of the summary.
            Dictionary<string, string[]> datosMovimiento = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            // Sums of the absolute amounts of unreconciled items, split by operation sign; both
            // feed the adjusted statement balance below.
            decimal pendientePositivo = 0;
            decimal pendienteNegativo = 0;

            foreach (DataRow fila in conciliacion.Rows)
            {
                // Rows whose TieneDetalle reads as 0 are skipped. That covers a missing or NULL
                // column, false, and text that is not an integer. A value of 1 or true is
                // processed.
                int tieneDetalle = EnteroCampoConciliacion(fila, "TieneDetalle");
                if (tieneDetalle == 0)
                {
                    continue;
                }

                // Upper-casing estado makes "si" and "SI" group together, and lets the "NO" test
                // below match.
                string estado = TextoCampoConciliacion(fila, "Estado").ToUpperInvariant();
                string tipo = TextoCampoConciliacion(fila, "_sorttipo");
                string nombreTipo = TextoCampoConciliacion(fila, "Nombre");
                string operacion = TextoCampoConciliacion(fila, "operacion");
                // The amount is taken as an absolute value, and the sign is reapplied from
                // operacion. So monto -25 with operacion "+" contributes +25.
                decimal monto = Math.Abs(DecimalCampoConciliacion(fila, "monto"));

                // Groups movements by status, sign and type, e.g. "NO|-|CH"; tipo is not trimmed
                // or upper-cased here, unlike inside CategoriaPendienteConciliacion.
                string claveMovimiento = estado + "|" + operacion + "|" + tipo;
                // The first occurrence of a key initialises all three movement dictionaries
                // together, so later lookups by the same key always succeed.
                if (!totalesMovimiento.ContainsKey(claveMovimiento))
                {
                    totalesMovimiento.Add(claveMovimiento, 0);
                    cantidadesMovimiento.Add(claveMovimiento, 0);
                    datosMovimiento.Add(claveMovimiento, new[] { estado, operacion, tipo, nombreTipo });
                }

                totalesMovimiento[claveMovimiento] += monto;
                cantidadesMovimiento[claveMovimiento]++;

                // Only unreconciled rows (Estado NO) go on to categories, pending totals and
                // detail lines; SI rows stop after the movement summary.
                if (!string.Equals(estado, "NO", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // CategoriaPendienteConciliacion can only return one of the eight names listed in
                // categoriasFijas, so every accumulated total appears in the categories table.
                string categoria = CategoriaPendienteConciliacion(tipo, operacion);
                if (!totalesCategoria.ContainsKey(categoria))
                {
                    totalesCategoria.Add(categoria, 0);
                    cantidadesCategoria.Add(categoria, 0);
                }

                totalesCategoria[categoria] += monto;
                cantidadesCategoria[categoria]++;

                // An outflow keeps a negative signed amount: monto 40 with operacion "-" gives
                // -40.
                decimal importeFirmado = operacion == "-" ? -monto : monto;
                // Validation has already guaranteed operacion is "+" or "-", so exactly one of
                // these two branches runs for each pending row.
                if (operacion == "+")
                {
                    pendientePositivo += monto;
                }
                if (operacion == "-")
                {
                    pendienteNegativo += monto;
                }

                // Values are added positionally and must follow the column order of
                // CrearTablaPartidasPendientesConciliacion. A missing or unparseable fecha becomes
                // DateTime.MinValue.
                partidas.Rows.Add(
                    FechaCampoConciliacion(fila, "fecha"),
                    TextoCampoConciliacion(fila, "documento"),
                    TextoCampoConciliacion(fila, "descripcion"),
                    tipo,
                    nombreTipo,
                    operacion,
                    monto,
                    importeFirmado,
                    categoria,
                    OrdenCategoriaPendienteConciliacion(categoria));
            }

            // All eight categories are emitted in this fixed order even when their count and total
            // are zero, so the categories table always has exactly eight rows.
            string[] categoriasFijas = new[]
            {
                "Depositos pendientes",
                "Notas de credito pendientes",
                "Transferencias recibidas pendientes",
                "Otros ingresos pendientes",
                "Cheques emitidos no cobrados",
                "Notas de debito pendientes",
                "Transferencias emitidas pendientes",
                "Otros egresos pendientes"
            };
            foreach (string categoria in categoriasFijas)
            {
                // A rank of 50 or more marks the outflow categories, from cheques onward. These
                // are shown with "-" and a negated signed amount, so a cheque total of 300 gives
                // ImporteFirmado -300.
                bool esCredito = OrdenCategoriaPendienteConciliacion(categoria) >= 50;
                decimal total = totalesCategoria.ContainsKey(categoria) ? totalesCategoria[categoria] : 0;
                int cantidad = cantidadesCategoria.ContainsKey(categoria) ? cantidadesCategoria[categoria] : 0;
                categorias.Rows.Add(
                    OrdenCategoriaPendienteConciliacion(categoria),
                    categoria,
                    esCredito ? "-" : "+",
                    cantidad,
                    total,
                    esCredito ? -total : total);
            }

            // Keys are visited in sorted order here, but the final row order is set again by the
            // DefaultView sort further down.
            foreach (string clave in totalesMovimiento.Keys.OrderBy(k => k))
            {
                string[] datos = datosMovimiento[clave];
                decimal total = totalesMovimiento[clave];
                movimientos.Rows.Add(
                    datos[0],
                    datos[1],
                    datos[2],
                    datos[3],
                    cantidadesMovimiento[clave],
                    total,
                    datos[1] == "-" ? -total : total);
            }

            // Header balances are read from the first row only; the values on later rows are
            // ignored.
            DataRow primera = conciliacion.Rows[0];
            decimal saldoBanco = DecimalCampoConciliacion(primera, "saldoBanco");
            decimal saldoMayor = DecimalCampoConciliacion(primera, "saldoMayor");
            decimal saldoConciliado = DecimalCampoConciliacion(primera, "saldoConciliado");
            decimal extractoBco = DecimalCampoConciliacion(primera, "extractoBco");
            // Worked example: extractoBco 1000, pendientePositivo 200 and pendienteNegativo 50
            // give 1150.00. With saldoBanco 1150 and saldoMayor 1149.99 the differences are 0.00
            // and 0.01.
            decimal estadoCuentaAjustado = Math.Round(extractoBco + pendientePositivo - pendienteNegativo, 2);
            decimal diferenciaBanco = Math.Round(estadoCuentaAjustado - saldoBanco, 2);
            decimal diferenciaMayor = Math.Round(estadoCuentaAjustado - saldoMayor, 2);
            // Both differences must be within 0.01 inclusive for CUADRADA, so the example above is
            // CUADRADA, while a 0.02 difference on either side gives NO CUADRADA.
            string estadoCuadre = Math.Abs(diferenciaBanco) <= 0.01m && Math.Abs(diferenciaMayor) <= 0.01m
                ? "CUADRADA"
                : "NO CUADRADA";

            // Added positionally in the column order of CrearTablaCabeceraResumenConciliacion.
            // PeriodoTexto, Banco, NumCuenta, CuentaBco, vrazon, vruc and Direccion are not
            // checked by validation and come through as empty strings when absent.
            cabecera.Rows.Add(
                codempresa,
                codconciliacion,
                TextoCampoConciliacion(primera, "PeriodoTexto"),
                FechaCampoConciliacion(primera, "fechaCorte"),
                TextoCampoConciliacion(primera, "Banco"),
                TextoCampoConciliacion(primera, "NumCuenta"),
                TextoCampoConciliacion(primera, "CuentaBco"),
                TextoCampoConciliacion(primera, "vrazon"),
                TextoCampoConciliacion(primera, "vruc"),
                TextoCampoConciliacion(primera, "Direccion"),
                saldoBanco,
                saldoMayor,
                saldoConciliado,
                extractoBco,
                pendientePositivo,
                pendienteNegativo,
                estadoCuentaAjustado,
                diferenciaBanco,
                diferenciaMayor,
                estadoCuadre);

            // Sorting by OrdenCategoria puts inflow categories before outflows, then orders by
            // date and document. ToTable copies the rows into a new table in view order, and that
            // copy, not partidas, is what the DataSet receives.
            partidas.DefaultView.Sort = "OrdenCategoria, Fecha, Documento";
            DataTable partidasOrdenadas = partidas.DefaultView.ToTable();
            partidasOrdenadas.TableName = "PartidasPendientes";

            // Estado DESC lists reconciled SI groups before NO groups; the sorted copy replaces
            // movimientos in the output.
            movimientos.DefaultView.Sort = "Estado DESC, Operacion DESC, Tipo";
            DataTable movimientosOrdenados = movimientos.DefaultView.ToTable();
            movimientosOrdenados.TableName = "ResumenMovimientos";

            // The table order is fixed, so callers can address tables either by position or by
            // name.
            resultado.Tables.Add(cabecera);
            resultado.Tables.Add(categorias);
            resultado.Tables.Add(partidasOrdenadas);
            resultado.Tables.Add(movimientosOrdenados);
            return resultado;
        }

        /// <summary>
        /// Column order must match the positional Rows.Add call in
        /// ObtenerResumenConciliacionBancaria; adding, removing or moving a column requires
        /// changing that call too.
        /// </summary>
        private static DataTable CrearTablaCabeceraResumenConciliacion()
        {
            return new DataTable("Cabecera")
            {
                Columns =
                {
                    { "CodEmpresa", typeof(int) },
                    { "CodConciliacion", typeof(int) },
                    { "Periodo", typeof(string) },
                    { "FechaCorte", typeof(DateTime) },
                    { "Banco", typeof(string) },
                    { "NumeroCuenta", typeof(string) },
                    { "CuentaBanco", typeof(string) },
                    { "Empresa", typeof(string) },
                    { "Ruc", typeof(string) },
                    { "Direccion", typeof(string) },
                    { "SaldoBanco", typeof(decimal) },
                    { "SaldoMayor", typeof(decimal) },
                    { "SaldoConciliado", typeof(decimal) },
                    { "ExtractoBco", typeof(decimal) },
                    { "PendientePositivo", typeof(decimal) },
                    { "PendienteNegativo", typeof(decimal) },
                    { "EstadoCuentaAjustado", typeof(decimal) },
                    { "DiferenciaBanco", typeof(decimal) },
                    { "DiferenciaMayor", typeof(decimal) },
                    { "EstadoCuadre", typeof(string) }
                }
            };
        }

        /// <summary>
        /// Column order must match the positional Rows.Add in the categoriasFijas loop.
        /// </summary>
        private static DataTable CrearTablaCategoriasPendientesConciliacion()
        {
            return new DataTable("CategoriasPendientes")
            {
                Columns =
                {
                    { "Orden", typeof(int) },
                    { "Categoria", typeof(string) },
                    { "Operacion", typeof(string) },
                    { "Cantidad", typeof(int) },
                    { "Total", typeof(decimal) },
                    { "ImporteFirmado", typeof(decimal) }
                }
            };
        }

        /// <summary>
        /// Column order must match the positional Rows.Add for pending items. OrdenCategoria and
        /// Fecha are typed so that the DefaultView sort compares numbers and dates rather than
        /// text.
        /// </summary>
        private static DataTable CrearTablaPartidasPendientesConciliacion()
        {
            return new DataTable("PartidasPendientes")
            {
                Columns =
                {
                    { "Fecha", typeof(DateTime) },
                    { "Documento", typeof(string) },
                    { "Descripcion", typeof(string) },
                    { "Tipo", typeof(string) },
                    { "NombreTipo", typeof(string) },
                    { "Operacion", typeof(string) },
                    { "Monto", typeof(decimal) },
                    { "ImporteFirmado", typeof(decimal) },
                    { "Categoria", typeof(string) },
                    { "OrdenCategoria", typeof(int) }
                }
            };
        }

        /// <summary>
        /// Column order must match the positional Rows.Add in the movement loop.
        /// </summary>
        private static DataTable CrearTablaMovimientosResumenConciliacion()
        {
            return new DataTable("ResumenMovimientos")
            {
                Columns =
                {
                    { "Estado", typeof(string) },
                    { "Operacion", typeof(string) },
                    { "Tipo", typeof(string) },
                    { "NombreTipo", typeof(string) },
                    { "Cantidad", typeof(int) },
                    { "Total", typeof(decimal) },
                    { "ImporteFirmado", typeof(decimal) }
                }
            };
        }

        /// <summary>
        /// Operation "+" selects an inflow category; any other operation selects an outflow one.
        /// tipo is trimmed and upper-cased first, so " dp " maps to Depositos pendientes. Codes not
        /// listed fall into the Otros category for their side, e.g. "TP" with "-" gives Otros
        /// egresos pendientes.
        /// </summary>
        private static string CategoriaPendienteConciliacion(string tipo, string operacion)
        {
            tipo = (tipo ?? string.Empty).Trim().ToUpperInvariant();
            if (operacion == "+")
            {
                if (tipo == "DP" || tipo == "DC" || tipo == "DT" || tipo == "DH" || tipo == "DEP")
                {
                    return "Depositos pendientes";
                }
                if (tipo == "NC")
                {
                    return "Notas de credito pendientes";
                }
                if (tipo == "TP")
                {
                    return "Transferencias recibidas pendientes";
                }
                return "Otros ingresos pendientes";
            }

            if (tipo == "CH")
            {
                return "Cheques emitidos no cobrados";
            }
            if (tipo == "ND")
            {
                return "Notas de debito pendientes";
            }
            if (tipo == "TN")
            {
                return "Transferencias emitidas pendientes";
            }
            return "Otros egresos pendientes";
        }

        /// <summary>
        /// Ranks categories in steps of ten. The default 80 covers Otros egresos pendientes and any
        /// unknown string. The value 50 is the boundary ObtenerResumenConciliacionBancaria uses to
        /// treat a category as an outflow.
        /// </summary>
        private static int OrdenCategoriaPendienteConciliacion(string categoria)
        {
            switch (categoria)
            {
                case "Depositos pendientes": return 10;
                case "Notas de credito pendientes": return 20;
                case "Transferencias recibidas pendientes": return 30;
                case "Otros ingresos pendientes": return 40;
                case "Cheques emitidos no cobrados": return 50;
                case "Notas de debito pendientes": return 60;
                case "Transferencias emitidas pendientes": return 70;
                default: return 80;
            }
        }

        /// <summary>
        /// Returns an empty string when the column is absent or NULL, otherwise the trimmed text,
        /// so callers never receive null.
        /// </summary>
        private static string TextoCampoConciliacion(DataRow fila, string columna)
        {
            if (!fila.Table.Columns.Contains(columna) || fila[columna] == DBNull.Value)
            {
                return string.Empty;
            }
            return Convert.ToString(fila[columna]).Trim();
        }

        /// <summary>
        /// Converts the value to text and parses it with the current culture, which matches how
        /// Convert.ToString formats it. An absent column, NULL or unparseable text yields 0.
        /// </summary>
        private static decimal DecimalCampoConciliacion(DataRow fila, string columna)
        {
            decimal resultado;
            if (!fila.Table.Columns.Contains(columna) || fila[columna] == DBNull.Value)
            {
                return 0;
            }
            if (!decimal.TryParse(Convert.ToString(fila[columna]), out resultado))
            {
                return 0;
            }
            return resultado;
        }

        /// <summary>
        /// A bool becomes 1 or 0. Other values go through int.TryParse, so "1.0" or an empty string
        /// yields 0, as do absent and NULL columns.
        /// </summary>
        private static int EnteroCampoConciliacion(DataRow fila, string columna)
        {
            if (!fila.Table.Columns.Contains(columna) || fila[columna] == DBNull.Value)
            {
                return 0;
            }
            if (fila[columna] is bool)
            {
                return Convert.ToBoolean(fila[columna]) ? 1 : 0;
            }
            int resultado;
            if (!int.TryParse(Convert.ToString(fila[columna]), out resultado))
            {
                return 0;
            }
            return resultado;
        }

        /// <summary>
        /// Checks in two stages: first that every column the summary reads is present, then that
        /// each detail row has a valid status, sign and type.
        /// </summary>
        private static void ValidarContratoResumenConciliacion(DataTable origen)
        {
            string[] columnasRequeridas = new[]
            {
                "Estado", "operacion", "monto", "TieneDetalle", "_sorttipo", "fecha",
                "documento", "descripcion", "saldoBanco", "saldoMayor",
                "saldoConciliado", "extractoBco"
            };
            // Collects every missing column name so one exception reports them all, e.g. "monto,
            // fecha".
            string[] faltantes = columnasRequeridas.Where(columna => !origen.Columns.Contains(columna)).ToArray();
            if (faltantes.Length > 0)
            {
                throw new InvalidOperationException(
                    "dbo.RptConciliacion2 no tiene el contrato requerido por el reporte. "
                    + "Faltan las columnas: " + string.Join(", ", faltantes)
                    + ". Aplique el DDL actualizado de RptConciliacion2 en la base utilizada por Bradaren.");
            }

            // Only rows with TieneDetalle non-zero are checked, matching the rows the summary loop
            // processes.
            foreach (DataRow fila in origen.Rows)
            {
                if (EnteroCampoConciliacion(fila, "TieneDetalle") == 0)
                {
                    continue;
                }
                string estado = TextoCampoConciliacion(fila, "Estado").ToUpperInvariant();
                string operacion = TextoCampoConciliacion(fila, "operacion");
                string tipo = TextoCampoConciliacion(fila, "_sorttipo");
                // && binds tighter than ||, so this reads as: invalid estado, or operacion neither
                // "+" nor "-", or a blank tipo. Estado is compared after upper-casing; operacion
                // must match exactly.
                if ((estado != "SI" && estado != "NO") || operacion != "+" && operacion != "-" || string.IsNullOrWhiteSpace(tipo))
                {
                    throw new InvalidOperationException(
                        "dbo.RptConciliacion2 devolvio una partida con Estado, operacion o tipo invalido. "
                        + "Documento: " + TextoCampoConciliacion(fila, "documento") + ".");
                }
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when the column is absent, NULL or unparseable; the text is
        /// parsed with the current culture.
        /// </summary>
        private static DateTime FechaCampoConciliacion(DataRow fila, string columna)
        {
            DateTime resultado;
            if (!fila.Table.Columns.Contains(columna) || fila[columna] == DBNull.Value || !DateTime.TryParse(Convert.ToString(fila[columna]), out resultado))
            {
                return DateTime.MinValue;
            }
            return resultado;
        }

        /// <summary>
        /// Dates first, then company.
        /// </summary>
        public DataTable ReciboDeCobroForma(string fechaini, string fechafin, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRecibosCaja1 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Dates, company, then the two escaped form codes.
        /// </summary>
        public DataTable ReciboDeCobroDocum(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRecibosCaja2 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString() + ",'" + TextoSql(forma1) + "','" + TextoSql(forma2) + "'");
        }

        /// <summary>
        /// Same layout as ReciboDeCobroForma, sent to a different procedure.
        /// </summary>
        public DataTable ReciboDePagoForma(string fechaini, string fechafin, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptPagosCaja1 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString());
        }

        /// <summary>
        /// Same layout as ReciboDeCobroDocum, sent to a different procedure.
        /// </summary>
        public DataTable ReciboDePagoDocumP(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptRecibosPAgo2 '" + TextoSql(fechaini) + "','" + TextoSql(fechafin) + "'," + codempresa.ToString() + ",'" + TextoSql(forma1) + "','" + TextoSql(forma2) + "'");
        }

        /// <summary>
        /// Document number first, then company.
        /// </summary>
        public DataTable RecepcionMantenimiento(int numero, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rptRecepcionMantenimiento " + numero.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Cash-count number first, then company.
        /// </summary>
        public DataTable ArqueoReportado(int arqueo, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptArqueoReportado " + arqueo.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Month, year and company, all unquoted, to a procedure called without the dbo prefix.
        /// </summary>
        public DataTable Guias_Pivot(int mes, int año, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spPivotCourrier2 " + mes.ToString() + ", " + año.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// The guide-based procedures take the company first and the escaped, quoted guide code
        /// second.
        /// </summary>
        public DataTable VentasPivot(string guia, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleFactura_GuiaServicio " + codempresa.ToString() + " , '" + TextoSql(guia) + "' ");
        }

        /// <summary>
        /// Same layout as VentasPivot.
        /// </summary>
        public DataTable VentasDETALLADAPivot(string guia, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleFactura_PorGuia " + codempresa.ToString() + " , '" + TextoSql(guia) + "' ");
        }

        /// <summary>
        /// Same layout as VentasPivot.
        /// </summary>
        public DataTable VentasCantidadTotalPivot(string guia, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleFactura_PorGuia_VentaCantidad " + codempresa.ToString() + " , '" + TextoSql(guia) + "' ");
        }

        /// <summary>
        /// Same layout as VentasPivot.
        /// </summary>
        public DataTable VentasValorizadoTotalPivot(string guia, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleFactura_PorGuia_VentaValorizada " + codempresa.ToString() + " , '" + TextoSql(guia) + "' ");
        }
        /// <summary>
        /// Company first, then the month as an unquoted integer.
        /// </summary>
        public DataTable VentasPivotMES(int mes, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleFactura_ReporteGuiasPorMes " + codempresa.ToString() + " ," + mes.ToString());
        }

        /// <summary>
        /// Company first, then the quoted guide code.
        /// </summary>
        public DataTable GastosPivot(string guia, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleCompra_GastoPorCentro " + codempresa.ToString() + ", '" + TextoSql(guia) + "'");
        }

        /// <summary>
        /// Company first, then the month.
        /// </summary>
        public DataTable GastosPivotMes(int mes, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec spDetalleCompra_GastosPorMes " + codempresa.ToString() + " ," + mes.ToString());
        }

        /// <summary>
        /// Record number first, then company.
        /// </summary>
        public DataTable Horas(int registro, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RhRpt_Horas " + registro.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Payroll number first, then company.
        /// </summary>
        public DataTable RolGeneral(int rol, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rhRpt_RolGeneral " + rol.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// The employee code is quoted and comes before the payroll number and company.
        /// </summary>
        public DataTable Rol(string codempleado, int rol, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rhRpt_RolGeneral_Indi '" + TextoSql(codempleado) + "', " + rol.ToString() + "," + codempresa.ToString());
        }


        /// <summary>
        /// Same layout as Rol, sent to a different procedure.
        /// </summary>
        public DataTable RolQuincena(string codempleado, int rol, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rhRpt_RolQuincena_Indi '" + TextoSql(codempleado) + "', " + rol.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Payroll number first, then company.
        /// </summary>
        public DataTable RolGeneralQuincena(int rol, int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.rhRpt_RolGeneralQuincena " + rol.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Company, month and year are unquoted, then the quoted employee code. The last argument
        /// is always the literal 1.
        /// </summary>
        public DataTable PrestamoActual(int codempresa, int mes, int año, string codempleado)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.spRhRptPrestamos_UltimoDiaPago " + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString() + ", '" + TextoSql(codempleado) + "'," + 1.ToString());
        }

        /// <summary>
        /// Sends the company before the payroll number, the reverse of RolGeneral.
        /// </summary>
        public DataTable DescuentosAllEmpleado(int rol, int codempresa)
        {
            DBDatos Base = new DBDatos();
            string query = "EXEC dbo.spRhReporteDescuentoCuotas_Resumen "
                + codempresa.ToString() + "," + rol.ToString();
            return Base.DatosTabla(query);
        }

        /// <summary>
        /// Dates are formatted as yyyy-MM-dd. codempleado is escaped with Replace directly rather
        /// than through TextoSql, so it must be non-null: a null value throws
        /// NullReferenceException before any query runs.
        /// </summary>
        public DataTable DescuentosEmpleado(string codempleado, int rol, int codempresa, int codigoPrestamo, int mes, int año, DateTime desde, DateTime hasta)
        {
            DBDatos Base = new DBDatos();
            string iniFecha = desde.ToString("yyyy-MM-dd");
            string finFecha = hasta.ToString("yyyy-MM-dd");

            string query = "EXEC dbo.spRhReporteDescuentoCuotas "
                + codempresa.ToString() + ", " + rol.ToString() + ", '" + codempleado.Replace("'", "''") + "', " + codigoPrestamo.ToString()
                + ", " + mes.ToString() + ", " + año.ToString()
                + ", '" + iniFecha + "', '" + finFecha + "'";

            return Base.DatosTabla(query);
        }

        /// <summary>
        /// Takes only the company number.
        /// </summary>
        public DataTable ReporteCtaProducto(int codempresa)
        {
            DBDatos Base = new DBDatos();
            return Base.DatosTabla("exec dbo.RptCuentaParametrizadaArticulos " + codempresa.ToString());
        }
    }
}
