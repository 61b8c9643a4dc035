/*
 * Builds SQL Server query text for report and accounting-check screens, runs it through
 * DBDatos.DatosTabla and hands the resulting DataTable back to the caller. Every method creates
 * its own DBDatos, so calls share no connection or state and can run in any order. Text arguments
 * pass through Texto before being placed inside single-quoted literals, while int arguments are
 * concatenated as numbers. Several queries add a summary row with UNION ALL, and the
 * ConsultasGenerales checks merge many document tables into one four-column list per year.
 */
using DBAccess;
using System;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Timers.Timer;


namespace Entidades
{
    /// <summary>
    /// Stateless report queries; each method filters by codempresa and returns one grid-ready table
    /// with Spanish column aliases.
    /// </summary>
    public class Consultas
    {
        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal. For example, O'Neil becomes
        /// O''Neil, which SQL Server reads back as one apostrophe.
        /// </summary>
        private static string Texto(string valor)
        {
            // Null stays null. C# concatenation turns null into an empty string, so a null
            // argument becomes the literal '' in the query text.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Lists stock per article for one warehouse, then appends a total row whose Articulo is ''
        /// and whose Nombre is 'Total'. SqlQuery is appended unchanged after the warehouse filter
        /// in both branches, so it must be empty or start with a connector such as "and ...".
        /// </summary>
        public DataTable ObtenerStockUnAlmacenConsulta(string codalmacen, int codempresa, string SqlQuery)
        {
            DBDatos objDatos = new DBDatos();
            // The total row leaves out articles whose tipoarticulo is 'S', but the detail rows
            // keep them. Example: A has stock 5 and type P, B has stock 3 and type S. The detail
            // shows 5 and 3 and the total shows 5. isnull makes the total 0 when no row matches.
            return objDatos.DatosTabla("select al.codarticulo as Articulo,'Nombre'=(select nombre from articulo a where a.codarticulo=al.codarticulo and a.codempresa=" + codempresa + "),al.stockactual as Stock from STAlma al where al.codempresa=" + codempresa + " and al.codalmacen='" + Texto(codalmacen) + "' " + SqlQuery +" union all select '' as Articulo,'Total' as 'Nombre', isnull(sum(al.stockactual),0) as Stock from stalma al where al.codempresa=" + codempresa +" and al.codalmacen='"+Texto(codalmacen) +"' " +SqlQuery+" and (select a.tipoarticulo from ARTICULO a where a.codarticulo=al.codarticulo and a.codempresa="+codempresa+")<>'S'");
        }

        /// <summary>
        /// Merges purchases from compra, compra2 and provision (provision only with tipodoc '01')
        /// for one supplier and date range. BETWEEN includes both end dates. The date strings are
        /// compared as given, so they must be in a format SQL Server can convert.
        /// </summary>
        public DataTable ObtenerTodosConsultaComp(string codproveedor, string fecemis, string fecven, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Pagado is total minus saldo, so a total of 100 with a saldo of 30 shows 70. Status
            // 'ANU' is shown as 'Anulado' and any other status as stored. A UNION takes its column
            // names from the first SELECT, so the Compra2 alias in the second branch never
            // appears; that data lands in the Compra column.
            return objDatos.DatosTabla(" select 'Compra' as Tipo, codcompra as Compra, serie+'-'+nrodoc as Documento, fecemis as Fecha, Total, total - saldo as Pagado, Saldo,case when [status] ='ANU' then 'Anulado' else [status] end  as Estado  from compra where codempresa=" + codempresa + " and codproveedor= '" + Texto(codproveedor) + "' and fecemis between '" + Texto(fecemis) + "' and '" + Texto(fecven) + "'  union all  select 'Compra2' as Tipo, codcompra as Compra2, serie+'-'+nrodoc as Documento, fecemis as Fecha, Total, total - saldo as Pagado, Saldo,case when [status] ='ANU' then 'Anulado' else [status] end  as Estado  from compra2 where codempresa=" + codempresa + " and codproveedor= '" + Texto(codproveedor) + "' and fecemis between '" + Texto(fecemis) + "' and '" + Texto(fecven) + "'  union all  select 'Provision' as Tipo, codprovision as Compra, serie+'-'+nrodoc as Documento, fecemis as Fecha, Total, total - saldo as Pagado, Saldo,case when [status] ='ANU' then 'Anulado' else [status] end as Estado  from provision where codempresa=" + codempresa + " and codproveedor= '" + Texto(codproveedor) + "' and fecemis between '" + Texto(fecemis) + "' and '" + Texto(fecven) + "' and tipodoc='01'");
        }


        /// <summary>
        /// Returns invoice detail lines whose aux holds one of the given supplier's plates in
        /// TransportistaPlaca, with the linked partner document and a paid flag.
        /// </summary>
        public DataTable ObtenerConsultaDocumentosTransporte_sinUso(string codproveedor, string fecemis, string fecven, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Fecha converts fecemis to a date and back to text in style 103, which is dd/mm/yyyy.
            // Documento Socio and Socio follow transporterelacion by codfactura alone and fall
            // back to '' when no relation exists. Pagado is 'SI' only when exactly one
            // DetallePagoDocumcp row of type PROVI carries that document number. Zero matches, or
            // two or more, give ''.
            return objDatos.DatosTabla("select (select convert(varchar,(CONVERT(date,fecemis,103)),103)  from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as fecha, (select nombre from cliente where codempresa=detallefactura.codempresa and  codcliente=(select codcliente from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura)) as Cliente, codfactura as 'Codigo Fact', (select numeroplanillaexp + ( case when status = 'ANU' then ' '+status else '' end ) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as Factura,  (select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) as Placa,aux2 as Contenedor,totalsec as Total, descripciondetalle as Detalle, isnull((select serie+'-'+nrodoc from provision where codempresa=" + codempresa + " and codprovision=(select codprovision from transporterelacion where codempresa=" + codempresa + " and codfactura=Detallefactura.codfactura) ),'') as 'Documento Socio', isnull((select nombre from proveedor where codempresa=" + codempresa + " and codproveedor=(select codproveedor from transporterelacion where codempresa=" + codempresa + " and codfactura=Detallefactura.codfactura)  ),'') as Socio , CASE WHEN isnull((select count(*) from DetallePagoDocumcp where codempresa=" + codempresa + " and tipodoc='PROVI' and numerodocprov=isnull((select serie+'-'+nrodoc from provision where codempresa=" + codempresa + " and codprovision=(select codprovision from transporterelacion where codempresa=" + codempresa + "  and codfactura=Detallefactura.codfactura) ),'')),0) = 1 THEN 'SI' ELSE '' END  as Pagado   From Detallefactura where codempresa=" + codempresa + " and  aux in (select codplaca from TransportistaPlaca where  codempresa=detallefactura.codempresa and codproveedor='" + Texto(codproveedor) + "')");
        }
        /// <summary>
        /// Transport-document report for one plate, limited to invoices whose fecemis falls inside
        /// the given range. Rows are ordered by the formatted date text and then by plate name.
        /// </summary>
        public DataTable ObtenerConsultaDocumentosTransporte(string placa, string fecemis, string fecven, int codempresa)
        {
            // Creates its own data-access object for this single query.
            DBDatos objDatos = new DBDatos();
            // @auxx is varchar(8), so a longer plate is cut to eight characters on assignment. The
            // value 'AAA-000' is mapped to '' so that lines with an empty aux are selected.
            // Relation lookups match on both codfactura and registro, which ties each detail line
            // to its own transporterelacion row. Total is rounded to decimal(18,2). Fecha is
            // day-first text, so ordering is textual: 02/... sorts before 15/... whatever the
            // month.
            return objDatos.DatosTabla("declare @auxx varchar(8)='" + Texto(placa) +"'"+ 
                                        " if @auxx = 'AAA-000' set @auxx=''" +
                                        " select (select convert(varchar,(CONVERT(date,fecemis,103)),103)  from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as fecha, (select nombre from cliente where codempresa=detallefactura.codempresa and  codcliente=(select codcliente from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura)) as Cliente, codfactura as 'Codigo Fact', (select numeroplanillaexp + ( case when status = 'ANU' then ' '+status else '' end ) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as Factura,  (select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) as Placa,aux2 as Contenedor,convert(decimal(18,2),totalsec) as Total, descripciondetalle as Detalle, isnull((select serie+'-'+nrodoc from provision where codempresa=" + codempresa + " and codprovision=(select codprovision from transporterelacion where codempresa=" + codempresa + " and codfactura=Detallefactura.codfactura and transporterelacion.registro=detallefactura.registro) ),'') as 'Documento Socio', isnull((select nombre from proveedor where codempresa=" + codempresa + " and codproveedor=(select codproveedor from transporterelacion where codempresa=" + codempresa + " and codfactura=Detallefactura.codfactura and transporterelacion.registro=detallefactura.registro)  ),'') as Socio , CASE WHEN isnull((select count(*) from DetallePagoDocumcp where codempresa=" + codempresa + " and tipodoc='PROVI' and numerodocprov=isnull((select serie+'-'+nrodoc from provision where codempresa=" + codempresa + " and codprovision=(select codprovision from transporterelacion where codempresa=" + codempresa + "  and codfactura=Detallefactura.codfactura and transporterelacion.registro=detallefactura.registro) ),'')),0) = 1 THEN 'SI' ELSE '' END  as Pagado   From Detallefactura where codempresa=" + codempresa + " and aux =@auxx  and codfactura in (select codfactura from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura and fecemis between '" + Texto(fecemis) + "' and '" + Texto(fecven) + "' ) order by fecha, Placa ");
        }

        public DataTable ObtenerTodosConsultaFact(string strsql, string codcliente, string fecemis, string fecven, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // @codcliente is varchar(6), so longer codes are cut before comparison. The total row
            // uses Factura 0 and Documento '  Total', and sums total and saldo with Pagado equal
            // to their difference. Estado shows 'PDE' as blank and 'ANU' as 'Anulado'. 'E. Nota'
            // shows the autorizado column.
            return objDatos.DatosTabla(" declare @codcliente varchar(6) = '" +Texto(codcliente)+"'"+
                                        " select codfactura as Factura,numeroplanillaexp as Documento,  isnull((select top 1 nombre from Cliente  where codempresa=factura.codempresa and codcliente =factura.codcliente ),'') as Cliente, isnull((select top 1 nombre from vendedor where codempresa=factura.codempresa and codvendedor=factura.codvendedor),'') as Vendedor , fecemis as Fecha, Total, total - saldo as Pagado, Saldo, case when [status]='PDE' then '' when [status]='ANU' then 'Anulado' else [status] end as Estado ,  autorizado as 'E. Nota' FROM factura where codempresa=" + codempresa + " "+ strsql + " and (codcliente= @codcliente or @codcliente ='') and fecemis between '" + Texto(fecemis) + "' and '" + Texto(fecven) + "'  union all  select 0 as Factura,'  Total' as Documento,'','',0 as Fecha,sum(total) as Total, sum(total) - sum(saldo) as Pagado,sum(saldo) as Saldo,'' as Estado ,'' as 'E. Nota' FROM factura  where codempresa = " + codempresa + " "+ strsql + " and (codcliente= @codcliente or @codcliente ='') and fecemis between '" + Texto(fecemis) + "' and '" + Texto(fecven) + "' ");
        }

        /// <summary>
        /// Returns MovimientoAdicional rows whose cash movement in MovimientoCaja has exactly the
        /// given fecha and a centro equal to codsucursal. The generic columns valor1, valor2 and
        /// valor3 are renamed to Retenido, 'A ganar' and Pronostico.
        /// </summary>
        public DataTable Retenciones15Porc(string fecemis, string codsucursal, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Client and Fecha come from correlated lookups. CONVERT to char without a length
            // gives char(30), so Fecha is the style 103 date padded with spaces.
            return objDatos.DatosTabla(" select (select nombre from Cliente where codcliente=MovimientoAdicional.codcliente and cliente.codempresa=MovimientoAdicional.codempresa) as Cliente,  (select CONVERT(char,fecha,103) from MovimientoCaja where codempresa=MovimientoAdicional.codempresa and codmovimiento=MovimientoAdicional.codmovimiento) as Fecha, nrodoc as Retencion, valor1 as Retenido,valor2 as 'A ganar',valor3 as Pronostico FROM Movimientoadicional where codempresa=" + codempresa + " and  codMovimiento in (select codmovimiento from MovimientoCaja where codempresa=" + codempresa + " and fecha = '" + Texto(fecemis) + "' and centro='" + Texto(codsucursal) + "')");
        }
        /// <summary>
        /// Invoices issued on exactly one date whose ruccliente equals the codsucursal argument,
        /// each with the client name, or '' when none is found. Fecha is padded char(30) text in
        /// dd/mm/yyyy form.
        /// </summary>
        public DataTable FacturasObmetro(string fecemis, string codsucursal, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Runs the query on a fresh DBDatos and returns its table as is.
            return objDatos.DatosTabla(" select codfactura as 'Codigo Fact',isnull((select nombre from Cliente where codempresa=Factura.codempresa and codcliente=Factura.codcliente),'') as Cliente,numeroplanillaexp as Factura,CONVERT(char,fecemis,103) as Fecha,Total from factura where codempresa=" + codempresa + " and fecemis = '" + Texto(fecemis) + "' and ruccliente='" + Texto(codsucursal) + "'");
        }
    }

    /// <summary>
    /// Accounting consistency checks for one company and year. Each method takes codempresa and año
    /// as arguments and builds its query only from those arguments, not from the properties.
    /// </summary>
    public class ConsultasGenerales
    {
        /// <summary>
        /// Backing field for año; a string, while the query methods take the year as an int.
        /// </summary>
        private string paño;
        /// <summary>
        /// Backing field for codempresa.
        /// </summary>
        private int pcodempresa;

        /// <summary>
        /// Plain get/set wrapper over paño with no validation.
        /// </summary>
        public string año
        {
            get
            {
                return paño;
            }
            set
            {
                paño = value;
            }
        }
        /// <summary>
        /// Plain get/set wrapper over pcodempresa.
        /// </summary>
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }


        /// <summary>
        /// Takes no arguments and leaves both fields at their defaults, null and 0.
        /// </summary>
        public ConsultasGenerales()
        {
        }

        /// <summary>
        /// Delegates to the stored procedure dbo.spObtenerNoContabilizado, passing company and year
        /// by position in that order.
        /// </summary>
        public DataTable ObtenerNoContabilizado(int codempresa, int año)
        {
            DBDatos objDatos = new DBDatos();
            // Both values are ints, so they are concatenated as bare numbers with no quotes.
            return objDatos.DatosTabla("exec dbo.spObtenerNoContabilizado " + codempresa + ","+año);
        }
        /// <summary>
        /// Lists the year's documents of each type that have at least one Comprobante whose
        /// nroorigen equals the document number and whose origen carries that type's code, for
        /// example FACTCXP for compra and FACTCXC for factura. Voided documents are left out
        /// through status &lt;&gt; 'ANU' or anulado = 0.
        /// </summary>
        public DataTable ObtenerContabilizados(int codempresa, int año)
        {
            DBDatos objDatos = new DBDatos();
            // UNION removes duplicate rows across branches, and the columns take their names from
            // the first SELECT: Documento, Numero, Fecha, Tercero. Facturas count only when
            // numeroplanillaexp is longer than 9 characters, and cobros only when recaudacion = 1.
            // Bank and cash movements also require their own origen column to be 'BAN' or 'CAJ'.
            // Deposit branches have no counterpart, so Tercero is ''.
            return objDatos.DatosTabla("declare @codempresa int = " + codempresa + "" +

                                                    " select 'Compra' as Documento, codcompra as Numero, CONVERT(char(10), fecemis, 103) as Fecha, (select top 1 nombre from proveedor where codempresa = @codempresa and codproveedor = compra.codproveedor) as Tercero from compra" +
                                                    "     where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codcompra  and origen = 'FACTCXP') and[status] <> 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Factura' as DOC,codfactura,CONVERT(char(10), fecemis, 103)         , (select top 1 nombre from cliente   where codempresa = @codempresa and codcliente   = factura.codcliente ) as ss from factura" +
                                                    "    where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codfactura and origen = 'FACTCXC') and[status] <> 'ANU' and len(numeroplanillaexp)>9 and year(fecemis)=" + año +
                                                    " union select 'Pago'    as DOC,codpago   ,CONVERT(char(10), fecha, 103),(select top 1 nombre from proveedor where codempresa = @codempresa and codproveedor = pago.codproveedor) as ss from pago" +
                                                    "  where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codpago    and origen = 'PAGOCXP') and anulado = 0 and year(fecha) =" + año +
                                                    "                 union select 'Cobro'   as DOC,codCobro  ,CONVERT(char(10), fecha, 103),(select top 1 nombre from cliente   where codempresa = @codempresa and codcliente   = cobro.codcliente ) as ss from Cobro where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codCobro   and origen = 'COBRCXC') and anulado = 0 and recaudacion = 1 and year(fecha)=" + año +
                                                    "    union  select 'Devolucion Compra' ,codDevolucionCompra  ,CONVERT(char(10), fecemis, 103),(select top 1 nombre from proveedor where codempresa = @codempresa and codproveedor = DevolucionCompra.codproveedor)   from DevolucionCompra   where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codDevolucionCompra  and origen = 'N_CRCXP') and[status] <> 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Nota de Credito'   ,codDevolucionFactura ,CONVERT(char(10), fecemis, 103),(select top 1 nombre from cliente   where codempresa = @codempresa and codcliente   = DevolucionFactura.codcliente)    from DevolucionFactura  where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codDevolucionFactura and origen = 'N_CRCXC') and[status] <> 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Movimiento Banco'  ,codMovimiento        ,CONVERT(char(10), fecha, 103)  ,(select top 1 cuenta      from CuentaBancaria where codempresa = @codempresa and codcuentabancaria = MovimientoBanco.codcuentabancaria) as ss from MovimientoBanco  where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codMovimiento  and origen = 'BAN') and anulado = 0 and origen = 'BAN' and year(fecha)=" + año +
                                                    " union select 'Movimiento Caja'   ,codMovimiento        ,CONVERT(char(10), fecha, 103)  ,(select top 1 descripcion from caja           where codempresa = @codempresa and codcaja = MovimientoCaja.codcaja)					  as ss from MovimientoCaja   where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codMovimiento  and origen = 'CAJ') and anulado = 0 and origen = 'CAJ' and year(fecha)=" + año +
                                                    " union select 'Deposito Tarjetas' ,coddepositotarj      ,CONVERT(char(10), fecha, 103)  ,'' from DepositoTarj        where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = coddepositotarj  and origen = 'DEPOTAR') and anulado = 0 and year(fecha)=" + año +
                                                    "   union                 select 'Deposito Cheques'  ,coddepositocheq      ,CONVERT(char(10), fecha, 103)  ,'' from DepositoCheq        where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = coddepositocheq  and origen = 'DCH') and anulado = 0 and year(fecha)=" + año +
                                                    " union select 'Provision' as DOC, codprovision, CONVERT(char(10), fecemis, 103), (select top 1 nombre from proveedor where codempresa = @codempresa and codproveedor = Provision.codproveedor) as ss from Provision where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codprovision and origen = 'PROVI') and [status] <> 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Retencion' as DOC, codRetencion, CONVERT(char(10), fecha, 103), (select top 1 nombre from cliente where codempresa = @codempresa and codcliente = Retencionc.codcliente) as ss from Retencionc where codempresa = @codempresa and exists (select 1 from Comprobante where codempresa = @codempresa and nroorigen = codRetencion and origen = 'RETC') and [status] <> 'ANU' and year(fecha)=" + año +" ");
        }

        /// <summary>
        /// Lists the year's non-voided documents that have no retention. Compras qualify with
        /// retencion = 0 and provisions with codretencion = 0. Facturas qualify when no
        /// RetencionCDetalle row of tipodoc 'FACT' has numero equal to the invoice code.
        /// </summary>
        public DataTable ObtenerSinRetencion(int codempresa, int año)
        {
            DBDatos objDatos = new DBDatos();
            // The Tercero name lookups have no top 1, so the query needs at most one matching
            // proveedor or cliente row per code.
            return objDatos.DatosTabla("declare @codempresa int		="+	codempresa +  " "
                                    + "select 'Compra'    as Documento, codcompra  as Numero,"
                                    + "CONVERT(char(10), fecemis, 103) as Fecha,"
                                    + "(select nombre from proveedor where codempresa=@codempresa and codproveedor=compra.codproveedor) as Tercero from compra"
                                    + "     where codempresa=@codempresa and retencion=0 and [status]<>'ANU'	 and year(fecemis)=" + año +
                                    "  union select 'Provisión' as DOC, codprovision ,CONVERT(char(10), fecemis, 103) as Fecha, (select nombre from proveedor where codempresa = @codempresa and codproveedor = Provision.codproveedor) as Tercero from Provision" +
                                    "     where codempresa = @codempresa and codretencion = 0 and[status] <> 'ANU'  and year(fecemis)=" + año +
                                    " union select 'Factura'   as DOC, codfactura   ,CONVERT(char(10), fecemis, 103) as Fecha, (select nombre from cliente where codempresa = @codempresa and codcliente = factura.codcliente)    as Tercero from factura" +
                                    "    where codempresa = @codempresa and(select COUNT(*) from RetencionCDetalle where codempresa = @codempresa and numero = codfactura and tipodoc = 'FACT') = 0 and[status] <> 'ANU' and year(fecemis)=" + año +
                                    " ");
        }
        /// <summary>
        /// Mirror of ObtenerContabilizados. It keeps only voided documents (status 'ANU' or anulado
        /// = 1) for which COUNT(*) of matching Comprobante rows is 0, and it covers the same types
        /// except provision and retention.
        /// </summary>
        public DataTable ObtenerAnulados(int codempresa, int año)
        {
            DBDatos objDatos = new DBDatos();
            // Facturas carry no length condition on numeroplanillaexp here. The origen codes match
            // those in ObtenerContabilizados, so one document cannot show up as both posted and
            // voided-unposted.
            return objDatos.DatosTabla("declare @codempresa int = " + codempresa + "" +

                                                    " select 'Compra' as Documento, codcompra as Numero, CONVERT(char(10), fecemis, 103) as Fecha, (select nombre from proveedor where codempresa = @codempresa and codproveedor = compra.codproveedor) as Tercero from compra" +
                                                    "     where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codcompra  and origen = 'FACTCXP') = 0 and[status] = 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Factura' as DOC,codfactura,CONVERT(char(10), fecemis, 103)         , (select nombre from cliente   where codempresa = @codempresa and codcliente   = factura.codcliente ) as ss from factura" +
                                                    "    where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codfactura and origen = 'FACTCXC') = 0 and[status] = 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Pago'    as DOC,codpago   ,CONVERT(char(10), fecha, 103),(select nombre from proveedor where codempresa = @codempresa and codproveedor = pago.codproveedor) as ss from pago" +
                                                    "  where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codpago    and origen = 'PAGOCXP') = 0 and anulado = 1 and year(fecha) =" + año +
                                                    "                 union select 'Cobro'   as DOC,codCobro  ,CONVERT(char(10), fecha, 103),(select nombre from cliente   where codempresa = @codempresa and codcliente   = cobro.codcliente ) as ss from Cobro where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codCobro   and origen = 'COBRCXC') = 0 and anulado = 1 and recaudacion = 1 and year(fecha)=" + año +
                                                    "    union  select 'Devolucion Compra' ,codDevolucionCompra  ,CONVERT(char(10), fecemis, 103),(select nombre from proveedor where codempresa = @codempresa and codproveedor = DevolucionCompra.codproveedor)   from DevolucionCompra   where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codDevolucionCompra  and origen = 'N_CRCXP') = 0 and[status] = 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Nota de Credito'   ,codDevolucionFactura ,CONVERT(char(10), fecemis, 103),(select nombre from cliente   where codempresa = @codempresa and codcliente   = DevolucionFactura.codcliente)    from DevolucionFactura  where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codDevolucionFactura and origen = 'N_CRCXC') = 0 and[status] = 'ANU' and year(fecemis)=" + año +
                                                    " union select 'Movimiento Banco'  ,codMovimiento        ,CONVERT(char(10), fecha, 103)  ,(select cuenta      from CuentaBancaria where codempresa = @codempresa and codcuentabancaria = MovimientoBanco.codcuentabancaria) as ss from MovimientoBanco  where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codMovimiento  and origen = 'BAN') = 0 and anulado = 1 and origen = 'BAN' and year(fecha)=" + año +
                                                    " union select 'Movimiento Caja'   ,codMovimiento        ,CONVERT(char(10), fecha, 103)  ,(select descripcion from caja           where codempresa = @codempresa and codcaja = MovimientoCaja.codcaja)					  as ss from MovimientoCaja   where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = codMovimiento  and origen = 'CAJ') = 0 and anulado = 1 and origen = 'CAJ' and year(fecha)=" + año +
                                                    " union select 'Deposito Tarjetas' ,coddepositotarj      ,CONVERT(char(10), fecha, 103)  ,'' from DepositoTarj        where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = coddepositotarj  and origen = 'DEPOTAR') = 0 and anulado = 1 and year(fecha)=" + año +
                                                    "   union                 select 'Deposito Cheques'  ,coddepositocheq      ,CONVERT(char(10), fecha, 103)  ,'' from DepositoCheq        where codempresa = @codempresa and(select COUNT(*) from Comprobante where codempresa = @codempresa and nroorigen = coddepositocheq  and origen = 'DCH') = 0 and anulado = 1 and year(fecha)=" + año +
                                                    "   ");
        }

        /// <summary>
        /// Asks dbo.spVerificarDiariosDescuadrados for unbalanced journals of the year.
        /// </summary>
        public DataTable ObtenerContabilizadoDescuadres(int codempresa, int año, int variacion, int descuadres)
        {
            DBDatos objDatos = new DBDatos();
            // The four ints are passed by position as codempresa, año, variacion, descuadres, so
            // this order must match the procedure's parameter order.
            return objDatos.DatosTabla("exec dbo.spVerificarDiariosDescuadrados " + codempresa + "," + año + "," + variacion + "," + descuadres);
        }
    }
}
