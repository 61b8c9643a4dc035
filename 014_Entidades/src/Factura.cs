/*
 * Maps rows of the factura table to a mutable object and gathers the invoice queries and updates
 * used around it, most of them scoped by a codempresa value. The two loading constructors copy one
 * row into the private fields, and the properties expose them. Agregar, AgregarConTransaccion,
 * Modificar and ModificarConTransaccion write those fields back as literal SQL. Most other methods
 * ignore the instance fields: they take keys as arguments, create their own DBDatos and run one
 * statement or stored procedure. The paginated grid methods share ConstruirParametrosFactu and
 * NormalizarTablasPaginadoFactu, and EscaparSql doubles quotes for text literals spliced into
 * statements.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Has no static fields, so separate instances and calls share nothing but the database. The
    /// instance fields are read only by the property getters and by the four insert and update
    /// methods, so the query methods can be called in any order on any instance.
    /// </summary>
    public class Factura
    {
        /// <summary>
        /// Together with pcodempresa this forms the key that every single-invoice query here
        /// filters on. It is 0 when a loading constructor finds no row.
        /// </summary>
        private int pcodfactura;
        private string pcodcliente;
        /// <summary>
        /// Queries in this class compare ruccliente with sucursal or vSucursal arguments, and the
        /// olap grids turn its values into city labels, so within this code it behaves as a branch
        /// code.
        /// </summary>
        private string pruccliente;
        private string pcodvendedor;
        /// <summary>
        /// Loaded from the row's text form, and an empty value becomes the constructors' fixed
        /// sentinel date. Agregar and Modificar write it as yyyyMMdd, so any time of day is dropped
        /// on save.
        /// </summary>
        private DateTime pfecemis;
        private DateTime pfecvenc;
        /// <summary>
        /// Shown as the Plazo column in the grid queries. int.Parse in the constructors needs the
        /// stored column to be non-null.
        /// </summary>
        private int pcondpago;
        /// <summary>
        /// PorNroControl searches on this column, and the company-wide SoloFacturas and olap grids
        /// show it as Referencia.
        /// </summary>
        private string pnrocontrol;
        private string pdescripcion;
        private double pporcdescuento;
        private double pdescuento;
        private double pdescuentoAj;
        private double psubtotal;
        private double pimpuesto;
        private double pimpuesto5;
        private double potro;
        private double ptotal;
        private double psaldo;
        private string pimpuestostring;
        private string pordencompra;
        private int pcodempresa;
        /// <summary>
        /// Short status code. The grid queries map PDE, ANU, AUT, ERR, DEV and REC to labels and
        /// show any other value as an empty string. ANU rows are left out of most lists and
        /// relation checks.
        /// </summary>
        private string pstatus;
        private double pexento;
        private double ptarifaiva;
        private double ptarifaiva5;
        private double pice;
        private double pirbp;
        /// <summary>
        /// Document number column. Many queries keep only rows where its length is exactly 17, and
        /// the substring positions used by NumeracionEmitida and FacturasEmitidas (1–3, 5–7, 9–17)
        /// read it as three fixed-width parts.
        /// </summary>
        private string pnumeroplanillaexp;
        private string pcodlista;
        private double pmontocredito;
        /// <summary>
        /// Also matched against d_claveAcceso in InfoSerie_TipoFacturacion and checked for
        /// duplicates by ExisteRegFacturaClaveAcc and ExisteRegClaveAccFacturaExcepto.
        /// </summary>
        private string pnroautorizacion;
        /// <summary>
        /// Compared with Serie.codserie by ListarFacturasDelDiaSucursal and
        /// InfoSerie_TipoFacturacion, and counted by ExisteRegSer.
        /// </summary>
        private string pcodcorrelativo;
        private string pformadepago;
        private string pautorizado;
        private double pcosto;
        /// <summary>
        /// Loaded by the key constructor but not written by Agregar or Modificar. ActualizarArqueo
        /// and ActualizarArqueoConTransaccion set it on the stored row.
        /// </summary>
        private int pcodarqueo;
        private double pSubtotalSinDesc;
        private double pEfectivo;
        private double pCambio;
        private string paux;
        private string pusuario;

        /// <summary>
        /// Plain pass-through accessors with no validation or change tracking. impuesto5, exento,
        /// tarifaiva, tarifaiva5, ice, irbp, SubtotalSinDesc, Efectivo, Cambio and aux are never
        /// filled by the loading constructors, so they keep their defaults until set here.
        /// </summary>
        public int codfactura { get { return pcodfactura; } set { pcodfactura = value; } }
        public string codcliente { get { return pcodcliente; } set { pcodcliente = value; } }
        public string ruccliente { get { return pruccliente; } set { pruccliente = value; } }
        public string codvendedor { get { return pcodvendedor; } set { pcodvendedor = value; } }
        public DateTime fecemis { get { return pfecemis; } set { pfecemis = value; } }
        public DateTime fecvenc { get { return pfecvenc; } set { pfecvenc = value; } }
        public int condpago { get { return pcondpago; } set { pcondpago = value; } }
        public string nrocontrol { get { return pnrocontrol; } set { pnrocontrol = value; } }
        public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        public double porcdescuento { get { return pporcdescuento; } set { pporcdescuento = value; } }
        public double descuento { get { return pdescuento; } set { pdescuento = value; } }
        public double descuentoAj { get { return pdescuentoAj; } set { pdescuentoAj = value; } }
        public double subtotal { get { return psubtotal; } set { psubtotal = value; } }
        public double impuesto { get { return pimpuesto; } set { pimpuesto = value; } }
        public double impuesto5 { get { return pimpuesto5; } set { pimpuesto5 = value; } }
        public double otro { get { return potro; } set { potro = value; } }
        public double total { get { return ptotal; } set { ptotal = value; } }
        public double saldo { get { return psaldo; } set { psaldo = value; } }
        public string impuestostring { get { return pimpuestostring; } set { pimpuestostring = value; } }
        public string ordencompra { get { return pordencompra; } set { pordencompra = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string status { get { return pstatus; } set { pstatus = value; } }
        public string numeroplanillaexp { get { return pnumeroplanillaexp; } set { pnumeroplanillaexp = value; } }
        public double exento { get { return pexento; } set { pexento = value; } }
        public double tarifaiva { get { return ptarifaiva; } set { ptarifaiva = value; } }
        public double tarifaiva5 { get { return ptarifaiva5; } set { ptarifaiva5 = value; } }
        public double ice { get { return pice; } set { pice = value; } }
        public double irbp { get { return pirbp; } set { pirbp = value; } }
        public string codlista { get { return pcodlista; } set { pcodlista = value; } }
        public double montocredito { get { return pmontocredito; } set { pmontocredito = value; } }
        public string nroautorizacion { get { return pnroautorizacion; } set { pnroautorizacion = value; } }
        public string codcorrelativo { get { return pcodcorrelativo; } set { pcodcorrelativo = value; } }
        public string formadepago { get { return pformadepago; } set { pformadepago = value; } }
        public double costo { get { return pcosto; } set { pcosto = value; } }
        public string autorizado { get { return pautorizado; } set { pautorizado = value; } }
        public int codarqueo { get { return pcodarqueo; } set { pcodarqueo = value; } }
        public double SubtotalSinDesc { get { return pSubtotalSinDesc; } set { pSubtotalSinDesc = value; } }
        public double Efectivo { get { return pEfectivo; } set { pEfectivo = value; } }
        public double Cambio { get { return pCambio; } set { pCambio = value; } }
        public string aux { get { return paux; } set { paux = value; } }
        public string usuario { get { return pusuario; } set { pusuario = value; } }

        /// <summary>
        /// Leaves every string null, numbers 0 and dates at DateTime.MinValue. Agregar calls
        /// Replace directly on nrocontrol, descripcion, impuestostring, ordencompra,
        /// numeroplanillaexp, nroautorizacion and formadepago, and Modificar does the same on all
        /// of these except formadepago. Those fields must therefore be assigned before an object
        /// built here is saved.
        /// </summary>
        public Factura()
        { }

        /// <summary>
        /// Loads one invoice by codfactura and codempresa. When no row matches, it does not throw:
        /// the fields are reset to empty strings, zeros and the sentinel date, so codfactura == 0
        /// is how absence shows.
        /// </summary>
        public Factura(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // Columns missing from this SELECT keep their defaults. A Modificar issued right after
            // loading writes impuesto5, exento, tarifaiva, tarifaiva5, SubtotalSinDesc, Efectivo
            // and Cambio back as 0, so assign them first if the stored values must survive.
            DataRow Fila = Datos.RegistroTabla("SELECT codfactura,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,costo,codarqueo,isnull(autorizado,'') autorizado,codcorrelativo,ruccliente,usuario from factura where codfactura=" + codfactura + " and codempresa=" + codempresa);
            // A null row is treated as no matching invoice and selects the reset branch.
            if (Fila != null)
            {
                // Numeric columns go through ToString and then int.Parse or double.Parse. A NULL
                // column becomes an empty string and makes Parse throw FormatException, so these
                // columns have to be non-null. Both the text form and the parse use the current
                // culture, so decimal separators round-trip.
                pcodfactura = int.Parse(Fila["codfactura"].ToString());
                pcodcliente = Fila["codcliente"].ToString();
                pcodvendedor = Fila["codvendedor"].ToString();
                // A NULL date renders as an empty string and is mapped to the sentinel. Otherwise
                // the value is rebuilt from its current-culture text, which keeps the date and the
                // time to the second but drops fractions of a second.
                if (Fila["fecemis"].ToString() == "")
                    pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    pfecemis = Convert.ToDateTime(Fila["fecemis"].ToString());
                if (Fila["fecvenc"].ToString() == "")
                    pfecvenc = Convert.ToDateTime("01/01/1901");
                else
                    pfecvenc = Convert.ToDateTime(Fila["fecvenc"].ToString());
                pcondpago = int.Parse(Fila["condpago"].ToString());
                pnrocontrol = Fila["nrocontrol"].ToString();
                pcodcorrelativo = Fila["codcorrelativo"].ToString();
                pdescripcion = Fila["descripcion"].ToString();
                pporcdescuento = double.Parse(Fila["porcdescuento"].ToString());
                pdescuento = double.Parse(Fila["descuento"].ToString());
                // The query selects descuentoaj in lower case. DataRow lookup by name falls back
                // to a case-insensitive match, so this still finds the column.
                pdescuentoAj = double.Parse(Fila["descuentoAj"].ToString());
                psubtotal = double.Parse(Fila["subtotal"].ToString());
                pimpuesto = double.Parse(Fila["impuesto"].ToString());
                potro = double.Parse(Fila["otro"].ToString());
                ptotal = double.Parse(Fila["total"].ToString());
                psaldo = double.Parse(Fila["saldo"].ToString());
                pimpuestostring = Fila["impuestostring"].ToString();
                pordencompra = Fila["ordencompra"].ToString();
                pcodempresa = int.Parse(Fila["codempresa"].ToString());
                pstatus = Fila["status"].ToString();
                pnumeroplanillaexp = Fila["numeroplanillaexp"].ToString();
                pcodlista = Fila["codlista"].ToString();
                // The query wraps autorizado in isnull(...,''), so a NULL arrives as an empty
                // string and the field stays non-null.
                pautorizado = Fila["autorizado"].ToString();
                pmontocredito = double.Parse(Fila["montocredito"].ToString());
                pnroautorizacion = Fila["nroautorizacion"].ToString();
                pformadepago = Fila["formadepago"].ToString();
                pruccliente = Fila["ruccliente"].ToString();
                pcosto = double.Parse(Fila["costo"].ToString());
                pcodarqueo = int.Parse(Fila["codarqueo"].ToString());
                pusuario = Fila["usuario"].ToString();
            }
            else
            {
                // Not-found reset. Unlike the parameterless constructor, every string that the
                // save methods call Replace on becomes "" rather than null. codempresa becomes 0
                // rather than the requested company.
                pcodcorrelativo = "";
                pcodfactura = 0;
                pcodcliente = "";
                pcodvendedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                pdescuentoAj = 0;
                psubtotal = 0;
                pimpuesto = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pordencompra = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaexp = "";
                pcodlista = "";
                pmontocredito = 0;
                pnroautorizacion = "";
                pformadepago = "";
                pcosto = 0;
                pcodarqueo = 0;
                pautorizado = "";
                pruccliente = "";
                pusuario = "";
            }
        }

        /// <summary>
        /// Loads one invoice by its document number (numeroplanillaexp) within codempresa, with the
        /// same reset-on-miss behaviour as the key constructor. The lookup uses documento and
        /// codempresa.
        /// </summary>
        public Factura(int vacio, string documento, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // TOP 1 has no ORDER BY, so when several invoices share the document number, which one
            // is loaded is not determined. documento passes through EscaparSql, so null searches
            // for an empty number. Unlike the key constructor, codcorrelativo is not part of this
            // load.
            DataRow Fila = Datos.RegistroTabla("SELECT top 1 codfactura,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,costo,codarqueo,isnull(autorizado,'') autorizado,ruccliente,usuario from factura where numeroplanillaexp='" + EscaparSql(documento) + "' and codempresa=" + codempresa);
            if (Fila != null)
            {
                pcodfactura = int.Parse(Fila["codfactura"].ToString());
                pcodcliente = Fila["codcliente"].ToString();
                pcodvendedor = Fila["codvendedor"].ToString();
                if (Fila["fecemis"].ToString() == "")
                    pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    pfecemis = Convert.ToDateTime(Fila["fecemis"].ToString());
                if (Fila["fecvenc"].ToString() == "")
                    pfecvenc = Convert.ToDateTime("01/01/1901");
                else
                    pfecvenc = Convert.ToDateTime(Fila["fecvenc"].ToString());
                pcondpago = int.Parse(Fila["condpago"].ToString());
                pnrocontrol = Fila["nrocontrol"].ToString();
                pdescripcion = Fila["descripcion"].ToString();
                pporcdescuento = double.Parse(Fila["porcdescuento"].ToString());
                pdescuento = double.Parse(Fila["descuento"].ToString());
                pdescuentoAj = double.Parse(Fila["descuentoAj"].ToString());
                psubtotal = double.Parse(Fila["subtotal"].ToString());
                pimpuesto = double.Parse(Fila["impuesto"].ToString());
                potro = double.Parse(Fila["otro"].ToString());
                ptotal = double.Parse(Fila["total"].ToString());
                psaldo = double.Parse(Fila["saldo"].ToString());
                pimpuestostring = Fila["impuestostring"].ToString();
                pordencompra = Fila["ordencompra"].ToString();
                pcodempresa = int.Parse(Fila["codempresa"].ToString());
                pstatus = Fila["status"].ToString();
                pnumeroplanillaexp = Fila["numeroplanillaexp"].ToString();
                pcodlista = Fila["codlista"].ToString();
                pautorizado = Fila["autorizado"].ToString();
                pmontocredito = double.Parse(Fila["montocredito"].ToString());
                pnroautorizacion = Fila["nroautorizacion"].ToString();
                pformadepago = Fila["formadepago"].ToString();
                pcosto = double.Parse(Fila["costo"].ToString());
                pcodarqueo = int.Parse(Fila["codarqueo"].ToString());
                pruccliente = Fila["ruccliente"].ToString();
                pusuario = Fila["usuario"].ToString();
            }
            else
            {
                pcodfactura = 0;
                pcodcliente = "";
                pcodvendedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                pdescuentoAj = 0;
                psubtotal = 0;
                pimpuesto = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pordencompra = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaexp = "";
                pcodlista = "";
                pmontocredito = 0;
                pnroautorizacion = "";
                pformadepago = "";
                pcosto = 0;
                pcodarqueo = 0;
                pautorizado = "";
                pruccliente = "";
                pusuario = "";
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' literal, and maps null to
        /// "". Example: a'b becomes a''b, which SQL Server reads back as a'b.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Resolves an invoice by nrocontrol in two round trips: a TOP 1 query for its codfactura,
        /// then the key constructor for the full row. Blank input, no match, or an id that is not a
        /// positive integer all return a parameterless Factura (codfactura 0, strings null). That
        /// differs from the empty-string object the key constructor builds on a miss.
        /// </summary>
        public static Factura PorNroControl(string nrocontrol, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(nrocontrol))
            {
                return new Factura();
            }

            DBDatos Datos = new DBDatos();
            // Doubled quotes keep a value like a'b inside the literal. TOP 1 has no ORDER BY, so
            // duplicate control numbers resolve to an undetermined invoice.
            string nrocontrolNormalizado = nrocontrol.Replace("'", "''");
            DataRow Fila = Datos.RegistroTabla("SELECT TOP 1 codfactura FROM factura WHERE nrocontrol = '" + nrocontrolNormalizado + "' AND codempresa = " + codempresa);
            if (Fila == null)
            {
                return new Factura();
            }

            int codfactura;
            // TryParse guards against a non-numeric or NULL value, and the <= 0 check treats a
            // zero or negative id as absent.
            if (!int.TryParse(Fila["codfactura"].ToString(), out codfactura) || codfactura <= 0)
            {
                return new Factura();
            }

            // The full row comes through the key constructor, so the returned object has the same
            // loaded and unloaded fields as that constructor.
            return new Factura(codfactura, codempresa);
        }

        /// <summary>
        /// COUNT(*) without GROUP BY returns exactly one row even for a company with no invoices,
        /// giving 0. The isnull wrapper does not change the result.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM factura where codempresa=" + codempresa)["cantreg"].ToString());
        }

        /// <summary>
        /// Returns every invoice of the company in codfactura order. It has fewer columns than the
        /// loading constructors read; descuentoaj, montocredito, costo, codarqueo and autorizado,
        /// among others, are absent.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codfactura,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,nroautorizacion,formadepago FROM factura where  codempresa=" + codempresa + " order by codfactura");
        }

        /// <summary>
        /// Lists one day's invoices, newest first. The client name comes from a LEFT JOIN, so
        /// invoices without a matching client still appear, with an empty name. CONVERT(date,
        /// fecemis) drops the time, and the day is written as yyyyMMdd, which SQL Server reads the
        /// same way under any language setting. ISNULL(status,'') keeps NULL-status rows, which a
        /// bare status &lt;&gt; 'ANU' would exclude.
        /// </summary>
        public DataTable ListarFacturasDelDia(int codempresa, DateTime fecha)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                "SELECT f.codfactura,f.numeroplanillaexp,f.codcliente,ISNULL(c.nombre,'') AS cliente,f.ruccliente,ISNULL(f.total,0) AS total,f.fecemis " +
                "FROM Factura f " +
                "LEFT JOIN Cliente c ON c.codcliente=f.codcliente AND c.codempresa=f.codempresa " +
                "WHERE f.codempresa=" + codempresa + " " +
                "AND CONVERT(date,f.fecemis)='" + fecha.ToString("yyyyMMdd") + "' " +
                "AND ISNULL(f.status,'')<>'ANU' " +
                "ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Same list as ListarFacturasDelDia, with codcorrelativo added, optionally narrowed to one
        /// branch.
        /// </summary>
        public DataTable ListarFacturasDelDiaSucursal(int codempresa, DateTime fecha, string sucursal)
        {
            DBDatos Datos = new DBDatos();
            // A null or empty sucursal, or the literal "000", means no filter. Otherwise the
            // invoice's codcorrelativo must be one of the Serie.codserie values of the same
            // company whose codalmacen equals sucursal. The fragment begins and ends with a space
            // so it joins the surrounding text.
            string filtroSucursal = string.IsNullOrEmpty(sucursal) || sucursal == "000" ? ""
                : " AND f.codcorrelativo IN (SELECT s.codserie FROM Serie s WHERE s.codempresa=f.codempresa AND s.codalmacen='" + sucursal.Replace("'", "''") + "') ";
            return Datos.DatosTabla(
                "SELECT f.codfactura,f.numeroplanillaexp,f.codcliente,ISNULL(c.nombre,'') AS cliente,f.ruccliente,ISNULL(f.total,0) AS total,f.fecemis,ISNULL(f.codcorrelativo,'') AS codcorrelativo " +
                "FROM Factura f " +
                "LEFT JOIN Cliente c ON c.codcliente=f.codcliente AND c.codempresa=f.codempresa " +
                "WHERE f.codempresa=" + codempresa + " " +
                "AND CONVERT(date,f.fecemis)='" + fecha.ToString("yyyyMMdd") + "' " +
                "AND ISNULL(f.status,'')<>'ANU' " +
                filtroSucursal +
                "ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Quick search over invoices with status PDE only, newest first, capped at 50 rows.
        /// criterio must be non-null because Replace is called on it directly.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // The same criterio is matched as a substring against codfactura, descripcion,
            // codcliente, the client name from a correlated subquery, and fecemis rendered with
            // style 103 (dd/mm/yyyy). An empty criterio becomes LIKE '%%', which matches any
            // non-NULL value, so the result falls back to the latest 50 PDE invoices.
            return Datos.DatosTabla("SELECT top 50 codfactura,fecemis,descripcion,codcliente,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codlista,nroautorizacion,formadepago FROM factura p where (status='PDE') and (codfactura like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa + " order by codfactura desc");
        }

        /// <summary>
        /// Returns up to 100 invoices of one client (criterio is the codcliente), with fecemis
        /// already formatted as dd/mm/yyyy text. sqlcriterio is appended verbatim after the company
        /// filter, so it must be empty or a complete fragment starting with a space and AND, such
        /// as " and status&lt;&gt;'ANU'".
        /// </summary>
        public DataTable ObtenerTodosCriterioNota(string sqlcriterio, string criterio, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT top 100 codfactura,convert(varchar,CONVERT (char(10), fecemis, 103)) as fecemis,numeroplanillaexp,total  FROM factura p where codcliente ='" + EscaparSql(criterio) + "' and codempresa=" + codempresa + sqlcriterio + "  order by codfactura desc");
        }

        /// <summary>
        /// Same shape as ObtenerTodosCriterioNota but reads Cotizacion2. codcotizacion is renamed
        /// to codfactura so both results carry identical column names.
        /// </summary>
        public DataTable ObtenerTodosCriterioCoti(string sqlcriterio, string criterio, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT top 100 codcotizacion as codfactura,convert(varchar,CONVERT (char(10), fecemis, 103)) as fecemis,numeroplanillaexp,total  FROM Cotizacion2 p where codcliente ='" + EscaparSql(criterio) + "' and codempresa=" + codempresa + sqlcriterio + "  order by codcotizacion desc");
        }

        /// <summary>
        /// Returns the invoice with the given key as a DataTable of zero or one rows. Its columns
        /// include exento, tarifaiva, ice and irbp, which the key constructor does not load.
        /// </summary>
        public DataTable Top1(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codfactura,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,costo,codarqueo,isnull(autorizado,'') autorizado,exento,tarifaiva,ice,irbp,codcorrelativo from factura where codfactura=" + codfactura + " and codempresa=" + codempresa);
        }

        /// <summary>
        /// Search like ObtenerTodosCriterio but over every status, not just PDE, and the status
        /// column is returned so results can be told apart. The 50-row cap and newest-first order
        /// still apply, and criterio must be non-null.
        /// </summary>
        public DataTable ObtenerTodosCriterioM(string criterio, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT top 50 codfactura,fecemis,descripcion,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,status FROM factura p where (codfactura like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa + " order by codfactura desc");
        }

        /// <summary>
        /// Searches invoices whose status is not ANU, matching numeroplanillaexp in place of
        /// descripcion. A NULL status is excluded too, because NULL &lt;&gt; 'ANU' is not true.
        /// formapago is the tipo of a DetalleCobroForma row for the invoice, or 'CREDI' when there
        /// is none. With several rows, TOP 1 without ORDER BY leaves the pick open.
        /// </summary>
        public DataTable ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT top 50 codfactura,fecemis,descripcion,codcliente,total,numeroplanillaexp, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codlista,isnull((select top 1 tipo from DetalleCobroForma where codfactura = p.codfactura and codempresa = p.codempresa), 'CREDI') as formapago  FROM factura p where (status<>'ANU') and (codfactura like '%" + criterio.Replace("'", "''") + "%' or numeroplanillaexp like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa + " order by codfactura desc");
        }

        /// <summary>
        /// ObtenerTodosCriterio2 restricted to ruccliente = sucursal. Both sucursal and criterio
        /// must be non-null because Replace is called on them directly.
        /// </summary>
        public DataTable ObtenerTodosCriterio2PorSucursal(string criterio, string sucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT top 50 codfactura,fecemis,descripcion,codcliente,total,numeroplanillaexp, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codlista,isnull((select top 1 tipo from DetalleCobroForma where codfactura = p.codfactura and codempresa = p.codempresa), 'CREDI') as formapago  FROM factura p where (status<>'ANU') and ruccliente='" + sucursal.Replace("'", "''") + "' and (codfactura like '%" + criterio.Replace("'", "''") + "%' or numeroplanillaexp like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa + " order by codfactura desc");
        }

        /// <summary>
        /// ObtenerTodosCriterio2 restricted to one client. codcliente goes through EscaparSql, so
        /// null matches an empty codcliente, while criterio must still be non-null.
        /// </summary>
        public DataTable ObtenerTodosCriterioxCliente(string criterio, string codcliente, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT top 50 codfactura,fecemis,descripcion,codcliente,total,numeroplanillaexp, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codlista,isnull((select top 1 tipo from DetalleCobroForma where codfactura = p.codfactura and codempresa = p.codempresa), 'CREDI') as formapago  FROM factura p where (status<>'ANU') and (codfactura like '%" + criterio.Replace("'", "''") + "%' or numeroplanillaexp like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa + " and p.codcliente='" + EscaparSql(codcliente) + "' order by codfactura desc");
        }

        /// <summary>
        /// Returns the status of an invoice with that nroautorizacion, or "0" when none matches.
        /// "0" is the not-found marker, not a status. With duplicates, the first row returned wins.
        /// </summary>
        public string ObtenerFacturaAutorizacion(string nroautorizacion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("SELECT status from factura where nroautorizacion='" + EscaparSql(nroautorizacion) + "' and codempresa=" + codempresa);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Computes the page count, then returns one page from spFacturapaginado. registrospagina
        /// must be positive, because zero makes the SQL division fail.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos Datos = new DBDatos();
            // The count query computes (count - 1) / size + 1 with integer division. Example: 45
            // rows at 20 per page gives 44/20 + 1 = 3, and 40 rows gives 39/20 + 1 = 2. No rows
            // gives -1/20 + 1 = 1, since T-SQL truncates toward zero, so an empty company still
            // reports one page.
            DataRow Fila = Datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM factura where  codempresa=" + codempresa);
            totalpaginas = int.Parse(Fila["totalpaginas"].ToString());
            // inicio == 0 requests paginasolicitada. Any other value jumps to the last page, using
            // the total just computed. Example: inicio 1 with 3 pages requests page 3.
            return Datos.DatosTabla("exec spFacturapaginado  " + codempresa + "," + (inicio == 0 ? paginasolicitada : totalpaginas) + "," + registrospagina);
        }

        /// <summary>
        /// Full invoice grid for the company, newest first, with client name, status label, plazo,
        /// amounts, retained amount and authorization number.
        /// </summary>
        public DataTable ObtenerTodoGridControl(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // The retention subquery sums RetencionCDetalle.montoretenido per (codempresa, numero)
            // before joining on numero = codfactura, so an invoice with several retention lines
            // still yields one grid row, and one with none shows 0 through ISNULL. A status
            // outside the CASE list shows an empty Estado, the same as PDE.
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura AS Codigo,
        ISNULL(c.nombre, '') AS Cliente,
        f.numeroplanillaexp AS Documento,
        CASE 
            WHEN f.[status] = 'PDE' THEN ''
            WHEN f.[status] = 'ANU' THEN 'ANULADO'
            WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
            WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
            WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
            WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
            ELSE ''
        END AS Estado,
        f.fecemis AS Emision,
        f.condpago AS Plazo,
        f.Impuesto, f.Total, f.Saldo,
        ISNULL(r.Retenido, 0) AS Retenido,
        f.nroautorizacion AS Autorizacion
FROM Factura f
LEFT JOIN Cliente c 
        ON c.codempresa = f.codempresa 
       AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) AS Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa 
    AND r.numero = f.codfactura
WHERE f.codempresa = " + codempresa + @"
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Same grid as the company-wide overload, limited to ruccliente = vSucursal. A null
        /// vSucursal matches an empty ruccliente through EscaparSql.
        /// </summary>
        public DataTable ObtenerTodoGridControl(string vSucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura AS Codigo,
        ISNULL(c.nombre, '') AS Cliente,
        f.numeroplanillaexp AS Documento,
        CASE 
            WHEN f.[status] = 'PDE' THEN ''
            WHEN f.[status] = 'ANU' THEN 'ANULADO'
            WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
            WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
            WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
            WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
            ELSE ''
        END AS Estado,
        f.fecemis AS Emision,
        f.condpago AS Plazo,
        f.Impuesto, f.Total, f.Saldo,
        ISNULL(r.Retenido, 0) AS Retenido,
        f.nroautorizacion AS Autorizacion
FROM Factura f
LEFT JOIN Cliente c 
        ON c.codempresa = f.codempresa 
       AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) AS Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa 
    AND r.numero = f.codfactura
WHERE f.codempresa = " + codempresa + @"
  AND f.ruccliente = '" + EscaparSql(vSucursal) + @"'
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Transport variant of the grid. It drops the authorization column and adds Semana, the
        /// ISO week number of fecemis. The client name is c.nombre without ISNULL, so an invoice
        /// whose client is missing shows NULL there rather than an empty string.
        /// </summary>
        public DataTable ObtenerTodoGridControl_Transporte(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura as Codigo,
    c.nombre as Cliente,
    f.numeroplanillaexp as Documento,
    CASE 
        WHEN f.[status] = 'PDE' THEN ''
        WHEN f.[status] = 'ANU' THEN 'ANULADO'
        WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
        WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
        WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
        WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
        ELSE ''
    END AS Estado,
    f.fecemis as Emision,
    f.condpago as Plazo,
    f.Impuesto, f.Total, f.Saldo,
    ISNULL(r.Retenido,0) as Retenido,
    DATEPART(ISO_WEEK, f.fecemis) as Semana
FROM factura f
LEFT JOIN cliente c 
       ON c.codempresa = f.codempresa 
      AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) as Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa 
   AND r.numero = f.codfactura
WHERE f.codempresa = " + codempresa + @"
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Transport grid for one ruccliente value, otherwise identical to the company-wide
        /// version.
        /// </summary>
        public DataTable ObtenerTodoGridControl_Transporte(string vSucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura as Codigo,
    c.nombre as Cliente,
    f.numeroplanillaexp as Documento,
    CASE 
        WHEN f.[status] = 'PDE' THEN ''
        WHEN f.[status] = 'ANU' THEN 'ANULADO'
        WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
        WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
        WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
        WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
        ELSE ''
    END AS Estado,
    f.fecemis as Emision,
    f.condpago as Plazo,
    f.Impuesto, f.Total, f.Saldo,
    ISNULL(r.Retenido,0) as Retenido,
    DATEPART(ISO_WEEK, f.fecemis) as Semana
FROM factura f
LEFT JOIN cliente c 
       ON c.codempresa = f.codempresa 
      AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) as Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa 
   AND r.numero = f.codfactura
WHERE f.codempresa = " + codempresa + @"
  AND f.ruccliente = '" + EscaparSql(vSucursal) + @"'
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Grid limited to rows whose numeroplanillaexp is exactly 17 characters long. It adds Hora
        /// from fechainc in style 8 (hh:mi:ss), Subtotal, and nrocontrol as Referencia. A NULL
        /// number drops out because LEN returns NULL.
        /// </summary>
        public DataTable ObtenerTodoGridControlSoloFacturas(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura as Codigo,
    c.nombre as Cliente,
    f.numeroplanillaexp as Documento,
    CASE 
        WHEN f.[status] = 'PDE' THEN ''
        WHEN f.[status] = 'ANU' THEN 'ANULADO'
        WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
        WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
        WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
        WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
        ELSE ''
    END AS Estado,
    f.fecemis as Emision,
    CONVERT(varchar, f.fechainc, 8) as Hora,
    f.condpago as Plazo,
    f.Impuesto, f.Subtotal, f.Total, f.Saldo,
    ISNULL(r.Retenido,0) as Retenido,
    f.nrocontrol as Referencia,
    f.nroautorizacion as Autorizacion
FROM factura f
LEFT JOIN cliente c 
       ON c.codempresa = f.codempresa 
      AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) as Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa 
   AND r.numero = f.codfactura
WHERE f.codempresa = " + codempresa + @"
  AND LEN(f.numeroplanillaexp) = 17
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Wider grid for one ruccliente value. It adds Usuario, Descripcion, a city label derived
        /// from ruccliente, ordencompra as Guía, and the aggregated detail aux values. The label
        /// CASE has no ELSE, so any ruccliente outside the six listed codes yields NULL in that
        /// column.
        /// </summary>
        public DataTable ObtenerTodoGridControlSoloFacturas_olap(string vSucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // The g subquery trims each detallefactura.aux, drops NULL and blank values, removes
            // duplicates per invoice and joins the rest with ', '. Example: lines holding ' G1',
            // 'G1 ' and 'G2' reduce to G1 and G2, giving 'G1, G2' or 'G2, G1', since STRING_AGG
            // has no WITHIN GROUP order here.
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura as Codigo,
    c.nombre as Cliente,
    f.numeroplanillaexp as Documento,
    CASE 
        WHEN f.[status] = 'PDE' THEN ''
        WHEN f.[status] = 'ANU' THEN 'ANULADO'
        WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
        WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
        WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
        WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
        ELSE ''
    END AS Estado,
    f.fecemis as Emision,
    CONVERT(varchar, f.fechainc, 8) as Hora,
    f.condpago as Plazo,
    f.Impuesto, f.Subtotal, f.Total, f.Saldo, f.Usuario, f.Descripcion,
    CASE 
        WHEN f.ruccliente IN ('001','004') THEN 'Guayaquil'
        WHEN f.ruccliente IN ('002','006') THEN 'Quito'
        WHEN f.ruccliente IN ('003','007') THEN 'Cuenca'
    END as Surursal,
    ISNULL(r.Retenido,0) as Retenido,
    f.nrocontrol as Referencia,
    f.ordencompra as 'Guía',
    f.nroautorizacion as Autorizacion,
    ISNULL(g.GuiasDetalle,'') as 'Guías detalle'
FROM factura f
LEFT JOIN cliente c 
       ON c.codempresa = f.codempresa 
      AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) as Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa AND r.numero = f.codfactura
LEFT JOIN (
        SELECT t.codempresa, t.codfactura, STRING_AGG(t.aux, ', ') as GuiasDetalle
        FROM (
                SELECT DISTINCT codempresa, codfactura, LTRIM(RTRIM(aux)) as aux
                FROM detallefactura
                WHERE aux IS NOT NULL AND LTRIM(RTRIM(aux)) <> ''
        ) t
        GROUP BY t.codempresa, t.codfactura
) g ON g.codempresa = f.codempresa AND g.codfactura = f.codfactura
WHERE f.codempresa = " + codempresa + @"
  AND f.ruccliente = '" + EscaparSql(vSucursal) + @"'
  AND LEN(f.numeroplanillaexp) = 17
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Company-wide version of the olap grid. The aggregated aux column is named AuxConcatenado
        /// instead of 'Guías detalle', so grid bindings written for one do not fit the other.
        /// </summary>
        public DataTable ObtenerTodoGridControlSoloFacturas_olap_2(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura as Codigo,
    c.nombre as Cliente,
    f.numeroplanillaexp as Documento,
    CASE 
        WHEN f.[status] = 'PDE' THEN ''
        WHEN f.[status] = 'ANU' THEN 'ANULADO'
        WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
        WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
        WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
        WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
        ELSE ''
    END AS Estado,
    f.fecemis as Emision,
    CONVERT(varchar, f.fechainc, 8) as Hora,
    f.condpago as Plazo,
    f.Impuesto, f.Subtotal, f.Total, f.Saldo, f.Usuario, f.Descripcion,
    CASE 
        WHEN f.ruccliente IN ('001','004') THEN 'Guayaquil'
        WHEN f.ruccliente IN ('002','006') THEN 'Quito'
        WHEN f.ruccliente IN ('003','007') THEN 'Cuenca'
    END as Surursal,
    ISNULL(r.Retenido,0) as Retenido,
    f.nrocontrol as Referencia,
    f.ordencompra as 'Guía',
    f.nroautorizacion as Autorizacion,
    ISNULL(g.GuiasDetalle,'') as AuxConcatenado
FROM factura f
LEFT JOIN cliente c 
       ON c.codempresa = f.codempresa 
      AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) as Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa AND r.numero = f.codfactura
LEFT JOIN (
        SELECT t.codempresa, t.codfactura, STRING_AGG(t.aux, ', ') as GuiasDetalle
        FROM (
                SELECT DISTINCT codempresa, codfactura, LTRIM(RTRIM(aux)) as aux
                FROM detallefactura
                WHERE aux IS NOT NULL AND LTRIM(RTRIM(aux)) <> ''
        ) t
        GROUP BY t.codempresa, t.codfactura
) g ON g.codempresa = f.codempresa AND g.codfactura = f.codfactura
WHERE f.codempresa = " + codempresa + @"
  AND LEN(f.numeroplanillaexp) = 17
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// SoloFacturas grid for one ruccliente value. Unlike the company-wide overload, it has no
        /// Referencia column.
        /// </summary>
        public DataTable ObtenerTodoGridControlSoloFacturas(string vSucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(
                @"SELECT 
    f.codfactura as Codigo,
    c.nombre as Cliente,
    f.numeroplanillaexp as Documento,
    CASE 
        WHEN f.[status] = 'PDE' THEN ''
        WHEN f.[status] = 'ANU' THEN 'ANULADO'
        WHEN f.[status] = 'AUT' THEN 'AUTORIZADO'
        WHEN f.[status] = 'ERR' THEN 'NO AUTORIZADO'
        WHEN f.[status] = 'DEV' THEN 'DEVUELTA SRI'
        WHEN f.[status] = 'REC' THEN 'RECIBIDA SRI'
        ELSE ''
    END AS Estado,
    f.fecemis as Emision,
    CONVERT(varchar, f.fechainc, 8) as Hora,
    f.condpago as Plazo,
    f.Impuesto, f.Subtotal, f.Total, f.Saldo,
    ISNULL(r.Retenido,0) as Retenido,
    f.nroautorizacion as Autorizacion
FROM factura f
LEFT JOIN cliente c 
       ON c.codempresa = f.codempresa 
      AND c.codcliente = f.codcliente
LEFT JOIN (
        SELECT codempresa, numero, SUM(montoretenido) as Retenido
        FROM RetencionCDetalle
        GROUP BY codempresa, numero
) r ON r.codempresa = f.codempresa 
   AND r.numero = f.codfactura
WHERE f.codempresa = " + codempresa + @"
  AND f.ruccliente = '" + EscaparSql(vSucursal) + @"'
  AND LEN(f.numeroplanillaexp) = 17
ORDER BY f.codfactura DESC");
        }

        /// <summary>
        /// Server-side paging through dbo.sp_Factura_ObtenerTodoGridControlPaginado. A null filtro
        /// becomes a new FiltroFacturaPaginado whose Pagina and TamanoPagina are sent as they are.
        /// The returned DataSet has its first two tables renamed Documentos and Metadatos.
        /// </summary>
        public DataSet ObtenerTodoGridControlPaginado(FiltroFacturaPaginado filtro, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, null, false);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControlPaginado", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        public DataSet ObtenerTodoGridControlPaginado(FiltroFacturaPaginado filtro, string vSucursal, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, vSucursal, false);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControlPaginadoSuc", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        /// <summary>
        /// Each procedure name must stay paired with the matching sucursal and esOlap arguments.
        /// Stored-procedure parameters are bound by name, and one the procedure does not declare
        /// makes the call fail.
        /// </summary>
        public DataSet ObtenerTodoGridControl_TransportePaginado(FiltroFacturaPaginado filtro, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, null, false);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControl_TransportePaginado", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        public DataSet ObtenerTodoGridControl_TransportePaginado(FiltroFacturaPaginado filtro, string vSucursal, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, vSucursal, false);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControl_TransportePaginadoSuc", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        public DataSet ObtenerTodoGridControlSoloFacturasPaginado(FiltroFacturaPaginado filtro, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, null, false);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControlSoloFacturasPaginado", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        public DataSet ObtenerTodoGridControlSoloFacturasPaginado(FiltroFacturaPaginado filtro, string vSucursal, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, vSucursal, false);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControlSoloFacturasPaginadoSuc", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        /// <summary>
        /// Only the two olap procedures are called with esOlap true, which adds the five extra
        /// filters for usuario, descripción, the branch column, guía and guías detalle.
        /// </summary>
        public DataSet ObtenerTodoGridControlSoloFacturas_olapPaginado(FiltroFacturaPaginado filtro, string vSucursal, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, vSucursal, true);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControlSoloFacturas_olapPaginado", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        public DataSet ObtenerTodoGridControlSoloFacturas_olap_2Paginado(FiltroFacturaPaginado filtro, int codempresa)
        {
            if (filtro == null) filtro = new FiltroFacturaPaginado();

            DBDatos Datos = new DBDatos();
            SqlParameter[] parametros = ConstruirParametrosFactu(filtro, codempresa, null, true);
            DataSet resultado = Datos.EjecutarSP("dbo.sp_Factura_ObtenerTodoGridControlSoloFacturas_olap_2Paginado", parametros);
            NormalizarTablasPaginadoFactu(resultado);
            return resultado;
        }

        private static SqlParameter[] ConstruirParametrosFactu(FiltroFacturaPaginado f, int codempresa, string sucursal, bool esOlap)
        {
            // Text filters go through ValorONullPagFactu, so blank values become NULL and the
            // others are trimmed. OrdenCampo and OrdenDireccion only map null to NULL and keep
            // blank or padded text. Date filters take .Date, dropping the time, and an unset
            // nullable date is sent as NULL. The declared sizes cap text, so a longer value is cut
            // to that length when the command runs.
            var lista = new List<SqlParameter>
            {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = f.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = f.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = (object)f.OrdenCampo ?? DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = (object)f.OrdenDireccion ?? DBNull.Value },
                new SqlParameter("@FiltroCodigo", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroCodigo) },
                new SqlParameter("@FiltroCliente", SqlDbType.NVarChar, 200) { Value = ValorONullPagFactu(f.FiltroCliente) },
                new SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroDocumento) },
                new SqlParameter("@FiltroEstado", SqlDbType.NVarChar, 30) { Value = ValorONullPagFactu(f.FiltroEstado) },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date) { Value = (object)f.FiltroFechaDesde?.Date ?? DBNull.Value },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date) { Value = (object)f.FiltroFechaHasta?.Date ?? DBNull.Value },
                new SqlParameter("@FiltroPlazo", SqlDbType.NVarChar, 30) { Value = ValorONullPagFactu(f.FiltroPlazo) },
                new SqlParameter("@FiltroReferencia", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroReferencia) },
                new SqlParameter("@FiltroAutorizacion", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroAutorizacion) },
                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 200) { Value = ValorONullPagFactu(f.FiltroGlobal) }
            };

            // An empty string still adds @Sucursal; only null leaves it out.
            if (sucursal != null)
            {
                lista.Add(new SqlParameter("@Sucursal", SqlDbType.NVarChar, 20) { Value = sucursal });
            }

            if (esOlap)
            {
                lista.Add(new SqlParameter("@FiltroUsuario", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroUsuario) });
                lista.Add(new SqlParameter("@FiltroDescripcion", SqlDbType.NVarChar, 200) { Value = ValorONullPagFactu(f.FiltroDescripcion) });
                lista.Add(new SqlParameter("@FiltroSucursalCol", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroSucursalCol) });
                lista.Add(new SqlParameter("@FiltroGuia", SqlDbType.NVarChar, 50) { Value = ValorONullPagFactu(f.FiltroGuia) });
                lista.Add(new SqlParameter("@FiltroGuiasDetalle", SqlDbType.NVarChar, 200) { Value = ValorONullPagFactu(f.FiltroGuiasDetalle) });
            }

            return lista.ToArray();
        }

        /// <summary>
        /// Example: "  ABC " is sent as "ABC", and "", "   " or null become DBNull.Value.
        /// </summary>
        private static object ValorONullPagFactu(string v)
        {
            if (!string.IsNullOrWhiteSpace(v)) { return v.Trim(); }
            return DBNull.Value;
        }

        /// <summary>
        /// Renames the tables by position so callers can read ds.Tables["Documentos"] and
        /// ds.Tables["Metadatos"] whatever names EjecutarSP assigned. A null DataSet or missing
        /// tables are left as they are.
        /// </summary>
        private static void NormalizarTablasPaginadoFactu(DataSet ds)
        {
            if (ds == null) { return; }
            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Documentos") { ds.Tables[0].TableName = "Documentos"; }
            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos") { ds.Tables[1].TableName = "Metadatos"; }
        }

        /// <summary>
        /// Returns a table holding the highest codfactura among the company's invoices whose number
        /// is 17 characters long, or no rows when there is none.
        /// </summary>
        public DataTable IniciaFactura(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select top 1 codfactura from factura where codempresa=" + codempresa + " and len(numeroplanillaexp)=17 order by codfactura desc ");
        }

        /// <summary>
        /// Same as the company-wide overload, limited to ruccliente = vSucursal.
        /// </summary>
        public DataTable IniciaFactura(string vSucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select top 1 codfactura from factura where codempresa=" + codempresa + " and ruccliente='" + EscaparSql(vSucursal) + "' and len(numeroplanillaexp)=17 order by codfactura desc");
        }

        /// <summary>
        /// Branch version of ObtenerTodosPaginado. It counts only rows with ruccliente = sucursal
        /// and passes sucursal as a fourth argument to spFacturaPaginadoSucursal. The page formula
        /// and the inicio rule are unchanged.
        /// </summary>
        public DataTable ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas FROM factura where codempresa=" + codempresa + " and ruccliente='" + EscaparSql(sucursal) + "'");
            totalpaginas = int.Parse(Fila["totalpaginas"].ToString());
            return Datos.DatosTabla("exec spFacturaPaginadoSucursal  " + codempresa + "," + (inicio == 0 ? paginasolicitada : totalpaginas) + "," + registrospagina + " ,'" + EscaparSql(sucursal) + "'");
        }

        /// <summary>
        /// Search paging where the caller supplies SQL text. strsql is placed right before
        /// "codempresa=" in the count query, so it must be empty or end with AND and a space, such
        /// as "status='PDE' and ". strsql2 goes into a single-quoted argument as is, so any quote
        /// inside it must already be doubled.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, string strsql3, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM Factura where " + strsql + " codempresa=" + codempresa);
            totalpaginas = int.Parse(Fila["totalpaginas"].ToString());
            // strsql3 only chooses the procedure. "" calls spFacturapaginadobusqueda, and any
            // other value, null included, calls spFacturapaginadobusqueda2. Unlike the int
            // overload, there is no inicio switch: paginasolicitada is passed directly.
            if (strsql3 == "")
            {
                return Datos.DatosTabla("exec spFacturapaginadobusqueda  '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
            }
            else
            {
                return Datos.DatosTabla("exec spFacturapaginadobusqueda2 '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
            }
        }

        /// <summary>
        /// Same as the preceding search overload but with the ...Sucursal procedures. The count
        /// query applies no branch filter of its own, so any such condition has to be inside strsql
        /// for the page total to agree with the page contents.
        /// </summary>
        public DataTable ObtenerTodosPaginadoSucursal(string strsql, string strsql2, string strsql3, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM Factura where " + strsql + " codempresa=" + codempresa);
            totalpaginas = int.Parse(Fila["totalpaginas"].ToString());
            if (strsql3 == "")
            {
                return Datos.DatosTabla("exec spFacturapaginadobusquedaSucursal  '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
            }
            else
            {
                return Datos.DatosTabla("exec spFacturapaginadobusqueda2Sucursal '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
            }
        }

        /// <summary>
        /// The Existe* checks count matching rows within codempresa and return true when the count
        /// is above zero.
        /// </summary>
        public bool ExisteReg(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where codfactura=" + codfactura + " and codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// True when any invoice of the company carries serie in codcorrelativo.
        /// </summary>
        public bool ExisteRegSer(string serie, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where codcorrelativo='" + EscaparSql(serie) + "' and codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// True when the document number is already used in the company, annulled invoices
        /// included.
        /// </summary>
        public bool ExisteRegFactura(string factura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where numeroplanillaexp='" + EscaparSql(factura) + "' and codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// True when the authorization number is already used in the company, annulled invoices
        /// included.
        /// </summary>
        public bool ExisteRegFacturaClaveAcc(string nroautorizacion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where nroautorizacion='" + EscaparSql(nroautorizacion) + "' and codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Duplicate check that skips the invoice whose codfactura is vfactura, so saving an edited
        /// invoice does not collide with its own number.
        /// </summary>
        public bool ExisteRegFacturaExcepto(string factura, int codempresa, int vfactura)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where numeroplanillaexp='" + EscaparSql(factura) + "' and codempresa=" + codempresa + " and codfactura<>" + vfactura)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Same self-exclusion as ExisteRegFacturaExcepto, applied to the authorization number.
        /// </summary>
        public bool ExisteRegClaveAccFacturaExcepto(string nroautorizacion, int codempresa, int vfactura)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where nroautorizacion='" + EscaparSql(nroautorizacion) + "' and codempresa=" + codempresa + " and codfactura<>" + vfactura)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }


        /// <summary>
        /// Sends the header fields of factura and all its detail lines to
        /// sp_InsertarFacturaConDetalles in one call, on a connection opened from
        /// DBDatos.ObtenerCadenaConexion. No SqlTransaction is opened on the C# side, so any
        /// all-or-nothing behaviour comes from the procedure. A null detalles throws before the
        /// call, and an empty list sends an empty table.
        /// </summary>
        public void AgregarFacturaConDetallesConTransaccion(Factura factura, List<DetalleFactura> detalles)
        {
            DBDatos Datos = new DBDatos();
            // The using blocks close the connection and dispose the command even when
            // ExecuteNonQuery throws.
            using (SqlConnection conn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            {
                conn.Open();
                using (SqlCommand command = new SqlCommand("sp_InsertarFacturaConDetalles", conn))
                {
                    command.CommandType = CommandType.StoredProcedure;

                    // Asignación de parámetros para la tabla Factura
                    command.Parameters.AddWithValue("@codfactura", factura.codfactura);
                    // AddWithValue infers SQL types from the .NET values. A string property that
                    // is still null is sent as a parameter with no value, not as DBNull, which SQL
                    // Server reports as a missing argument unless the procedure gives it a
                    // default.
                    command.Parameters.AddWithValue("@codcliente", factura.codcliente);
                    command.Parameters.AddWithValue("@ruccliente", factura.ruccliente);
                    command.Parameters.AddWithValue("@codvendedor", factura.codvendedor);
                    command.Parameters.AddWithValue("@fecemis", factura.fecemis);
                    command.Parameters.AddWithValue("@fecvenc", factura.fecvenc);
                    command.Parameters.AddWithValue("@condpago", factura.condpago);
                    command.Parameters.AddWithValue("@nrocontrol", factura.nrocontrol);
                    command.Parameters.AddWithValue("@descripcion", factura.descripcion);
                    command.Parameters.AddWithValue("@porcdescuento", factura.porcdescuento);
                    command.Parameters.AddWithValue("@descuento", factura.descuento);
                    command.Parameters.AddWithValue("@descuentoAj", factura.descuentoAj);
                    command.Parameters.AddWithValue("@subtotal", factura.subtotal);
                    command.Parameters.AddWithValue("@impuesto", factura.impuesto);
                    command.Parameters.AddWithValue("@impuesto5", factura.impuesto5);
                    command.Parameters.AddWithValue("@otro", factura.otro);
                    command.Parameters.AddWithValue("@total", factura.total);
                    command.Parameters.AddWithValue("@saldo", factura.saldo);
                    command.Parameters.AddWithValue("@impuestostring", factura.impuestostring);
                    command.Parameters.AddWithValue("@ordencompra", factura.ordencompra);
                    command.Parameters.AddWithValue("@codempresa", factura.codempresa);
                    command.Parameters.AddWithValue("@status", factura.status);
                    command.Parameters.AddWithValue("@exento", factura.exento);
                    command.Parameters.AddWithValue("@tarifaiva", factura.tarifaiva);
                    command.Parameters.AddWithValue("@tarifaiva5", factura.tarifaiva5);
                    command.Parameters.AddWithValue("@ice", factura.ice);
                    command.Parameters.AddWithValue("@irbp", factura.irbp);
                    command.Parameters.AddWithValue("@numeroplanillaexp", factura.numeroplanillaexp);
                    command.Parameters.AddWithValue("@codlista", factura.codlista);
                    command.Parameters.AddWithValue("@montocredito", factura.montocredito);
                    command.Parameters.AddWithValue("@nroautorizacion", factura.nroautorizacion);
                    command.Parameters.AddWithValue("@codcorrelativo", factura.codcorrelativo);
                    command.Parameters.AddWithValue("@formadepago", factura.formadepago);
                    command.Parameters.AddWithValue("@autorizado", factura.autorizado);
                    command.Parameters.AddWithValue("@costo", factura.costo);
                    command.Parameters.AddWithValue("@codarqueo", factura.codarqueo);
                    command.Parameters.AddWithValue("@SubtotalSinDesc", factura.SubtotalSinDesc);
                    command.Parameters.AddWithValue("@Efectivo", factura.Efectivo);
                    command.Parameters.AddWithValue("@Cambio", factura.Cambio);

                    // Creación y llenado de la tabla de detalles
                    DataTable detallesTable = new DataTable();
                    // A table-valued parameter built from a DataTable is matched to the table type
                    // by column position, not by name. This column order and these types must stay
                    // in step with dbo.DetalleFacturaType.
                    detallesTable.Columns.Add("codarticulo", typeof(string));
                    detallesTable.Columns.Add("cantidad", typeof(decimal));
                    detallesTable.Columns.Add("precio", typeof(decimal));
                    detallesTable.Columns.Add("registro", typeof(int));
                    detallesTable.Columns.Add("codfactura", typeof(int));
                    detallesTable.Columns.Add("codempresa", typeof(int));
                    detallesTable.Columns.Add("codalmacen", typeof(string));
                    detallesTable.Columns.Add("codmedida", typeof(string));
                    detallesTable.Columns.Add("total", typeof(decimal));
                    detallesTable.Columns.Add("porcdescuento", typeof(decimal));
                    detallesTable.Columns.Add("codimp", typeof(string));
                    detallesTable.Columns.Add("tipoorigen", typeof(string));
                    detallesTable.Columns.Add("nroorigen", typeof(int));
                    detallesTable.Columns.Add("renglonorigen", typeof(int));
                    detallesTable.Columns.Add("pendiente", typeof(decimal));
                    detallesTable.Columns.Add("ultimocosto", typeof(decimal));
                    detallesTable.Columns.Add("costo", typeof(decimal));
                    detallesTable.Columns.Add("contenidosec", typeof(decimal));
                    detallesTable.Columns.Add("codmedidasec", typeof(string));
                    detallesTable.Columns.Add("cantidadsec", typeof(decimal));
                    detallesTable.Columns.Add("cantfraccion", typeof(int));
                    detallesTable.Columns.Add("precfraccion", typeof(decimal));
                    detallesTable.Columns.Add("preciosec", typeof(decimal));
                    detallesTable.Columns.Add("totalsec", typeof(decimal));
                    detallesTable.Columns.Add("valorsec", typeof(decimal));
                    detallesTable.Columns.Add("descripciondetalle", typeof(string));
                    detallesTable.Columns.Add("codvendedordetalle", typeof(string));
                    detallesTable.Columns.Add("descuento", typeof(decimal));
                    detallesTable.Columns.Add("descfraccion", typeof(decimal));
                    detallesTable.Columns.Add("totalsindesc", typeof(decimal));
                    detallesTable.Columns.Add("porcrentabilidad", typeof(decimal));
                    detallesTable.Columns.Add("codlista", typeof(string));
                    detallesTable.Columns.Add("precioreal", typeof(decimal));
                    detallesTable.Columns.Add("preciouni", typeof(decimal));
                    detallesTable.Columns.Add("ice", typeof(decimal));
                    detallesTable.Columns.Add("aux", typeof(string));
                    detallesTable.Columns.Add("aux2", typeof(string));
                    detallesTable.Columns.Add("aux3", typeof(string));
                    detallesTable.Columns.Add("fecemis2", typeof(DateTime));
                    detallesTable.Columns.Add("fechainc2", typeof(DateTime));
                    detallesTable.Columns.Add("estado", typeof(string));
                    detallesTable.Columns.Add("usuario", typeof(string));
                    detallesTable.Columns.Add("codcliente2", typeof(string));

                    // Llenar la tabla de detalles
                    foreach (var detalle in detalles)
                    {
                        // Each row takes codfactura and codempresa from the header rather than
                        // from the detail object, so every line is tied to this invoice whatever
                        // its own values say.
                        detallesTable.Rows.Add(
                            detalle.codarticulo,
                            detalle.cantidad,
                            detalle.precio,
                            detalle.registro,
                            factura.codfactura,
                            factura.codempresa,
                            detalle.codalmacen,
                            detalle.codmedida,
                            detalle.total,
                            detalle.porcdescuento,
                            detalle.codimp,
                            detalle.tipoorigen,
                            detalle.nroorigen,
                            detalle.renglonorigen,
                            detalle.pendiente,
                            detalle.ultimocosto,
                            detalle.costo,
                            detalle.contenidosec,
                            detalle.codmedidasec,
                            detalle.cantidadsec,
                            detalle.cantfraccion,
                            detalle.precfraccion,
                            detalle.preciosec,
                            detalle.totalsec,
                            detalle.valorsec,
                            detalle.descripciondetalle,
                            detalle.codvendedordetalle,
                            detalle.descuento,
                            detalle.descfraccion,
                            detalle.totalsindesc,
                            detalle.porcrentabilidad,
                            detalle.codlista,
                            detalle.precioreal,
                            detalle.preciouni,
                            detalle.ice,
                            detalle.aux,
                            detalle.aux2,
                            detalle.aux3,
                            detalle.fecemis2,
                            detalle.fechainc2,
                            detalle.estado,
                            detalle.usuario,
                            detalle.codcliente2
                        );
                    }

                    // SqlDbType.Structured with TypeName sends the DataTable as a table-valued
                    // parameter of that user-defined table type.
                    var detallesParam = new SqlParameter("@DetallesFactura", SqlDbType.Structured)
                    {
                        TypeName = "dbo.DetalleFacturaType",
                        Value = detallesTable
                    };

                    command.Parameters.Add(detallesParam);

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts this instance as a new factura row, using literal SQL built from its fields.
        /// Dates go out as yyyyMMdd, and irbp and codarqueo are not part of the column list.
        /// </summary>
        public void Agregar()
        {
            DBDatos Datos = new DBDatos();
            string st;
            // Each double is written with ToString() and its commas turned into dots, so under a
            // culture with a comma decimal separator 12,5 still becomes the SQL number 12.5. Text
            // values are quote-doubled either through EscaparSql, which accepts null, or a direct
            // Replace, which needs a non-null field.
            st = "insert into Factura(codfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,ordencompra,[status], exento,tarifaiva,tarifaiva5,numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,codcorrelativo,costo,ice,SubtotalSinDesc,Efectivo,Cambio,autorizado,usuario) values  (" + pcodfactura + ",'" + EscaparSql(pcodcliente) + "','" + EscaparSql(pruccliente) + "','" + EscaparSql(pcodvendedor) + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + pdescuentoAj.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + pimpuesto5.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa + ",'" + pordencompra.Replace("'", "''") + "','" + EscaparSql(pstatus) + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + "," + ptarifaiva5.ToString().Replace(",", ".") + ",'" + pnumeroplanillaexp.Replace("'", "''") + "','" + EscaparSql(pcodlista) + "'," + pmontocredito.ToString().Replace(",", ".") + ",'" + pnroautorizacion.Replace("'", "''") + "','" + pformadepago.Replace("'", "''") + "','" + EscaparSql(pcodcorrelativo) + "'," + pcosto.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + "," + pSubtotalSinDesc.ToString().Replace(",", ".") + "," + pEfectivo.ToString().Replace(",", ".") + "," + pCambio.ToString().Replace(",", ".") + ",'" + EscaparSql(pautorizado) + "','" + EscaparSql(pusuario) + "')";
            Datos.ActualizarTabla(st);
        }
        /// <summary>
        /// Builds the identical INSERT. Only the execution differs: it goes through
        /// ActualizarTablaTransaccion instead of ActualizarTabla.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "insert into Factura(codfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,ordencompra,[status], exento,tarifaiva,tarifaiva5,numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,codcorrelativo,costo,ice,SubtotalSinDesc,Efectivo,Cambio,autorizado,usuario) values  (" + pcodfactura + ",'" + EscaparSql(pcodcliente) + "','" + EscaparSql(pruccliente) + "','" + EscaparSql(pcodvendedor) + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + pdescuentoAj.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + pimpuesto5.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa + ",'" + pordencompra.Replace("'", "''") + "','" + EscaparSql(pstatus) + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + "," + ptarifaiva5.ToString().Replace(",", ".") + ",'" + pnumeroplanillaexp.Replace("'", "''") + "','" + EscaparSql(pcodlista) + "'," + pmontocredito.ToString().Replace(",", ".") + ",'" + pnroautorizacion.Replace("'", "''") + "','" + pformadepago.Replace("'", "''") + "','" + EscaparSql(pcodcorrelativo) + "'," + pcosto.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + "," + pSubtotalSinDesc.ToString().Replace(",", ".") + "," + pEfectivo.ToString().Replace(",", ".") + "," + pCambio.ToString().Replace(",", ".") + ",'" + EscaparSql(pautorizado) + "','" + EscaparSql(pusuario) + "')";
            Datos.ActualizarTablaTransaccion(st);
        }

        /// <summary>
        /// Asks spFacturaUbicacionPaginado, with arguments codempresa, codfactura and
        /// registrospagina, where an invoice falls in the paged list. The first two columns of the
        /// returned row are read as the page and the row within it. The procedure must return a
        /// row, because a null one makes the indexer throw.
        /// </summary>
        public void ObtenerPosicion(int codfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila;
            Fila = Datos.RegistroTabla("exec dbo.spFacturaUbicacionPaginado " + codempresa + "," + codfactura + "," + registrospagina);
            pagina = int.Parse(Fila[0].ToString());
            fila = int.Parse(Fila[1].ToString());
        }

        /// <summary>
        /// Rewrites the stored row matched by the current pcodfactura and pcodempresa. status,
        /// montocredito, formadepago, codcorrelativo, autorizado, usuario, ice and codarqueo are
        /// not in the SET list and keep their stored values. Some of them have dedicated update
        /// methods further down.
        /// </summary>
        public void Modificar()
        {
            DBDatos Datos = new DBDatos();
            string st;
            // codfactura and codempresa appear in both SET and WHERE with the same values, so the
            // key cannot be changed through this method.
            st = "update factura set codfactura=" + pcodfactura + ",codcliente='" + EscaparSql(pcodcliente) + "',ruccliente='" + EscaparSql(pruccliente) + "',codvendedor='" + EscaparSql(pcodvendedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", descuentoaj=" + pdescuentoAj.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa + ",ordencompra='" + pordencompra.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + " , numeroplanillaexp='" + pnumeroplanillaexp.Replace("'", "''") + "',codlista='" + EscaparSql(pcodlista) + "',nroautorizacion='" + pnroautorizacion.Replace("'", "''") + "',costo=" + pcosto.ToString().Replace(",", ".") + ",SubtotalSinDesc=" + pSubtotalSinDesc.ToString().Replace(",", ".") + ",Efectivo=" + pEfectivo.ToString().Replace(",", ".") + ",Cambio=" + pCambio.ToString().Replace(",", ".") + " where codfactura=" + pcodfactura + " and codempresa=" + pcodempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Same UPDATE, routed through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion()
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set codfactura=" + pcodfactura + ",codcliente='" + EscaparSql(pcodcliente) + "',ruccliente='" + EscaparSql(pruccliente) + "',codvendedor='" + EscaparSql(pcodvendedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", descuentoaj=" + pdescuentoAj.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa + ",ordencompra='" + pordencompra.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + " , numeroplanillaexp='" + pnumeroplanillaexp.Replace("'", "''") + "',codlista='" + EscaparSql(pcodlista) + "',nroautorizacion='" + pnroautorizacion.Replace("'", "''") + "',costo=" + pcosto.ToString().Replace(",", ".") + ",SubtotalSinDesc=" + pSubtotalSinDesc.ToString().Replace(",", ".") + ",Efectivo=" + pEfectivo.ToString().Replace(",", ".") + ",Cambio=" + pCambio.ToString().Replace(",", ".") + " where codfactura=" + pcodfactura + " and codempresa=" + pcodempresa;
            Datos.ActualizarTablaTransaccion(st);
        }

        /// <summary>
        /// Deletes only the factura header row. Detail lines and info-adicional rows are not
        /// touched by this statement.
        /// </summary>
        public void Eliminar(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "Delete Factura where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Passes codempresa, codfactura and serie to spFacturaEliminada_VerificaPuntoEmi, in that
        /// order, and discards any returned row.
        /// </summary>
        public void ActualizarFacturaEliminada(string serie, int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            Datos.RegistroTabla("exec dbo.spFacturaEliminada_VerificaPuntoEmi " + codempresa + ", " + codfactura + " ,'" + EscaparSql(serie) + "'");
        }

        public void ActualizarFacturaDocumento(int codfactura, int codempresa)
        {
        }

        /// <summary>
        /// spAnularFactura takes codfactura first and codempresa second, the reverse of the
        /// spFacturaEliminada_VerificaPuntoEmi call, so keep that order when editing.
        /// </summary>
        public void AnularFactura(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            Datos.RegistroTabla("exec dbo.spAnularFactura " + codfactura + ", " + codempresa + " ");
        }

        /// <summary>
        /// Runs spAnularFactura_Reversar with the same codfactura, codempresa argument order.
        /// </summary>
        public void AnularFactura_Revertir(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            Datos.RegistroTabla("exec dbo.spAnularFactura_Reversar " + codfactura + ", " + codempresa + " ");
        }

        /// <summary>
        /// numero is the invoice's codfactura. The new saldo replaces the stored one and is written
        /// with a dot decimal separator, as in Agregar.
        /// </summary>
        public void ActualizarSaldo(double saldo, int numero, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update Factura set saldo=" + saldo.ToString().Replace(",", ".") + "  where codfactura=" + numero + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }
        /// <summary>
        /// Same update, through ActualizarTablaTransaccion.
        /// </summary>
        public void ActualizarSaldoConTransaccion(double saldo, int numero, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update Factura set saldo=" + saldo.ToString().Replace(",", ".") + "  where codfactura=" + numero + " and codempresa=" + codempresa;
            Datos.ActualizarTablaTransaccion(st);
        }

        /// <summary>
        /// True when any invoice not in ANU status has a detail line with tipoorigen 'P' and
        /// nroorigen equal to codpedido. The implicit comma join pairs header and lines on
        /// codfactura and codempresa, and a NULL status is excluded by the &lt;&gt; comparison.
        /// </summary>
        public bool ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM factura f, DetalleFactura d where f.codempresa=" + codempresa + " and f.codfactura=d.codfactura and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='P' and d.nroorigen=" + codpedido + " and d.codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Same check with tipoorigen 'E' and nroorigen equal to codentrega.
        /// </summary>
        public bool ExisteEntregaRelacionada(int codentrega, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM factura f, Detallefactura d where f.codempresa=" + codempresa + " and f.codfactura=d.codfactura and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='E' and d.nroorigen=" + codentrega + " and d.codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Same check with tipoorigen 'C' and nroorigen equal to codcotizacion.
        /// </summary>
        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM factura f, DetalleFactura d where f.codempresa=" + codempresa + " and f.codfactura=d.codfactura and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='C' and d.nroorigen=" + codcotizacion + " and d.codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Looks the other way round: true when a despacho not in ANU status has a detail line with
        /// tipoorigen 'F' whose nroorigen is this codfactura.
        /// </summary>
        public bool ExisteDespachoRelacionado(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int cant;
            cant = int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM despacho f, Detalledespacho d where f.codempresa=" + codempresa + " and f.coddespacho=d.coddespacho and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='F' and d.nroorigen=" + codfactura + " and d.codempresa=" + codempresa)["cantreg"].ToString());
            if (cant > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Sets codarqueo on one invoice. The ConTransaccion variant below runs the same statement
        /// through ActualizarTablaTransaccion.
        /// </summary>
        public void ActualizarArqueo(int codarqueo, int factura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set codarqueo=" + codarqueo + " where codfactura=" + factura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        public void ActualizarArqueoConTransaccion(int codarqueo, int factura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set codarqueo=" + codarqueo + " where codfactura=" + factura + " and codempresa=" + codempresa;
            Datos.ActualizarTablaTransaccion(st);
        }

        /// <summary>
        /// Writes formadepago on one invoice, and null becomes an empty string through EscaparSql.
        /// </summary>
        public void ActualizarFormadepago(string formadepago, int factura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set formadepago= '" + EscaparSql(formadepago) + "' where codfactura=" + factura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Returns the codserie of a Serie row with fijo = 1 in the company, or "0" when none
        /// exists. With several such rows, the one returned is not determined.
        /// </summary>
        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select codserie from Serie where codempresa= " + codempresa + " and fijo =1");
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Returns the stored status, "" when the row exists with an empty or NULL status, or "0"
        /// when the invoice is not found.
        /// </summary>
        public string ObtenerEstado(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select [status] from factura where codempresa= " + codempresa + " and codfactura=" + codfactura);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Returns the highest codfactura of the company as text, or "0" for a company without
        /// invoices.
        /// </summary>
        public string Obtenerultimonumero(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select top 1 codfactura from factura c where c.codempresa= " + codempresa + "  order by codfactura desc");
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Runs the same query as Obtenerultimonumero and returns the highest codfactura as text,
        /// or "0" when there is none.
        /// </summary>
        public string Obtenernombre(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("select top 1 codfactura from factura c where c.codempresa= " + codempresa + "  order by codfactura desc");
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Sets ordencompra on every invoice of the company with that document number whose status
        /// is not ANU. Rows with a NULL status are skipped by the comparison.
        /// </summary>
        public void ActualizarGuia(string ordencompra, string documento, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set ordencompra= '" + EscaparSql(ordencompra) + "' where numeroplanillaexp='" + EscaparSql(documento) + "' and codempresa=" + codempresa + " and [status]<>'ANU'";
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Writes status verbatim. Only PDE, ANU, AUT, ERR, DEV and REC get a label in the grid
        /// queries, and ANU also hides the invoice from most lists.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update Factura set [status]= '" + EscaparSql(status) + "' where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Hands the company and the day, formatted as yyyyMMdd, to
        /// spActualizaAutorizacionElectronicaDocumentos. Any table it returns is discarded.
        /// </summary>
        public void ActualizarStatusSRI_ALL(int codempresa, DateTime fecha)
        {
            DBDatos Datos = new DBDatos();
            Datos.DatosTabla(" exec dbo.spActualizaAutorizacionElectronicaDocumentos " + codempresa + ",'" + fecha.ToString("yyyyMMdd") + "'");
        }

        /// <summary>
        /// Returns the client's correoelectronico, falling back to info_correo in
        /// Factura_info_adicional when that is empty.
        /// </summary>
        public string ObtenerCorreoCliente(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // In the batch, @correo stays NULL when the invoice or its client is missing. NULL <>
            // '' is not true, so the ELSE branch runs, just as it does for an empty address. The
            // method returns "0" when that fallback finds no row either.
            DataRow Fila = Datos.RegistroTabla("declare @correo varchar (200)  set @correo = (select(select isnull((correoelectronico), '')  From cliente where codempresa = factura.codempresa and factura.codcliente = Cliente.codcliente)  from factura where codempresa = " + codempresa + " and codfactura = " + codfactura + " ) if @correo<> ''  select @correo else select info_correo from Factura_info_adicional where codempresa = " + codempresa + " and codfactura = " + codfactura);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Each ObtenerCorreo* method from here on runs one procedure and returns the first column
        /// of its first row, with "0" standing for no row. Addresses are not checked here.
        /// </summary>
        public string ObtenerCorreoProveedor(int codretencion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla(" exec spDevuelveCorreo " + codretencion + "," + codempresa);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        public string ObtenerCorreoClienteNC(int codDevolucion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla(" exec spDevuelveCorreoCli_NC " + codDevolucion + "," + codempresa);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// codcliente is quote-doubled through EscaparSql before being placed in the procedure's
        /// string argument.
        /// </summary>
        public string ObtenerCorreoPorCliente(string codcliente, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla(" exec spDevuelveCorreoCliente '" + EscaparSql(codcliente) + "'," + codempresa);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        public string ObtenerCorreoProveedorLIQ_Compra(int codretencion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("exec spDevuelveCorreoLIQ " + codretencion + ", " + codempresa);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Overload keyed by a supplier code string rather than a numeric id, with the code
        /// quote-doubled through EscaparSql.
        /// </summary>
        public string ObtenerCorreoProveedor(string proveedor, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("exec spDevuelveCorreoProveedor '" + EscaparSql(proveedor) + "', " + codempresa);
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Builds a sales history for one client from DetalleFactura alone, matched on codcliente2,
        /// with no filter on invoice status. Lines whose codarticulo is '_' show codvendedordetalle
        /// as Codigo and descripciondetalle as Nombre. Other lines show the article code and its
        /// name from articulo. Unit and quantity come from the secondary fields codmedidasec and
        /// cantidadsec.
        /// </summary>
        public DataTable VentasPorCliente(int codempresa, string codcliente)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select codfactura as Factura,fecemis2 as Fecha ,case when dt.codarticulo ='_' then dt.codvendedordetalle else dt.codarticulo end as Codigo, 'Nombre' =case when dt.codarticulo = '_' then dt.descripciondetalle else (select nombre from articulo where codempresa = dt.codempresa and codarticulo = dt.codarticulo) end, dt.codmedidasec as Unidad, dt.cantidadsec as Cantidad from DetalleFactura dt where dt.codempresa=" + codempresa + " and dt.codcliente2 = '" + EscaparSql(codcliente) + "' order by codfactura desc");
        }

        /// <summary>
        /// Returns a one-row, one-column table holding the ISO week number of the database server's
        /// current date.
        /// </summary>
        public DataTable NumeroSemana()
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select top 1 datepart(ISO_WEEK,getdate())");
        }

        /// <summary>
        /// Sets nroautorizacion, codcorrelativo (from serie) and numeroplanillaexp (from docum) in
        /// one statement.
        /// </summary>
        public void ActualizarFactura(int codfactura, int codempresa, string nroautorizacion, string serie, string docum)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set nroautorizacion ='" + EscaparSql(nroautorizacion) + "',codcorrelativo='" + EscaparSql(serie) + "' ,numeroplanillaexp='" + EscaparSql(docum) + "' where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Sets only nroautorizacion on the invoice.
        /// </summary>
        public void ActualizarNroAutorizacionFactura(int codfactura, int codempresa, string nroautorizacion)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set nroautorizacion ='" + EscaparSql(nroautorizacion) + "' where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Sets nroautorizacion and fecemis together, with the date written as yyyyMMdd.
        /// </summary>
        public void ActualizarNroAutorizacion_yFecha_Factura(int codfactura, int codempresa, string nroautorizacion, DateTime fechaEmi)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update factura set nroautorizacion ='" + EscaparSql(nroautorizacion) + "',fecemis='" + fechaEmi.ToString("yyyyMMdd") + "' where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Reserves the next invoice number and returns it. The batch takes the larger of
        /// empresa.correcxcFACT and the highest codfactura, adds 1 and stores the result back in
        /// empresa, so every call consumes a number even when no invoice is saved. Example: counter
        /// 120 with last invoice 118 gives 121; both at 50 gives 51; no empresa row and no invoices
        /// gives 1.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return int.Parse(Datos.RegistroTabla(" declare @correfact int =0,@factura int =0, @numero int=0 set @correfact =  isnull((select correcxcFACT from empresa where codempresa=" + codempresa + "),0) set @factura = isnull((select top 1 codfactura from factura where codempresa=" + codempresa + " order by codfactura desc),0) if (@factura > @correfact) set @numero = @factura+1 else if (@correfact > @factura)  set @numero = @correfact+1 else if (@correfact = @factura) set @numero = @correfact+1  update empresa set correcxcfact=@numero where codempresa=" + codempresa + " select @numero ")[0].ToString());
        }

        /// <summary>
        /// Groups the invoice's detail lines per article. codigo is the article's codice, ice is
        /// the summed ice and base is the summed totalsindesc. Example: two lines of one article
        /// with ice 1.2 and 0.8 and totalsindesc 10 and 5 give ice 2.0 and base 15.
        /// </summary>
        public DataTable ICEporFactura(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select (select codice from Articulo where codempresa=detallefactura.codempresa and codarticulo=detallefactura.codarticulo) as codigo,sum(ice) as ice ,sum(totalsindesc) as base from detallefactura where codempresa=" + codempresa + " and codfactura=" + codfactura + " group by detallefactura.codempresa,detallefactura.codarticulo");
        }

        /// <summary>
        /// Rewrites the document number, the authorization key and both dates (as yyyyMMdd) of one
        /// invoice.
        /// </summary>
        public void ActualizarTipoFactura(DateTime fecemis, DateTime fecvenc, string documento, string clave, int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update Factura set numeroplanillaexp='" + EscaparSql(documento) + "',nroautorizacion= '" + EscaparSql(clave) + "' ,fecemis='" + fecemis.ToString("yyyyMMdd") + "' ,fecvenc='" + fecvenc.ToString("yyyyMMdd") + "' where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Removes the invoice's Factura_info_adicional2 rows. AgregarInfoAdicional2 does not check
        /// for an existing row, so replacing the block means calling this first.
        /// </summary>
        public void EliminarInfoAdicional2(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "Delete Factura_info_adicional2 where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Same delete, through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarInfoAdicional2ConTransaccion(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "Delete Factura_info_adicional2 where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTablaTransaccion(st);
        }

        /// <summary>
        /// Inserts one row of four title and value pairs, with null values stored as empty strings
        /// through EscaparSql.
        /// </summary>
        public void AgregarInfoAdicional2(int codfactura, int codempresa, string infoadicional1, string titulo1, string infoadicional2, string titulo2, string infoadicional3, string titulo3, string infoadicional4, string titulo4)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "insert into Factura_info_adicional2(codfactura,codempresa,infoadicional1,titulo1,infoadicional2,titulo2,infoadicional3,titulo3,infoadicional4,titulo4) values  (" + codfactura + "," + codempresa + ",'" + EscaparSql(infoadicional1) + "','" + EscaparSql(titulo1) + "','" + EscaparSql(infoadicional2) + "','" + EscaparSql(titulo2) + "','" + EscaparSql(infoadicional3) + "','" + EscaparSql(titulo3) + "','" + EscaparSql(infoadicional4) + "','" + EscaparSql(titulo4) + "')";
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Same insert, through ActualizarTablaTransaccion.
        /// </summary>
        public void AgregarInfoAdicional2ConTransaccion(int codfactura, int codempresa, string infoadicional1, string titulo1, string infoadicional2, string titulo2, string infoadicional3, string titulo3, string infoadicional4, string titulo4)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "insert into Factura_info_adicional2(codfactura,codempresa,infoadicional1,titulo1,infoadicional2,titulo2,infoadicional3,titulo3,infoadicional4,titulo4) values  (" + codfactura + "," + codempresa + ",'" + EscaparSql(infoadicional1) + "','" + EscaparSql(titulo1) + "','" + EscaparSql(infoadicional2) + "','" + EscaparSql(titulo2) + "','" + EscaparSql(infoadicional3) + "','" + EscaparSql(titulo3) + "','" + EscaparSql(infoadicional4) + "','" + EscaparSql(titulo4) + "')";
            Datos.ActualizarTablaTransaccion(st);
        }

        public DataTable InfoAdicional2(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codfactura,codempresa,infoadicional1,titulo1,infoadicional2,titulo2,infoadicional3,titulo3,infoadicional4,titulo4  FROM Factura_info_adicional2 where codempresa=" + codempresa + " and codfactura=" + codfactura + " ");
        }

        /// <summary>
        /// Runs the same query as InfoAdicional2, through DatosTabla_Secundario instead of
        /// DatosTabla.
        /// </summary>
        public DataTable InfoAdicional2_Unico(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataSet Ds = null;
            return Datos.DatosTabla_Secundario("SELECT codfactura,codempresa,infoadicional1,titulo1,infoadicional2,titulo2,infoadicional3,titulo3,infoadicional4,titulo4  FROM Factura_info_adicional2 where codempresa=" + codempresa + " and codfactura=" + codfactura + " ", 2, ref Ds);
        }

        /// <summary>
        /// Deletes the invoice's Factura_info_adicional rows, which also removes any placa and
        /// transport data stored on them.
        /// </summary>
        public void EliminarInfoAdicional(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "Delete Factura_info_adicional where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Inserts an info row with the eight text fields. It sets neither placa nor the transport
        /// columns, and it does not check for an existing row.
        /// </summary>
        public void AgregarInfoAdicional(int codfactura, int codempresa, string info_fecha, string info_pago, string info_vehiculo, string info_correo, string info_aux1, string info_aux2, string info_aux3, string info_aux4)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "insert into Factura_info_adicional(codfactura,codempresa,info_fecha,info_pago,info_vehiculo,info_correo,info_aux1,info_aux2,info_aux3,info_aux4) values  (" + codfactura + "," + codempresa + ",'" + EscaparSql(info_fecha) + "','" + EscaparSql(info_pago) + "','" + EscaparSql(info_vehiculo) + "','" + EscaparSql(info_correo) + "','" + EscaparSql(info_aux1) + "','" + EscaparSql(info_aux2) + "','" + EscaparSql(info_aux3) + "','" + EscaparSql(info_aux4) + "')";
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Upserts only placa, keeping the other info columns of an existing row.
        /// </summary>
        public void GuardarPlacaInfoAdicional(int codfactura, int codempresa, string placa)
        {
            DBDatos Datos = new DBDatos();
            placa = (placa ?? "").Trim();
            // Trimming and cutting to 10 characters happen before quote doubling, so the stored
            // value is at most 10 characters even though the literal can be longer. Example: "
            // ABC-1234567 " trims to 11 characters and is cut to "ABC-123456".
            if (placa.Length > 10)
            {
                placa = placa.Substring(0, 10);
            }
            placa = placa.Replace("'", "''");

            string st;
            // IF EXISTS chooses between UPDATE and INSERT in one batch. An invoice without an info
            // row gets one holding just codfactura, codempresa and placa.
            st = "IF EXISTS (SELECT 1 FROM Factura_info_adicional WHERE codfactura=" + codfactura + " and codempresa=" + codempresa + ") " +
                 "UPDATE Factura_info_adicional SET placa='" + placa + "' WHERE codfactura=" + codfactura + " and codempresa=" + codempresa + " " +
                 "ELSE " +
                 "INSERT INTO Factura_info_adicional(codfactura,codempresa,placa) VALUES (" + codfactura + "," + codempresa + ",'" + placa + "')";
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Returns "" both when the row is missing and when placa is NULL.
        /// </summary>
        public string ObtenerPlacaInfoAdicional(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("SELECT ISNULL(placa,'') FROM Factura_info_adicional where codempresa=" + codempresa + " and codfactura=" + codfactura);
            if (Fila == null) { return ""; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Stores the flag as 1 or 0: any value other than 1, such as 2 or -1, is stored as 0.
        /// </summary>
        public void GuardarCodigoAuxiliarTransporteInfoAdicional(int codfactura, int codempresa, int valor)
        {
            DBDatos Datos = new DBDatos();
            valor = valor == 1 ? 1 : 0;

            string st;
            st = "IF EXISTS (SELECT 1 FROM Factura_info_adicional WHERE codfactura=" + codfactura + " and codempresa=" + codempresa + ") " +
                 "UPDATE Factura_info_adicional SET codauxiliarTransporte=" + valor + " WHERE codfactura=" + codfactura + " and codempresa=" + codempresa + " " +
                 "ELSE " +
                 "INSERT INTO Factura_info_adicional(codfactura,codempresa,codauxiliarTransporte) VALUES (" + codfactura + "," + codempresa + "," + valor + ")";
            Datos.ActualizarTabla(st);
        }

        /// <summary>
        /// Saves placa, the transport flag and the transport code together and confirms them in the
        /// database. It raises before any database work when the input breaks the rules below.
        /// </summary>
        public void GuardarDatosTransporteInfoAdicional(int codfactura, int codempresa, string placa, int codauxiliarTransporte, string codigoAuxiliarTransporte)
        {
            if (codfactura <= 0) { throw new ArgumentOutOfRangeException("codfactura"); }
            if (codempresa <= 0) { throw new ArgumentOutOfRangeException("codempresa"); }

            // With the flag off, placa and code are forced to "" whatever was passed, so turning
            // the flag off clears them. With the flag on, they are trimmed.
            codauxiliarTransporte = codauxiliarTransporte == 1 ? 1 : 0;
            placa = codauxiliarTransporte == 1 ? (placa ?? "").Trim() : "";
            codigoAuxiliarTransporte = codauxiliarTransporte == 1 ? (codigoAuxiliarTransporte ?? "").Trim() : "";

            // Required only when the flag is on. After trimming, "   " counts as missing.
            if (codauxiliarTransporte == 1 && placa == "") { throw new ArgumentException("La placa es obligatoria.", "placa"); }
            if (codauxiliarTransporte == 1 && codigoAuxiliarTransporte == "") { throw new ArgumentException("El código auxiliar de transporte es obligatorio.", "codigoAuxiliarTransporte"); }
            // These limits match the parameter sizes below (VarChar 10 and 25). Checking here
            // raises an error instead of letting the parameter silently cut the value.
            if (placa.Length > 10) { throw new ArgumentException("La placa no puede tener más de 10 caracteres.", "placa"); }
            if (codigoAuxiliarTransporte.Length > 25) { throw new ArgumentException("El código auxiliar de transporte no puede tener más de 25 caracteres.", "codigoAuxiliarTransporte"); }

            DBDatos Datos = new DBDatos();
            // Under XACT_ABORT, any runtime error dooms the transaction. UPDLOCK with HOLDLOCK
            // keeps a lock on the key even when no row exists yet, so a concurrent call cannot
            // insert between the UPDATE and the @@ROWCOUNT = 0 INSERT. The final check re-reads
            // the row and raises error 50001 if the values did not land. CATCH rolls back when a
            // transaction is open and rethrows to the client.
            const string sql = "SET XACT_ABORT ON; " +
                 "BEGIN TRY " +
                 "BEGIN TRANSACTION; " +
                 "UPDATE dbo.Factura_info_adicional WITH (UPDLOCK, HOLDLOCK) SET placa=@placa, codauxiliarTransporte=@codauxiliarTransporte, codigoAuxiliarTransporte=@codigoAuxiliarTransporte WHERE codfactura=@codfactura AND codempresa=@codempresa; " +
                 "IF @@ROWCOUNT=0 INSERT INTO dbo.Factura_info_adicional (codfactura,codempresa,placa,codauxiliarTransporte,codigoAuxiliarTransporte) VALUES(@codfactura,@codempresa,@placa,@codauxiliarTransporte,@codigoAuxiliarTransporte); " +
                 "IF NOT EXISTS (SELECT 1 FROM dbo.Factura_info_adicional WHERE codfactura=@codfactura AND codempresa=@codempresa AND placa=@placa AND codauxiliarTransporte=@codauxiliarTransporte AND codigoAuxiliarTransporte=@codigoAuxiliarTransporte) THROW 50001, 'No se confirmó la información de transporte de la factura.', 1; " +
                 "COMMIT TRANSACTION; " +
                 "END TRY " +
                 "BEGIN CATCH " +
                 "IF XACT_STATE()<>0 ROLLBACK TRANSACTION; " +
                 "THROW; " +
                 "END CATCH;";

            // Values travel as typed parameters, so placa and the code need no quote doubling.
            Datos.EjecutarSqlParametrizado(sql,
                 new System.Data.SqlClient.SqlParameter("@codfactura", System.Data.SqlDbType.Int) { Value = codfactura },
                 new System.Data.SqlClient.SqlParameter("@codempresa", System.Data.SqlDbType.Int) { Value = codempresa },
                 new System.Data.SqlClient.SqlParameter("@placa", System.Data.SqlDbType.VarChar, 10) { Value = placa },
                 new System.Data.SqlClient.SqlParameter("@codauxiliarTransporte", System.Data.SqlDbType.Int) { Value = codauxiliarTransporte },
                 new System.Data.SqlClient.SqlParameter("@codigoAuxiliarTransporte", System.Data.SqlDbType.VarChar, 25) { Value = codigoAuxiliarTransporte }
            );
        }

        /// <summary>
        /// Blanks placa and the code and sets the flag to 0 on an existing info row. When no row
        /// exists, the UPDATE affects nothing and no row is created.
        /// </summary>
        public void LimpiarDatosTransporteInfoAdicionalExistente(int codfactura, int codempresa)
        {
            if (codfactura <= 0) { throw new ArgumentOutOfRangeException("codfactura"); }
            if (codempresa <= 0) { throw new ArgumentOutOfRangeException("codempresa"); }

            DBDatos Datos = new DBDatos();
            const string sql = "UPDATE dbo.Factura_info_adicional SET placa=@placa, codauxiliarTransporte=@codauxiliarTransporte, codigoAuxiliarTransporte=@codigoAuxiliarTransporte WHERE codfactura=@codfactura AND codempresa=@codempresa;";

            Datos.EjecutarSqlParametrizado(sql,
                 new System.Data.SqlClient.SqlParameter("@codfactura", System.Data.SqlDbType.Int) { Value = codfactura },
                 new System.Data.SqlClient.SqlParameter("@codempresa", System.Data.SqlDbType.Int) { Value = codempresa },
                 new System.Data.SqlClient.SqlParameter("@placa", System.Data.SqlDbType.VarChar, 10) { Value = "" },
                 new System.Data.SqlClient.SqlParameter("@codauxiliarTransporte", System.Data.SqlDbType.Int) { Value = 0 },
                 new System.Data.SqlClient.SqlParameter("@codigoAuxiliarTransporte", System.Data.SqlDbType.VarChar, 25) { Value = "" }
            );
        }

        /// <summary>
        /// Returns 1 only when the stored value reads exactly "1". A missing row, NULL or any other
        /// number gives 0.
        /// </summary>
        public int ObtenerCodigoAuxiliarTransporteInfoAdicional(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("SELECT ISNULL(codauxiliarTransporte,0) FROM Factura_info_adicional where codempresa=" + codempresa + " and codfactura=" + codfactura);
            if (Fila == null || Fila[0].ToString() != "1") { return 0; }
            return 1;
        }

        /// <summary>
        /// Returns the trimmed code, or "" when the row is missing or the code is NULL.
        /// </summary>
        public string ObtenerCodigoAuxiliarTransporteTextoInfoAdicional(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow Fila = Datos.RegistroTabla("SELECT ISNULL(codigoAuxiliarTransporte,'') FROM Factura_info_adicional where codempresa=" + codempresa + " and codfactura=" + codfactura);
            if (Fila == null) { return ""; }
            return Fila[0].ToString().Trim();
        }

        /// <summary>
        /// Returns the eight text fields of the invoice's Factura_info_adicional rows, without
        /// placa or transport data.
        /// </summary>
        public DataTable InfoAdicional(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codfactura,codempresa,info_fecha,info_pago,info_vehiculo,info_correo,info_aux1,info_aux2,info_aux3,info_aux4 FROM Factura_info_adicional where codempresa=" + codempresa + " and codfactura=" + codfactura + " ");
        }

        /// <summary>
        /// Delegates to DBDatos.XmlFactura with the same arguments and returns its DataSet.
        /// </summary>
        public System.Data.DataSet XmlFactura(string serie, int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.XmlFactura(serie, codfactura, codempresa);
        }

        /// <summary>
        /// Runs the same query as InfoAdicional, through DatosTabla_Secundario instead of
        /// DatosTabla.
        /// </summary>
        public DataTable InfoAdicional_Unico(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataSet Ds = null;
            return Datos.DatosTabla_Secundario("SELECT codfactura,codempresa,info_fecha,info_pago,info_vehiculo,info_correo,info_aux1,info_aux2,info_aux3,info_aux4 FROM Factura_info_adicional where codempresa=" + codempresa + " and codfactura=" + codfactura + " ", 2, ref Ds);
        }

        /// <summary>
        /// Lists the sequential part of the latest numbers in one series, excluding annulled
        /// invoices.
        /// </summary>
        public DataTable NumeracionEmitida(string serie, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // serie is compared with the first 7 characters, and the output is characters 9–17:
            // AAA-BBB-000000123 yields 000000123. The inner query keeps the 100 highest numbers,
            // and the outer one re-sorts them ascending. The 17-character filter fixes that part
            // at 9 characters, so for digit strings text order equals numeric order.
            return Datos.DatosTabla("select * from ( select top 100 SUBSTRING(numeroplanillaexp,9,9) as Documento  FROM Factura where codempresa=" + codempresa + " and len(numeroplanillaexp)=17  and SUBSTRING(numeroplanillaexp,1,7)='" + EscaparSql(serie) + "' AND STATUS<>'ANU' order by numeroplanillaexp desc) as tabla order by documento asc");
        }

        /// <summary>
        /// Returns one row with nroautorizacion and the tipofacturacion of the Serie whose codserie
        /// equals the invoice's codcorrelativo. It also returns a fechaAutorizacion from
        /// t_facturacionestadodocto matched on that key, or '' when there is none.
        /// </summary>
        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select nroautorizacion,(select tipofacturacion from serie where codserie=codcorrelativo and codempresa=factura.codempresa) as tipofacturacion,isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =factura.nroautorizacion and codempresa=" + codempresa + "),'') as fechaAutorizacion  from factura where codempresa=" + codempresa + " and codfactura=" + codfactura + " ");
        }

        /// <summary>
        /// Returns whatever dbo.DashBoardVentas produces for the company.
        /// </summary>
        public DataTable Dashboard(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla(" exec dbo.DashBoardVentas " + codempresa);
        }

        /// <summary>
        /// Returns Sum(total) of the invoices for one branch, seller and day. An aggregate without
        /// GROUP BY always returns a row, so no match gives an empty string (the NULL sum) rather
        /// than "0".
        /// </summary>
        public string ObtenerTotalSucursal(string sucursal, string vendedor, string fecha, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            // fecha is compared as a string with fecemis, so it must be in a form SQL Server
            // converts. Rows whose fecemis carries a time part do not match a date-only value.
            DataRow Fila = Datos.RegistroTabla("select Sum(total),count(*)  from factura where ruccliente='" + EscaparSql(sucursal) + "' and codvendedor='" + EscaparSql(vendedor) + "' and  codempresa=" + codempresa + " and fecemis='" + EscaparSql(fecha) + "' ");
            if (Fila == null) { return "0"; }
            return Fila[0].ToString();
        }

        /// <summary>
        /// Counts the company's MovimientoAdicional rows whose codmovimiento belongs to a
        /// Movimientocaja entry for that date and centro, and sums valor1, giving 0 when none
        /// match. fecha must be a string SQL Server can convert.
        /// </summary>
        public DataTable TotalRetenido(string sucursal, string fecha, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select count(*) as Cuenta,isnull(sum(valor1),0) as Valor  from MovimientoAdicional  where codmovimiento in (select codmovimiento from Movimientocaja where fecha = '" + EscaparSql(fecha) + "' and codempresa=" + codempresa + " and centro='" + EscaparSql(sucursal) + "') and codempresa=" + codempresa);
        }

        /// <summary>
        /// Splits each 17-character number into three parts by position (1–3, 5–7, 9–17). Fixed
        /// literals in the query restrict the rows to one series prefix and one ruccliente value.
        /// </summary>
        public DataTable FacturasEmitidas(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select codfactura,fecemis,SUBSTRING(numeroplanillaexp,1,3) as estable,SUBSTRING(numeroplanillaexp,5,3) as punto,SUBSTRING(numeroplanillaexp,9,9) as documento from Factura where codempresa = " + codempresa + " and len(numeroplanillaexp) = 17   and SUBSTRING(factura.numeroplanillaexp,1,7)='001-001'  and ruccliente='009'");
        }

        /// <summary>
        /// Returns the number of the invoice just before factura within the same ruccliente: the
        /// highest lower codfactura with a 17-character number. If factura does not exist or
        /// belongs to another ruccliente, the subquery yields NULL and the result is empty.
        /// </summary>
        public DataTable FacturasMalNumerada(int factura, string sucursal, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select top 1 numeroplanillaexp from factura where codempresa=" + codempresa + " and codfactura<(select fac.codfactura from factura fac where fac.codfactura=" + factura + " and fac.ruccliente='" + EscaparSql(sucursal) + "' and codempresa=" + codempresa + ") and ruccliente='" + EscaparSql(sucursal) + "' and len(numeroplanillaexp)=17 order by codfactura desc");
        }

        /// <summary>
        /// Moves an invoice to another ruccliente value and sets its document number and
        /// authorization key in one statement.
        /// </summary>
        public void ActualizarSucursal_Serie(string sucursal, string documento, string clave, int codfactura, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string st;
            st = "update Factura set numeroplanillaexp='" + EscaparSql(documento) + "',nroautorizacion= '" + EscaparSql(clave) + "'  ,ruccliente='" + EscaparSql(sucursal) + "' where codfactura=" + codfactura + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(st);
        }
    }
}
