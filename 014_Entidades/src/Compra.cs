/*
 * Maps one purchase header of the Compra table, keyed by codcompra and codempresa, to an object,
 * and wraps the SQL that reads, lists, pages, writes and voids those rows. The two loading
 * constructors fill the fields from one row. Agregar and Modificar build INSERT and UPDATE text
 * from the current field values, so the fields must be set before either is called. Every other
 * method is a standalone query or stored-procedure call that goes through a fresh
 * DBAccess.DBDatos, using only its arguments. TextoSql and ValorONullCom are the shared helpers
 * for quoting text literals and for building parameter values.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Purchase header entity; each property is a plain pass-through to its private field, with no
    /// validation or change tracking, and every query is scoped by codempresa.
    /// </summary>
    public class Compra
    {
        /// <summary>
        /// Key of the row together with pcodempresa. Agregar inserts it exactly as set, and
        /// Modificar uses it both in the SET list and in the WHERE clause.
        /// </summary>
        int pcodcompra;

        public int codcompra
        {
            get { return pcodcompra; }
            set { pcodcompra = value; }
        }

        /// <summary>
        /// Supplier code. It is matched against proveedor.codproveedor to look up the supplier name
        /// in the listing queries.
        /// </summary>
        string pcodproveedor;

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        /// <summary>
        /// Emission date. Agregar and Modificar write it as yyyyMMdd text, and ObtenerTodosCriterio
        /// searches it in dd/mm/yyyy form.
        /// </summary>
        DateTime pfecemis;

        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }

        DateTime pfecvenc;

        public DateTime fecvenc
        {
            get { return pfecvenc; }
            set { pfecvenc = value; }
        }
        DateTime pfecharegistro;

        public DateTime fecharegistro
        {
            get { return pfecharegistro; }
            set { pfecharegistro = value; }
        }
        int pcondpago;

        public int condpago
        {
            get { return pcondpago; }
            set { pcondpago = value; }
        }

        string pnrocontrol;

        public string nrocontrol
        {
            get { return pnrocontrol; }
            set { pnrocontrol = value; }
        }
        string pdescripcion;

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        /// <summary>
        /// Money and rate fields are held as double. Agregar and Modificar print them with the
        /// current culture and then turn a decimal comma into a dot, so 12,5 becomes the SQL
        /// literal 12.5.
        /// </summary>
        double pporcdescuento;

        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }
        double pdescuento;

        public double descuento
        {
            get { return pdescuento; }
            set { pdescuento = value; }
        }
        double psubtotal;

        public double subtotal
        {
            get { return psubtotal; }
            set { psubtotal = value; }
        }
        /// <summary>
        /// Tax amount; the grid queries show impuesto plus impuesto5 as a single Impuesto column.
        /// </summary>
        double pimpuesto;

        public double impuesto
        {
            get { return pimpuesto; }
            set { pimpuesto = value; }
        }
        double pimpuesto5;

        public double impuesto5
        {
            get { return pimpuesto5; }
            set { pimpuesto5 = value; }
        }
        double potro;

        public double otro
        {
            get { return potro; }
            set { potro = value; }
        }
        double ptotal;

        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        /// <summary>
        /// Outstanding balance. ActualizarSaldo can also change it in the database without going
        /// through this object.
        /// </summary>
        double psaldo;

        public double saldo
        {
            get { return psaldo; }
            set { psaldo = value; }
        }
        string pimpuestostring;

        public string impuestostring
        {
            get { return pimpuestostring; }
            set { pimpuestostring = value; }
        }

        /// <summary>
        /// Together with pnrodoc this forms the document number that several queries build as serie
        /// + '-' + nrodoc, for example "001" and "000123" give "001-000123".
        /// </summary>
        string pserie;

        public string serie
        {
            get { return pserie; }
            set { pserie = value; }
        }

        string pnrodoc;

        public string nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc = value; }
        }

        int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        /// <summary>
        /// Status code. Rows whose status is 'ANU' are left out of the search, duplicate and
        /// related-document checks.
        /// </summary>
        string pstatus;

        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }
        /// <summary>
        /// The claveacceso constructor uses this column as its lookup key, the string overload of
        /// ActualizarStatusSRI filters on it, and InfoSerie_TipoFacturacion matches it against
        /// t_facturacionestadodocto.d_claveAcceso.
        /// </summary>
        string pnumeroplanillaimp;

        public string numeroplanillaimp
        {
            get { return pnumeroplanillaimp; }
            set { pnumeroplanillaimp = value; }
        }

        /// <summary>
        /// Written by Agregar and Modificar, but neither loading constructor reads it, so after
        /// loading it stays 0.
        /// </summary>
        double pexento;

        public double exento
        {
            get { return pexento; }
            set { pexento = value; }
        }
        double ptarifaiva;

        public double tarifaiva
        {
            get { return ptarifaiva; }
            set { ptarifaiva = value; }
        }

        double ptarifaiva5;

        public double tarifaiva5
        {
            get { return ptarifaiva5; }
            set { ptarifaiva5 = value; }
        }
        /// <summary>
        /// Agregar writes pice and pirbp without the comma-to-dot replacement, and no constructor
        /// loads them or Modificar writes them.
        /// </summary>
        double pice;

        public double ice
        {
            get { return pice; }
            set { pice = value; }
        }
        double pirbp;

        public double irbp
        {
            get { return pirbp; }
            set { pirbp = value; }
        }
        string pcodsustento;

        public string codsustento
        {
            get { return pcodsustento; }
            set { pcodsustento = value; }
        }


        /// <summary>
        /// Document type code; the grid queries show '01' as Factura, '02' as Nota de venta and
        /// '03' as Liquidacion.
        /// </summary>
        string ptipodoc;

        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }

        string pformadepago1;

        public string formadepago1
        {
            get { return pformadepago1; }
            set { pformadepago1 = value; }
        }
        /// <summary>
        /// Agregar writes this field, but the constructors don't load it and Modificar doesn't
        /// update it.
        /// </summary>
        string pformadepago2;

        public string formadepago2
        {
            get { return pformadepago2; }
            set { pformadepago2 = value; }
        }

        string pusuario;

        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }

        /// <summary>
        /// Retention code. Top1 matches it against retencionp.codretencion, and ActualizarRetencion
        /// sets it directly in the database.
        /// </summary>
        int pretencion;

        public int retencion
        {
            get { return pretencion; }
            set { pretencion = value; }
        }
        int pGALVEFEN;

        public int GALVEFEN
        {
            get { return pGALVEFEN; }
            set { pGALVEFEN = value; }
        }



        /// <summary>
        /// Leaves every field at its default (null strings, zero numbers, DateTime.MinValue), so
        /// the string fields Agregar calls Replace on must be set before Agregar runs.
        /// </summary>
        public Compra() { }

        /// <summary>
        /// Loads one purchase by key. When no row is found, every field it covers gets zero, "" or
        /// 01/01/1901. The fields exento, ice, irbp and formadepago2 are not selected, so they keep
        /// their defaults either way.
        /// </summary>
        public Compra( int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            // The two integer arguments are written straight into the WHERE text. RegistroTabla
            // returns one DataRow, and null is what the check below treats as "not found".
            System.Data.DataRow registro = objdatos.RegistroTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc,retencion,GALVEFEN,formadepago1,tarifaiva,tarifaiva5,usuario from compra where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString());
            if (registro != null)
            {
                this.pcodcompra = int.Parse(registro["codcompra"].ToString());
                this.pcodproveedor = registro["codproveedor"].ToString();
                // A NULL date column gives empty text through ToString, so it is stored as
                // 01/01/1901 instead of being parsed. The literal 01/01 reads the same whether the
                // culture puts the day or the month first.
                if (registro["fecemis"].ToString() == "")
                    this.pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    this.pfecemis = Convert.ToDateTime(registro["fecemis"].ToString());
                if (registro["fecvenc"].ToString() == "")
                    this.pfecvenc = Convert.ToDateTime("01/01/1901");
                else
                {
                    this.pfecvenc = Convert.ToDateTime(registro["fecvenc"].ToString());
                }
                if (registro["fecharegistro"].ToString() == "")
                    this.pfecharegistro = Convert.ToDateTime("01/01/1901");
                else
                {
                    this.pfecharegistro = Convert.ToDateTime(registro["fecharegistro"].ToString());
                }
                // Numeric columns are parsed from their text form, so a NULL in any of them throws
                // FormatException. Only the three dates have an empty-text fallback.
                this.pcondpago = int.Parse(registro["condpago"].ToString());

                this.pnrocontrol = registro["nrocontrol"].ToString();
                this.pdescripcion = registro["descripcion"].ToString();
                // double.Parse uses the current culture, the same culture ToString used to produce
                // the text, so the round trip stays consistent on one machine.
                this.pporcdescuento = double.Parse(registro["porcdescuento"].ToString());
                this.pdescuento = double.Parse(registro["descuento"].ToString());
                this.psubtotal = double.Parse(registro["subtotal"].ToString());
                this.pimpuesto = double.Parse(registro["impuesto"].ToString());
                this.pimpuesto5 = double.Parse(registro["impuesto5"].ToString());
                this.ptarifaiva = double.Parse(registro["tarifaiva"].ToString());
                this.ptarifaiva5 = double.Parse(registro["tarifaiva5"].ToString());
                this.potro = double.Parse(registro["otro"].ToString());
                this.ptotal = double.Parse(registro["total"].ToString());
                this.psaldo = double.Parse(registro["saldo"].ToString());
                this.pimpuestostring = registro["impuestostring"].ToString();
                this.pserie = registro["serie"].ToString();
                this.pnrodoc = registro["nrodoc"].ToString();
                this.pcodempresa = int.Parse(registro["codempresa"].ToString());
                // Status is the only text column that gets trimmed, so trailing spaces in the
                // stored value don't reach callers that compare codes.
                this.pstatus = registro["status"].ToString().Trim();
                this.pnumeroplanillaimp = registro["numeroplanillaimp"].ToString();
                this.pcodsustento = registro["codsustento"].ToString();
                this.ptipodoc = registro["tipodoc"].ToString();

                this.pretencion = int.Parse(registro["retencion"].ToString());
                this.pGALVEFEN = int.Parse(registro["GALVEFEN"].ToString());
               
                    this.pformadepago1 = registro["formadepago1"].ToString();
                

                this.pusuario = registro["usuario"].ToString();
            }
            else
            {
                // Not-found branch: the object is still built, with codcompra 0. Callers check
                // that value rather than catching an exception.
                this.pcodcompra = 0; ;
                this.pcodproveedor = "";
                this.pfecemis = Convert.ToDateTime("01/01/1901");
                this.pfecvenc = Convert.ToDateTime("01/01/1901"); ;
                this.pfecharegistro = Convert.ToDateTime("01/01/1901");
                this.pcondpago = 0;
                this.pnrocontrol = "";
                this.pdescripcion = "";
                this.pporcdescuento = 0;
                this.pdescuento = 0;
                this.psubtotal = 0;
                this.pimpuesto = 0;
                this.pimpuesto5 = 0;
                this.ptarifaiva = 0;
                this.ptarifaiva5 = 0;
                this.potro = 0;
                this.ptotal = 0;
                this.psaldo = 0;
                this.pimpuestostring = "";
                this.pserie = "";
                this.pnrodoc = "";
                this.pcodempresa = 0;
                this.pstatus = "";
                this.pnumeroplanillaimp = "";
                this.pcodsustento = "";
                this.ptipodoc = "";
                this.pretencion = 0;
                this.pGALVEFEN = 0;
                this.pformadepago1 = "";
                this.pusuario = "";
            }
        }

        /// <summary>
        /// Loads one purchase by numeroplanillaimp instead of by codcompra. It selects fewer
        /// columns than the key constructor: impuesto5, tarifaiva and tarifaiva5 are neither
        /// selected nor assigned here, so they stay 0.
        /// </summary>
        public Compra(string claveacceso, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            // The access key goes through TextoSql, so a null key becomes '' and any quote in it
            // is doubled. If several rows match, the result is the single row that RegistroTabla
            // picks.
            System.Data.DataRow registro = objdatos.RegistroTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc,retencion,GALVEFEN,formadepago1,usuario from compra where numeroplanillaimp='"+ TextoSql(claveacceso) + "' and codempresa=" + codempresa.ToString() + " ");
            if (registro != null)
            {
                this.pcodcompra = int.Parse(registro["codcompra"].ToString());
                this.pcodproveedor = registro["codproveedor"].ToString();
                // Same empty-date rule as the key constructor: NULL dates become 01/01/1901.
                if (registro["fecemis"].ToString() == "")
                    this.pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    this.pfecemis = Convert.ToDateTime(registro["fecemis"].ToString());
                if (registro["fecvenc"].ToString() == "")
                    this.pfecvenc = Convert.ToDateTime("01/01/1901");
                else
                {
                    this.pfecvenc = Convert.ToDateTime(registro["fecvenc"].ToString());
                }
                if (registro["fecharegistro"].ToString() == "")
                    this.pfecharegistro = Convert.ToDateTime("01/01/1901");
                else
                {
                    this.pfecharegistro = Convert.ToDateTime(registro["fecharegistro"].ToString());
                }
                this.pcondpago = int.Parse(registro["condpago"].ToString());
                this.pnrocontrol = registro["nrocontrol"].ToString();
                this.pdescripcion = registro["descripcion"].ToString();
                this.pporcdescuento = double.Parse(registro["porcdescuento"].ToString());
                this.pdescuento = double.Parse(registro["descuento"].ToString());
                this.psubtotal = double.Parse(registro["subtotal"].ToString());
                this.pimpuesto = double.Parse(registro["impuesto"].ToString());
                this.potro = double.Parse(registro["otro"].ToString());
                this.ptotal = double.Parse(registro["total"].ToString());
                this.psaldo = double.Parse(registro["saldo"].ToString());
                this.pimpuestostring = registro["impuestostring"].ToString();
                this.pserie = registro["serie"].ToString();
                this.pnrodoc = registro["nrodoc"].ToString();
                this.pcodempresa = int.Parse(registro["codempresa"].ToString());
                this.pstatus = registro["status"].ToString().Trim();
                this.pnumeroplanillaimp = registro["numeroplanillaimp"].ToString();
                this.pcodsustento = registro["codsustento"].ToString();
                this.ptipodoc = registro["tipodoc"].ToString();
                this.pformadepago1 = registro["formadepago1"].ToString();
                this.pretencion = int.Parse(registro["retencion"].ToString());
                this.pGALVEFEN = int.Parse(registro["GALVEFEN"].ToString());
                this.pusuario = registro["usuario"].ToString();
            }
            else
            {
                // Not-found branch: all selected fields are reset, and codcompra 0 signals that
                // nothing matched.
                this.pcodcompra = 0; ;
                this.pcodproveedor = "";
                this.pfecemis = Convert.ToDateTime("01/01/1901");
                this.pfecvenc = Convert.ToDateTime("01/01/1901"); ;
                this.pfecharegistro = Convert.ToDateTime("01/01/1901");
                this.pcondpago = 0;
                this.pnrocontrol = "";
                this.pdescripcion = "";
                this.pporcdescuento = 0;
                this.pdescuento = 0;
                this.psubtotal = 0;
                this.pimpuesto = 0;
                this.potro = 0;
                this.ptotal = 0;
                this.psaldo = 0;
                this.pimpuestostring = "";
                this.pserie = "";
                this.pnrodoc = "";
                this.pcodempresa = 0;
                this.pstatus = "";
                this.pnumeroplanillaimp = "";
                this.pcodsustento = "";
                this.ptipodoc = "";
                this.pformadepago1 = "";
                this.pretencion = 0;
                this.pGALVEFEN = 0;
                this.pusuario = "";
            }
        }

        /// <summary>
        /// Returns the full header as a DataTable, including exento, ice, irbp, fechainc and
        /// formadepago2, which the constructors skip. The last column has no name and holds the
        /// status of the retention whose codretencion equals this purchase's retencion.
        /// </summary>
        public DataTable Top1(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            return objdatos.DatosTabla("select codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,GALVEFEN,impuesto5,tarifaiva5,(select top 1 status from retencionp where codempresa=compra.codempresa and codretencion=compra.retencion)  FROM compra where  codempresa=" + codempresa.ToString() + " and codcompra=" + codcompra.ToString());
        }

        /// <summary>
        /// Passes the company first and the purchase second to spCompraCompleta and returns
        /// whatever table it produces.
        /// </summary>
        public DataTable Top2(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            return objdatos.DatosTabla("exec spCompraCompleta " + codempresa.ToString() + " ," + codcompra.ToString());
        }

        /// <summary>
        /// count(*) always yields exactly one row, even for a company with no purchases, so
        /// indexing the row directly gets 0 there rather than failing on a null row.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM compra where codempresa=" + codempresa.ToString());
            return int.Parse(registro["cantreg"].ToString());
        }

        /// <summary>
        /// Lists all purchases of a company in ascending codcompra order, including voided ones;
        /// this column list leaves out fecharegistro and the tax-rate fields.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            return objdatos.DatosTabla("SELECT codcompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],numeroplanillaimp,codsustento,tipodoc FROM compra where  codempresa=" + codempresa.ToString() + " order by codcompra");

        }
        /// <summary>
        /// Text search over non-voided purchases. Quotes in criterio are doubled, and the text is
        /// matched as a substring of codcompra, descripcion, codproveedor, the supplier name, or
        /// fecemis formatted as dd/mm/yyyy (style 103). The constant column Tipo is 'C', and rows
        /// come newest first. An empty criterio becomes '%%' and matches every non-voided row.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            return objdatos.DatosTabla("SELECT 'C' as Tipo, codcompra,codproveedor,fecemis,serie+'-'+nrodoc as Documento,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM compra p where (status<>'ANU') and (codcompra like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codcompra desc ");

        }

        /// <summary>
        /// totalpaginas is computed by integer division as (count - 1) / registrospagina + 1. For
        /// example, 25 rows at 10 per page give 24/10 + 1 = 3, and 0 rows give -1/10 + 1 = 1,
        /// because SQL Server truncates toward zero. A registrospagina of 0 makes the count query
        /// fail on division by zero.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            System.Data.DataRow registro = objdatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM compra where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(registro["totalpaginas"].ToString());
            // When inicio is 0 the requested page is fetched. Any other value fetches the last
            // page, which is the totalpaginas count just read.
            return objdatos.DatosTabla("exec spComprapaginado  " + codempresa.ToString() + "," + (inicio == 0 ? paginasolicitada : totalpaginas).ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Filtered paging. strsql is pasted verbatim before " codempresa=", so it must be empty or
        /// end with a connector such as "... and ". strsql2 goes verbatim inside single quotes as
        /// the procedure's first argument, so any quote in it must already be doubled by the
        /// caller.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            // Same page count formula as the other overload, (count - 1) / registrospagina + 1,
            // applied only to the rows that pass the strsql filter.
            System.Data.DataRow registro = objdatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Compra where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(registro["totalpaginas"].ToString());

            return objdatos.DatosTabla("exec spComprapaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());

        }

        /// <summary>
        /// True when a non-voided purchase of this company has a detail line whose origin type is
        /// 'O' with nroorigen equal to codorden. The header and the detail are joined on both
        /// codcompra and codempresa.
        /// </summary>
        public bool ExisteOrdenRelacionado(int codorden, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM compra f, DetalleCompra d where f.codempresa=" + codempresa.ToString() + " and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='O' and d.nroorigen=" + codorden.ToString() + " and d.codempresa=" + codempresa.ToString());

            if (int.Parse(registro["cantreg"].ToString()) > 0)
                return true;
            else
                return false;


        }
        /// <summary>
        /// Same check as ExisteOrdenRelacionado, but for detail lines with origin type 'R' pointing
        /// to codrecepcion.
        /// </summary>
        public bool ExisteRecepcionRelacionado(int codrecepcion, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM compra f, DetalleCompra d where f.codempresa=" + codempresa.ToString() + " and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='R' and d.nroorigen=" + codrecepcion.ToString() + " and d.codempresa=" + codempresa.ToString());

            if (int.Parse(registro["cantreg"].ToString()) > 0)
                return true;
            else
                return false;


        }
        /// <summary>
        /// Same check again, for origin type 'Q' pointing to codrequisicion.
        /// </summary>
        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM compra f, DetalleCompra d where f.codempresa=" + codempresa.ToString() + " and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='Q' and d.nroorigen=" + codrequisicion.ToString() + " and d.codempresa=" + codempresa.ToString());

            if (int.Parse(registro["cantreg"].ToString()) > 0)
                return true;
            else
                return false;


        }
        /// <summary>
        /// Checks for the key pair regardless of status, so a voided purchase still counts as
        /// existing.
        /// </summary>
        public bool ExisteReg(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString());

            if (int.Parse(registro["cantreg"].ToString()) > 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Inserts every field as literal SQL text. Dates use yyyyMMdd, which SQL Server reads the
        /// same under any language setting. Fields that pass through TextoSql accept null. The
        /// other strings call Replace directly, so nrocontrol, descripcion, impuestostring, serie,
        /// nrodoc, numeroplanillaimp, codsustento, tipodoc, formadepago1, formadepago2 and usuario
        /// must not be null. codcompra is inserted as set; nothing here generates it.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            string strsql = "insert into Compra(codcompra,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status], exento,tarifaiva,tarifaiva5,numeroplanillaimp,codsustento,tipodoc,formadepago1,retencion,GALVEFEN,ICE,IRBP,formadepago2,usuario) values (" + pcodcompra.ToString() + ",'" + TextoSql(pcodproveedor) + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + pfecharegistro.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + pimpuesto5.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pserie.Replace("'","''") + "','" + pnrodoc.Replace("'", "''") + "','" + TextoSql(pstatus) + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + " , " + ptarifaiva5.ToString().Replace(",", ".") + ",'" + pnumeroplanillaimp.Replace("'", "''") + "' , '" + pcodsustento.Replace("'", "''") + "' , '" + ptipodoc.Replace("'", "''") + "' , '" + pformadepago1.Replace("'", "''") + "'," + pretencion.ToString() + "," + pGALVEFEN.ToString() + "," + pice.ToString() + "," + pirbp.ToString() + ",'" + pformadepago2.Replace("'", "''") + "','" + pusuario.Replace("'", "''") + "')";
            objdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Reads the first column of the first row that spcorreCompra returns for the company and
        /// parses it as an int.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("exec spcorreCompra " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }

        /// <summary>
        /// spCompraUbicacionPaginado returns the page in its first column and the row within that
        /// page in its second, both parsed as int. A missing row makes the indexing fail.
        /// </summary>
        public void ObtenerPosicion(int codcompra, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("exec dbo.spCompraUbicacionPaginado " + codempresa.ToString() + "," + codcompra.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(registro[0].ToString());
            fila = int.Parse(registro[1].ToString());

        }

        /// <summary>
        /// Rewrites the row that matches the current pcodcompra and pcodempresa. Because those two
        /// fields are both set and matched, this cannot move a row to another key. ice, irbp,
        /// formadepago2 and usuario are not in the SET list, so their stored values stay as they
        /// were.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            string strsql = "update compra set codcompra=" + pcodcompra.ToString() + ",codproveedor='" + TextoSql(pcodproveedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',fecharegistro='" + pfecharegistro.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + " ,serie ='" + pserie.Replace("'", "''") + "' ,nrodoc='" + pnrodoc.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + " , numeroplanillaimp='" + pnumeroplanillaimp.Replace("'", "''") + "' , codsustento='" + pcodsustento.Replace("'", "''") + "' , tipodoc='" + ptipodoc.Replace("'", "''") + "' , formadepago1='" + pformadepago1.Replace("'", "''") + "',retencion=" + pretencion.ToString() + ",GALVEFEN=" + pGALVEFEN.ToString() + " where codcompra=" + pcodcompra.ToString() + " and codempresa=" + pcodempresa.ToString();
            objdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Deletes only the Compra header row for the key. Nothing else is removed here, and a key
        /// with no row just affects zero rows.
        /// </summary>
        public void Eliminar(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            string strsql = "Delete Compra where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();
            objdatos.ActualizarTabla(strsql);

        }

        public void ActualizarCompraDocumento(int codcompra, int codempresa)
        {
        }

        /// <summary>
        /// Duplicate check for a supplier's document number. documento must be given in the same
        /// "serie-nrodoc" form the query builds, for example "001-000123". Voided purchases are
        /// ignored, so a document number can be reused once the earlier purchase is voided.
        /// </summary>
        public bool ExisteRegCompra(string codproveedor, string documento, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("select isnull(count(*),0) as cantreg from compra d where d.codproveedor='" + TextoSql(codproveedor) + "' and d.serie+'-'+d.nrodoc='" + TextoSql(documento) + "'  and d.codempresa=" + codempresa.ToString() + " and status<>'ANU'");

            if (int.Parse(registro["cantreg"].ToString()) > 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Voiding is left entirely to spAnularCompra; the returned row is not read.
        /// </summary>
        public void AnularCompra(int codcompra, int codempresa)
        {

            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("exec dbo.spAnularCompra " + codcompra.ToString() + ", " + codempresa.ToString() + " ");

        }

        /// <summary>
        /// Reverses a voiding through spAnularCompra_Revertir, with the same argument order
        /// (purchase, then company) and the result ignored.
        /// </summary>
        public void AnularCompra_Revertir(int codcompra, int codempresa)
        {

            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("exec dbo.spAnularCompra_Revertir " + codcompra.ToString() + ", " + codempresa.ToString() + " ");

        }

        /// <summary>
        /// Calls the combined void procedure for the purchase and its retention and does not look
        /// at what it returns.
        /// </summary>
        public void AnularCompraConRetencion(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            objdatos.RegistroTabla("exec dbo.spAnularCompraRetencionIntegrado " + codcompra.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Finds the newest non-voided retention whose detail references this purchase number under
        /// the document types FACT, LIQU or NOTA. It returns its codRetencion as text, or "0" when
        /// there is none. A NULL retention status is treated as '' and so counts as active.
        /// </summary>
        public string ObtenerRetencionActivaPorCompra(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            System.Data.DataRow registro = objdatos.RegistroTabla(
                "select top 1 r.codRetencion " +
                "from RetencionP r " +
                "inner join RetencionpDetalle rd " +
                "on rd.codempresa=r.codempresa and rd.codRetencion=r.codRetencion " +
                "where r.codempresa=" + codempresa.ToString() +
                " and rd.numero=" + codcompra.ToString() +
                " and rd.tipodoc in ('FACT','LIQU','NOTA')" +
                " and ltrim(rtrim(isnull(r.[status],'')))<>'ANU' " +
                "order by r.codRetencion desc");

            // "0" is the no-match value, the same one ObtenerRetencion and ObtenerCodCompra
            // return.
            if (registro == null)
                return "0";

            return registro[0].ToString();
        }


        /// <summary>
        /// Always writes saldo to Compra. The matching Documcp row (same numero, tipodoc 'FACT') is
        /// updated only when saldo is greater than -1, so a saldo of 0 updates both tables and a
        /// saldo of -1 updates Compra only.
        /// </summary>
        public void ActualizarSaldo(double saldo, int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            // Same comma-to-dot conversion as Agregar, so a balance of 150,75 becomes the literal
            // 150.75.
            string strsql = "update compra set saldo=" + saldo.ToString().Replace(",", ".") + " where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();
            objdatos.ActualizarTabla(strsql);

            if (saldo>-1)
            {
                strsql = "update Documcp set saldo=" + saldo.ToString().Replace(",", ".") + " where numero=" + codcompra.ToString() + " and tipodoc='FACT' and codempresa=" + codempresa.ToString();
                objdatos.ActualizarTabla(strsql);
            }
        }

        /// <summary>
        /// Looks up a retention by RetencionP.nrodoc equal to the given text and returns "0" when
        /// no row matches.
        /// </summary>
        public string ObtenerRetencion(string nrocompra, int codempresa)
            {
                DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

                System.Data.DataRow registro = objdatos.RegistroTabla("select codRetencion from RetencionP where nrodoc='" + TextoSql(nrocompra) + "'  and codempresa=" + codempresa.ToString());

                if (registro == null)
                   return "0";
                else
                   return registro[0].ToString();
             }


        /// <summary>
        /// nrocompra must be in "serie-nrodoc" form to match. The code comes back as text, and "0"
        /// means no match.
        /// </summary>
        public string ObtenerCodCompra(string nrocompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            System.Data.DataRow registro = objdatos.RegistroTabla("select codcompra from Compra where serie+'-'+ nrodoc='" + TextoSql(nrocompra) + "'  and codempresa=" + codempresa.ToString());

            if (registro == null)
                return "0";
            else
                return registro[0].ToString();
        }


        /// <summary>
        /// Sets only the retencion column; the loaded object's pretencion is not updated.
        /// </summary>
        public void ActualizarRetencion(int retencion, int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            string strsql = "update compra set retencion=" + retencion.ToString() + " where codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();
            objdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Lists detail lines from DetalleCompra, filtered on its own codproveedor2 column rather
        /// than by joining the header, newest purchase first. The article name comes from a
        /// correlated subquery.
        /// </summary>
        public DataTable VentasPorProveedor(int codempresa, string codproveedor)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            return objdatos.DatosTabla("select codcompra as Compra,fecemis2 as Fecha ,dt.codarticulo as Codigo,'Nombre'=(select nombre from articulo where codempresa=dt.codempresa and codarticulo=dt.codarticulo),dt.codmedidasec as Unidad, dt.cantidadsec as Cantidad from DetalleCompra dt  where dt.codempresa=" + codempresa.ToString() + " and codproveedor2 = '" + TextoSql(codproveedor) + "' order by codcompra desc");
        }

        /// <summary>
        /// Passes the company first and the purchase second to ActualizaPrecios; the result is
        /// ignored.
        /// </summary>
        public void ActualizaPrecios(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            System.Data.DataRow registro = objdatos.RegistroTabla("exec dbo.ActualizaPrecios " + codempresa.ToString() + ", " + codcompra.ToString() + " ");


        }

        /// <summary>
        /// Returns a one-row table holding the company's highest codCompra, or an empty table when
        /// the company has no purchases.
        /// </summary>
        public DataTable IniciaCompra(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            return objdatos.DatosTabla("select top 1 codCompra from Compra where codempresa=" + codempresa.ToString() + " order by codCompra desc");
        }


        /// <summary>
        /// Grid listing. Retentions are pre-aggregated per (codempresa, numero) for tipodoc 'FACT'
        /// and left-joined, so a purchase with no retention shows Retenido 0. Any tipodoc other
        /// than '01', '02' or '03' shows an empty label.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            string query = @"
                SELECT
                    c.codCompra AS Codigo,
                    c.codproveedor AS Proveedor,
                    c.serie + '-' + c.nrodoc AS Documento,
                    c.status AS Estado,
                    c.fecemis AS Fecha,
                    c.condpago AS Plazo,
                    (c.Impuesto + c.Impuesto5) AS Impuesto,
                    c.Total,
                    c.Saldo,                    
                    ISNULL(r.Retenido, 0) AS Retenido,
                    c.Descripcion,
                    c.Usuario,
                    CASE
                        WHEN c.tipodoc = '01' THEN 'Factura'
                        WHEN c.tipodoc = '02' THEN 'Nota de venta'
                        WHEN c.tipodoc = '03' THEN 'Liquidacion'
                        ELSE ''
                    END AS [Tipo documento]
                FROM Compra c
                LEFT JOIN
                (
                    SELECT
                        codempresa,
                        numero,
                        SUM(montoretenido) AS Retenido
                    FROM RetencionPDetalle
                    WHERE tipodoc = 'FACT'
                    GROUP BY codempresa, numero
                ) r
                    ON r.codempresa = c.codempresa
                   AND r.numero = c.codCompra
                WHERE c.codempresa = " + codempresa.ToString() + @" ORDER BY c.codCompra DESC;";

            return objdatos.DatosTabla(query);
        }


        /// <summary>
        /// Same columns as ObtenerTodosGrid, plus Guías. That column joins the distinct non-blank
        /// aux2 values of the purchase's detail lines with ", ", and is empty when there are none.
        /// </summary>
        public DataTable ObtenerTodosGrid_olap(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            string query = @"SELECT
                    c.codCompra AS Codigo,
                    c.codproveedor AS Proveedor,
                    c.serie + '-' + c.nrodoc AS Documento,
                    c.status AS Estado,
                    c.fecemis AS Fecha,
                    c.condpago AS Plazo,
                    (c.Impuesto + c.Impuesto5) AS Impuesto,
                    c.Total,
                    c.Saldo,                    
                    ISNULL(r.Retenido, 0) AS Retenido,
                    c.Descripcion,
                    c.Usuario,
                    CASE 
                        WHEN c.tipodoc = '01' THEN 'Factura'
                        WHEN c.tipodoc = '03' THEN 'Liquidacion'
                        WHEN c.tipodoc = '02' THEN 'Nota de venta'
                        ELSE ''
                    END AS [Tipo documento],
                    ISNULL(g.Guias, '') AS [Guías]
                FROM Compra c
                LEFT JOIN
                (
                    SELECT
                        codempresa,
                        numero,
                        SUM(montoretenido) AS Retenido
                    FROM RetencionPDetalle
                    WHERE tipodoc = 'FACT'
                    GROUP BY codempresa, numero
                ) r
                    ON r.codempresa = c.codempresa
                   AND r.numero = c.codCompra
                LEFT JOIN
                (
                    SELECT
                        t.codempresa,
                        t.codcompra,
                        STRING_AGG(t.aux2, ', ') AS Guias
                    FROM
                    (
                        SELECT DISTINCT codempresa, codcompra, aux2
                        FROM detallecompra
                        WHERE aux2 IS NOT NULL
                          AND LTRIM(RTRIM(aux2)) <> ''
                    ) t
                    GROUP BY t.codempresa, t.codcompra
                ) g
                    ON g.codempresa = c.codempresa
                   AND g.codcompra = c.codCompra
                WHERE c.codempresa = " + codempresa.ToString() + @" ORDER BY c.codCompra DESC;";

            return objdatos.DatosTabla(query);
        }


        /// <summary>
        /// Older grid form. It shows the supplier name, or '' if the supplier is missing, instead
        /// of the code. It computes Retenido with a correlated subquery and labels only tipodoc
        /// '01' and '03'.
        /// </summary>
        public DataTable ObtenerTodosGrid_OLD(int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            string query = @"select codCompra as Codigo,  isnull((select top 1 nombre from proveedor where codempresa = " + codempresa.ToString() + @" and proveedor.codproveedor = compra.codproveedor), '') as Proveedor , serie+'-' + nrodoc as Documento,status as Estado,fecemis as Fecha,condpago as Plazo,(Impuesto+Impuesto5) as Impuesto,Total,Saldo, isnull((select sum(k.montoretenido) from RetencionPDetalle k where k.codempresa=Compra.codempresa  and tipodoc='FACT' and k.numero=compra.codCompra),0) as Retenido, case when tipodoc='01' then 'Factura'  when tipodoc='03' then 'Liquidacion'  else '' end as 'Tipo documento'  From Compra where codempresa = " + codempresa.ToString() + @" order by codCompra desc";

            return objdatos.DatosTabla(query);

        }



        public DataSet ObtenerPaginado(FiltroCompraPaginado filtro, int codempresa)
        {
            if (filtro == null)
                filtro = new FiltroCompraPaginado();

            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            SqlParameter[] parametros =
            {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = filtro.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = filtro.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = (object)filtro.OrdenCampo ?? DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = (object)filtro.OrdenDireccion ?? DBNull.Value },
                new SqlParameter("@FiltroCodigo", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroCodigo) },
                new SqlParameter("@FiltroProveedor", SqlDbType.NVarChar, 200) { Value = ValorONullCom(filtro.FiltroProveedor) },
                new SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroDocumento) },
                new SqlParameter("@FiltroEstado", SqlDbType.NVarChar, 10) { Value = ValorONullCom(filtro.FiltroEstado) },
                new SqlParameter("@FiltroPlazo", SqlDbType.NVarChar, 20) { Value = ValorONullCom(filtro.FiltroPlazo) },
                new SqlParameter("@FiltroTipoDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroTipoDocumento) },
                new SqlParameter("@FiltroUsuario", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroUsuario) },
                new SqlParameter("@FiltroDescripcion", SqlDbType.NVarChar, 200) { Value = ValorONullCom(filtro.FiltroDescripcion) },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date) { Value = filtro.FiltroFechaDesde.HasValue ? (object)filtro.FiltroFechaDesde.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date) { Value = filtro.FiltroFechaHasta.HasValue ? (object)filtro.FiltroFechaHasta.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 200) { Value = ValorONullCom(filtro.FiltroGlobal) },
                new SqlParameter("@TipoVista", SqlDbType.NVarChar, 30) { Value = (object)(filtro.TipoVista ?? "TODOS") }
            };

            // The first result table is renamed "Compras" and the second "Metadatos", so callers
            // can address them by name. A null result becomes an empty DataSet, so the caller
            // always gets a non-null object.
            DataSet ds = objdatos.EjecutarSP("dbo.sp_Compra_ObtenerPaginado", parametros);

            if (ds == null)
                ds = new DataSet();

            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Compras")
                ds.Tables[0].TableName = "Compras";

            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
                ds.Tables[1].TableName = "Metadatos";

            return ds;
        }

        /// <summary>
        /// Same parameter set as ObtenerPaginado, but it calls sp_Compra_ObtenerPaginadoOlap, and a
        /// null TipoVista defaults to "OLAP".
        /// </summary>
        public DataSet ObtenerPaginadoOlap(FiltroCompraPaginado filtro, int codempresa)
        {
            if (filtro == null)
                filtro = new FiltroCompraPaginado();

            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();

            SqlParameter[] parametros =
            {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = filtro.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = filtro.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = (object)filtro.OrdenCampo ?? DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = (object)filtro.OrdenDireccion ?? DBNull.Value },
                new SqlParameter("@FiltroCodigo", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroCodigo) },
                new SqlParameter("@FiltroProveedor", SqlDbType.NVarChar, 200) { Value = ValorONullCom(filtro.FiltroProveedor) },
                new SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroDocumento) },
                new SqlParameter("@FiltroEstado", SqlDbType.NVarChar, 10) { Value = ValorONullCom(filtro.FiltroEstado) },
                new SqlParameter("@FiltroPlazo", SqlDbType.NVarChar, 20) { Value = ValorONullCom(filtro.FiltroPlazo) },
                new SqlParameter("@FiltroTipoDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroTipoDocumento) },
                new SqlParameter("@FiltroUsuario", SqlDbType.NVarChar, 50) { Value = ValorONullCom(filtro.FiltroUsuario) },
                new SqlParameter("@FiltroDescripcion", SqlDbType.NVarChar, 200) { Value = ValorONullCom(filtro.FiltroDescripcion) },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date) { Value = filtro.FiltroFechaDesde.HasValue ? (object)filtro.FiltroFechaDesde.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date) { Value = filtro.FiltroFechaHasta.HasValue ? (object)filtro.FiltroFechaHasta.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 200) { Value = ValorONullCom(filtro.FiltroGlobal) },
                new SqlParameter("@TipoVista", SqlDbType.NVarChar, 30) { Value = (object)(filtro.TipoVista ?? "OLAP") }
            };

            // Table naming and null handling are the same as in ObtenerPaginado.
            DataSet ds = objdatos.EjecutarSP("dbo.sp_Compra_ObtenerPaginadoOlap", parametros);

            if (ds == null)
                ds = new DataSet();

            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Compras")
                ds.Tables[0].TableName = "Compras";

            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
                ds.Tables[1].TableName = "Metadatos";

            return ds;
        }

        /// <summary>
        /// Turns a null, empty or whitespace-only filter into DBNull so the procedure receives SQL
        /// NULL. Other values are trimmed, so "  abc " is sent as "abc".
        /// </summary>
        private static object ValorONullCom(string v)
        {
            return string.IsNullOrWhiteSpace(v) ? (object)DBNull.Value : v.Trim();
        }

        /// <summary>
        /// Prepares text for a quoted SQL literal: null becomes "" and each quote is doubled, so
        /// O'Neil becomes O''Neil.
        /// </summary>
        private static string TextoSql(string v)
        {
            return (v ?? "").Replace("'", "''");
        }



        /// <summary>
        /// Sets the status of the purchase whose codcompra equals the codnotacredito argument; the
        /// status text goes through TextoSql.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            string strsql = "update Compra set [status]= '" + TextoSql(status) + "' where codcompra=" + codnotacredito.ToString() + " and codempresa=" + codempresa.ToString();
            objdatos.ActualizarTabla(strsql);
        }


        /// <summary>
        /// Returns the purchase's numeroplanillaimp, a constant tipofacturacion of 'E', and the
        /// fechaAutorizacion of the first t_facturacionestadodocto row whose d_claveAcceso matches.
        /// When no such row exists, the date column is ''.
        /// </summary>
        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            return objdatos.DatosTabla("select numeroplanillaimp,'E' as tipofacturacion ,isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =compra.numeroplanillaimp and codempresa="+ codempresa.ToString() + "),'') as fechaAutorizacion  from compra where codempresa=" + codempresa.ToString() + " and codcompra=" + codfactura.ToString() + " ");
        }
        /// <summary>
        /// Sets the status of every purchase of the company whose numeroplanillaimp equals clave;
        /// both strings go through TextoSql.
        /// </summary>
        public void ActualizarStatusSRI(string status, string clave, int codempresa)
        {
            DBAccess.DBDatos objdatos = new DBAccess.DBDatos();
            string strsql = "update Compra set [status]= '" + TextoSql(status) + "' where numeroplanillaimp='" + TextoSql(clave) + "' and codempresa=" + codempresa.ToString();
            objdatos.ActualizarTabla(strsql);
        }
    }
}
