/*
 * Maps rows of the devolucioncompra table, keyed by coddevolucioncompra together with codempresa,
 * to an object and back. The loading constructor fills the private fields from one row. Agregar
 * and Modificar build insert and update text from those same fields, so the object has to be fully
 * populated first. Listing, paging, counting, existence and numbering methods each open their own
 * DBDatos and return rows, counts or scalar values from SQL text or stored procedures. The
 * Integrado methods send typed SqlParameters to stored procedures, and LeerResultado turns the
 * first returned row into a ResultadoDevolucionCompra.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;
namespace Entidades
{
    /// <summary>
    /// Every statement built here against devolucioncompra filters or keys by codempresa, so the
    /// same document number can exist under several companies.
    /// </summary>
    public class DevolucionCompra
    {
        /// <summary>
        /// Backing fields for the public properties. The loading constructor, Agregar, Modificar
        /// and GuardarIntegrado read and write these fields directly rather than through the
        /// properties.
        /// </summary>
        private int pcoddevolucioncompra;
        private string pcodproveedor;
        private DateTime pfecemis;
        private DateTime pfecvenc;
        private int pcondpago;
        private string pnrocontrol;
        private string pdescripcion;
        private double pporcdescuento;
        private double pdescuento;
        private double psubtotal;
        private double pimpuesto;
        private double pimpuesto5;
        private double potro;
        private double ptotal;
        private double psaldo;
        private string pimpuestostring;
        private string pnrodoc;
        private int pcodempresa;
        private string pstatus;
        private double pexento;
        private double ptarifaiva;
        private double ptarifaiva5;
        private double pice;
        private double pirbp;
        private string pnumeroplanillaimp;
        private int pcodnotacredito;
        private int pcodpago;
        private string pdocmodific;
        private string pfactura;
        private string pautmodific;
        private string pserie;
        private string pcodsustento;
        private string pformadepago1;

        public int coddevolucioncompra
        {
            get { return pcoddevolucioncompra; }
            set { pcoddevolucioncompra = value; }
        }
        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }
        /// <summary>
        /// Saved without its time part, because Agregar, Modificar and GuardarIntegrado format it
        /// as yyyyMMdd.
        /// </summary>
        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }
        public DateTime fecvenc
        {
            get { return pfecvenc; }
            set { pfecvenc = value; }
        }
        public int condpago
        {
            get { return pcondpago; }
            set { pcondpago = value; }
        }
        public string nrocontrol
        {
            get { return pnrocontrol; }
            set { pnrocontrol = value; }
        }
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }
        public double descuento
        {
            get { return pdescuento; }
            set { pdescuento = value; }
        }
        public double subtotal
        {
            get { return psubtotal; }
            set { psubtotal = value; }
        }
        public double impuesto
        {
            get { return pimpuesto; }
            set { pimpuesto = value; }
        }
        public double impuesto5
        {
            get { return pimpuesto5; }
            set { pimpuesto5 = value; }
        }
        public double otro
        {
            get { return potro; }
            set { potro = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        public double saldo
        {
            get { return psaldo; }
            set { psaldo = value; }
        }
        public string impuestostring
        {
            get { return pimpuestostring; }
            set { pimpuestostring = value; }
        }
        public string nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }
        public string numeroplanillaimp
        {
            get { return pnumeroplanillaimp; }
            set { pnumeroplanillaimp = value; }
        }
        public double exento
        {
            get { return pexento; }
            set { pexento = value; }
        }
        public double tarifaiva
        {
            get { return ptarifaiva; }
            set { ptarifaiva = value; }
        }
        public double tarifaiva5
        {
            get { return ptarifaiva5; }
            set { ptarifaiva5 = value; }
        }
        public double ice
        {
            get { return pice; }
            set { pice = value; }
        }
        public double irbp
        {
            get { return pirbp; }
            set { pirbp = value; }
        }
        public int codnotacredito
        {
            get { return pcodnotacredito; }
            set { pcodnotacredito = value; }
        }
        public int codpago
        {
            get { return pcodpago; }
            set { pcodpago = value; }
        }
        public string docmodific
        {
            get { return pdocmodific; }
            set { pdocmodific = value; }
        }

        public string factura
        {
            get { return pfactura; }
            set { pfactura = value; }
        }

        public string autmodific
        {
            get { return pautmodific; }
            set { pautmodific = value; }
        }

        public string serie
        {
            get { return pserie; }
            set { pserie = value; }
        }

        public string codsustento
        {
            get { return pcodsustento; }
            set { pcodsustento = value; }
        }

        public string formadepago1
        {
            get { return pformadepago1; }
            set { pformadepago1 = value; }
        }

        /// <summary>
        /// Leaves string fields null and dates at DateTime.MinValue. Agregar and Modificar call
        /// Replace on most string fields, so each of them must be assigned before saving an object
        /// built this way.
        /// </summary>
        public DevolucionCompra()
        {
        }

        /// <summary>
        /// Loads the row matching both codes. When no row matches, it sets defaults instead, so the
        /// caller gets an empty object rather than an exception.
        /// </summary>
        public DevolucionCompra(int coddevolucioncompra, int codempresa)
        {
            // Este constructor inicializa las variables con los datos del registro solicitado.
            DBDatos dbd = new DBDatos();
            // This column list also reads impuesto5, tarifaiva5, exento and tarifaiva, which the
            // ObtenerTodos listing does not return.
            DataRow regdevolucioncompra = dbd.RegistroTabla("SELECT coddevolucioncompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,impuesto5,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp,codnotacredito,codpago,docmodific,factura,autmodific,serie,codsustento,formadepago1,tarifaiva5,exento,tarifaiva from devolucioncompra where coddevolucioncompra=" + coddevolucioncompra + " and codempresa=" + codempresa);
            // RegistroTabla yields null when the query finds no row, which selects the default
            // branch below.
            if (regdevolucioncompra!= null)
            {
                // A NULL column turns into "" through DBNull.ToString, and Int32.Parse then throws
                // FormatException. The integer and double columns read below must therefore be
                // non-null in the stored row.
                pcoddevolucioncompra = Int32.Parse(regdevolucioncompra["coddevolucioncompra"].ToString());
                pcodproveedor = regdevolucioncompra["codproveedor"].ToString();
                // An empty string means the column was NULL. Without this check Convert.ToDateTime
                // would fail, so the same fixed default date used in the else branch is assigned
                // instead.
                if (regdevolucioncompra["fecemis"].ToString() == "")
                    pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    pfecemis = Convert.ToDateTime(regdevolucioncompra["fecemis"].ToString());
                if (regdevolucioncompra["fecvenc"].ToString() == "")
                    pfecvenc = Convert.ToDateTime("01/01/1901");
                else
                    pfecvenc = Convert.ToDateTime(regdevolucioncompra["fecvenc"].ToString());
                pcondpago = Int32.Parse(regdevolucioncompra["condpago"].ToString());
                pnrocontrol = regdevolucioncompra["nrocontrol"].ToString();
                pdescripcion = regdevolucioncompra["descripcion"].ToString();
                // Double.Parse and the value's ToString both use the current culture, so a stored
                // 12.5 comes back as 12.5 whichever decimal separator the culture uses.
                pporcdescuento = Double.Parse(regdevolucioncompra["porcdescuento"].ToString());
                pdescuento = Double.Parse(regdevolucioncompra["descuento"].ToString());
                psubtotal = Double.Parse(regdevolucioncompra["subtotal"].ToString());
                pimpuesto = Double.Parse(regdevolucioncompra["impuesto"].ToString());
                pimpuesto5 = Double.Parse(regdevolucioncompra["impuesto5"].ToString());
                ptarifaiva5 = Double.Parse(regdevolucioncompra["tarifaiva5"].ToString());
                pexento = Double.Parse(regdevolucioncompra["exento"].ToString());
                ptarifaiva = Double.Parse(regdevolucioncompra["tarifaiva"].ToString());
                potro = Double.Parse(regdevolucioncompra["otro"].ToString());
                ptotal = Double.Parse(regdevolucioncompra["total"].ToString());
                psaldo = Double.Parse(regdevolucioncompra["saldo"].ToString());
                pimpuestostring = regdevolucioncompra["impuestostring"].ToString();
                pnrodoc = regdevolucioncompra["nrodoc"].ToString();
                pcodempresa = Int32.Parse(regdevolucioncompra["codempresa"].ToString());
                // Trailing spaces are trimmed so that later comparisons see just the status code.
                pstatus = regdevolucioncompra["status"].ToString().Trim();
                pnumeroplanillaimp = regdevolucioncompra["numeroplanillaimp"].ToString();
                pcodnotacredito = Int32.Parse(regdevolucioncompra["codnotacredito"].ToString());
                pcodpago = Int32.Parse(regdevolucioncompra["codpago"].ToString());
                pdocmodific = regdevolucioncompra["docmodific"].ToString();
                pfactura = regdevolucioncompra["factura"].ToString();
                pautmodific = regdevolucioncompra["autmodific"].ToString();
                pserie = regdevolucioncompra["serie"].ToString();
                pcodsustento = regdevolucioncompra["codsustento"].ToString();
                pformadepago1 = regdevolucioncompra["formadepago1"].ToString();
            }
            else
            {
                // Strings become "" here rather than null, so Agregar and Modificar can run on
                // this object without a NullReferenceException. exento and tarifaiva are not
                // listed and keep the 0 every new object starts with.
                pcoddevolucioncompra = 0;
                pcodproveedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                psubtotal = 0;
                pimpuesto = 0;
                pimpuesto5 = 0;
                ptarifaiva5 = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pnrodoc = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaimp = "";
                pcodnotacredito = 0;
                pcodpago = 0;
                pdocmodific = "";
                pfactura = "";
                pautmodific = "";
                pserie = "";
                pcodsustento = "";
                pformadepago1 = "";
        }
        }

        public int CantReg(int codempresa)
        {
            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra = null;
            // count(*) always returns exactly one row, so a company with no rows gives 0 rather
            // than a null row.
            regdevolucioncompra = dbd.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucioncompra where codempresa=" + codempresa);
            return Int32.Parse(regdevolucioncompra["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            //Esta funcion retorna un arreglo con todos los datos de devolucioncompra
            DBDatos dbd = new DBDatos();
            // Rows come back ordered by coddevolucioncompra and omit impuesto5, tarifaiva5, exento
            // and tarifaiva.
            return dbd.DatosTabla("SELECT coddevolucioncompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp,codnotacredito,codpago,docmodific,factura,autmodific,serie,codsustento,formadepago1 FROM devolucioncompra where  codempresa=" + codempresa + " order by coddevolucioncompra");
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra = null;
            // The page count is computed in SQL with integer division. For example, 25 rows at 10
            // per page gives (25-1)/10+1 = 2+1 = 3, and 0 rows gives (-1)/10+1 = 0+1 = 1.
            // registrospagina must be positive, because 0 makes the division fail.
            regdevolucioncompra = dbd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM devolucioncompra where  codempresa=" + codempresa);
            // totalpaginas is set before the page itself is fetched. The page rows come from
            // spDevolucionComprapaginado, given the company, the requested page and the page size.
            totalpaginas = Int32.Parse(regdevolucioncompra["totalpaginas"].ToString());
            //Esta funcion retorna un arreglo con todos los datos de devolucioncompra
            return dbd.DatosTabla("exec spDevolucionComprapaginado  " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }

        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra = null;
            // strsql is placed directly before "codempresa=", so it must be empty or end with a
            // complete condition followed by "and ". For example, "codproveedor='X' and " yields
            // "where codproveedor='X' and codempresa=5". The page count uses strsql, while the
            // rows come from the procedure given strsql2 inside quotes.
            regdevolucioncompra = dbd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM DevolucionCompra where " + strsql + " codempresa=" + codempresa);
            totalpaginas = Int32.Parse(regdevolucioncompra["totalpaginas"].ToString());
            //Esta funcion retorna un arreglo con todos los datos de devolucioncompra
            return dbd.DatosTabla("exec spDevolucionComprapaginadobusqueda '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }

        public bool ExisteCompraRelacionado(int codcompra, int codempresa)
        {
            //Esta funcion indica si la compra esta referenciada en el detalle de otra compra vigente.

            DBDatos dbd = new DBDatos();
            DataRow regDevolucioncompra = null;
            // Counts detail lines of compra documents for this company that have tipoorigen 'C'
            // and nroorigen equal to codcompra, leaving out headers whose status is 'ANU'. Any
            // such line makes the result true.
            regDevolucioncompra = dbd.RegistroTabla("select isnull(count(*),0) as cantreg FROM compra f, DetalleCompra d where f.codempresa=" + codempresa + " and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='C' and d.nroorigen=" + codcompra + " and d.codempresa=" + codempresa);
            if (Int32.Parse(regDevolucioncompra["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool ExisteReg(int coddevolucioncompra, int codempresa)
        {
            //Esta funcion indica si el codigo de la devolucioncompra existe en la base de datos.

            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra = null;
            // The row counts as existing only when both coddevolucioncompra and codempresa match.
            regdevolucioncompra = dbd.RegistroTabla("select isnull(count(*),0) as cantreg FROM DevolucionCompra where coddevolucioncompra=" + coddevolucioncompra + " and codempresa=" + codempresa);
            if (Int32.Parse(regdevolucioncompra["cantreg"].ToString()) > 0)
                return true;
            else
                return false;

        }

        public void Agregar()
        {
            //Esta funcion inserta en la base de datos los valores de los atributos
            // de la clase
            DBDatos dbd = new DBDatos();
            // Numbers are written with ToString and any comma is replaced by a dot, so 12,5 in a
            // comma culture becomes 12.5 in the SQL text. Text values have single quotes doubled
            // so they stay inside their literal. Only codproveedor and status are guarded with ??
            // "", so the other string fields must be non-null. Dates are sent as yyyyMMdd.
            string strsql = "insert into DevolucionCompra(coddevolucioncompra,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status], exento,tarifaiva,numeroplanillaimp,codnotacredito,codpago,docmodific,factura,autmodific,serie,codsustento,formadepago1,tarifaiva5,impuesto5) values (" + pcoddevolucioncompra + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa + ",'" + pnrodoc.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") + ", " + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaimp.Replace("'", "''") + "'," + pcodnotacredito + "," + pcodpago + ",'" + pdocmodific.Replace("'", "''") + "', '" + pfactura.Replace("'", "''") + "', '" + pautmodific.Replace("'", "''") + "','" + pserie.Replace("'", "''") + "','" + pcodsustento.Replace("'", "''") + "','" + pformadepago1.Replace("'", "''") + "'," + ptarifaiva5.ToString().Replace(",", ".") + "," + pimpuesto5.ToString().Replace(",", ".") + ")";
            // The whole insert runs as one statement through ActualizarTabla. Its key is whatever
            // pcoddevolucioncompra already holds, because this method does not compute a number.
            dbd.ActualizarTabla(strsql);
        }

        public Int32 ObtenerNumero(int codempresa)
        {
            DBDatos dbd = new DBDatos();
            DataRow regcompra;
            // Runs spcorreDevolucionCompra for the company and reads the first column of the
            // returned row as an Int32. A missing row or a non-numeric value throws.
            regcompra = dbd.RegistroTabla("exec spcorreDevolucionCompra " + codempresa + " ");
            return Int32.Parse(regcompra[0].ToString());
        }

        public void ObtenerPosicion(int coddevolucioncompra, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra;
            // The procedure gets the company, the document code and the page size. Its first
            // returned column is read as the page and its second as the row within that page.
            regdevolucioncompra = dbd.RegistroTabla("exec dbo.spDevolucionCompraUbicacionPaginado " + codempresa + "," + coddevolucioncompra + "," + registrospagina);
            pagina = Int32.Parse(regdevolucioncompra[0].ToString());
            fila = Int32.Parse(regdevolucioncompra[1].ToString());
        }

        public void Modificar()
        {
            DBDatos dbd = new DBDatos();
            // Uses the same number and quote handling as Agregar and matches on the current
            // pcoddevolucioncompra and pcodempresa. status, codnotacredito and codpago are not in
            // the SET list, so those columns keep their stored values.
            string strsql = "update devolucioncompra set coddevolucioncompra=" + pcoddevolucioncompra + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa + ",nrodoc='" + pnrodoc.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , numeroplanillaimp='" + pnumeroplanillaimp.Replace("'", "''") + "' , docmodific='" + pdocmodific.Replace("'", "''") + "' , factura='" + pfactura.Replace("'", "''") + "' , Autmodific='" + pautmodific.Replace("'", "''") + "' , serie ='" + pserie.Replace("'", "''") + "' , codsustento ='" + pcodsustento.Replace("'", "''") + "' , formadepago1 ='" + pformadepago1.Replace("'", "''") + "',tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + ",impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + "  where coddevolucioncompra=" + pcoddevolucioncompra + " and codempresa=" + pcodempresa + "";
            dbd.ActualizarTabla(strsql);
        }

        public void Eliminar(int coddevolucioncompra, int codempresa)
        {
            DBDatos dbd = new DBDatos();
            // Deletes by the same two-column key that the loading constructor and ExisteReg use.
            String strsql = "Delete DevolucionCompra where coddevolucioncompra=" + coddevolucioncompra + " and codempresa=" + codempresa;
            dbd.ActualizarTabla(strsql);
        }
        public void AnularDevolucionCompra(int coddevolucioncompra, int codempresa)
        {
            DBDatos dbd = new DBDatos();
            DataRow regDevolucioncompra;
            // All the work is done by the spAnularDevolucionCompra procedure, called with the
            // document code and the company.
            regDevolucioncompra = dbd.RegistroTabla("exec dbo.spAnularDevolucionCompra " + coddevolucioncompra + ", " + codempresa + " ");
        }
        public double PendienteDevolverCompra(int renglonorigen, int nroorigen, int codempresa)
        {
            DBDatos dbd = new DBDatos();
            DataRow regDevolucioncompra;
            // Calls the scalar function FPendienteDevolverCompra with the origin line, the origin
            // number and the company. Its single column is parsed as a double with the current
            // culture.
            regDevolucioncompra = dbd.RegistroTabla("select dbo.FPendienteDevolverCompra(" + renglonorigen + "," + nroorigen + "," + codempresa + ")");
            return Double.Parse(regDevolucioncompra[0].ToString());
        }

        public bool ExisteRegPagoRelacionado(int codpago, int codempresa)
        {
            //Esta funcion indica si el codigo relacionado existe en la base de datos.

            DBDatos dbd = new DBDatos();
            DataRow regDevolucioncompra = null;
            // Counts documents linked to codpago whose status is not 'ANU'. Any match returns
            // true.
            regDevolucioncompra = dbd.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucioncompra where codpago=" + codpago + " and codempresa=" + codempresa+ " and status<>'ANU'");
            if (Int32.Parse(regDevolucioncompra["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa)
        {
            //Esta funcion indica si el codigo relacionado existe en la base de datos.

            DBDatos dbd = new DBDatos();
            DataRow regDevolucioncompra = null;
            // Counts documents linked to codnotacredito, leaving out status 'ANU'. Any match
            // returns true.
            regDevolucioncompra = dbd.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucioncompra where codnotacredito=" + codnotacredito + " and codempresa=" + codempresa + " and status<>'ANU'");
            if (Int32.Parse(regDevolucioncompra["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool ExisteRegDevolucionCompraRelacionada(int codcompra, int codempresa)
        {
            //Esta funcion indica si el codigo relacionado existe en la base de datos.

            DBDatos dbd = new DBDatos();
            DataRow regDevolucioncompra = null;
            // Joins headers to their detail lines on both the document code and the company. It
            // returns true when a detail line has tipoorigen 'C' with nroorigen equal to codcompra
            // under a header whose status is not 'ANU'.
            regDevolucioncompra = dbd.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucioncompra dev, detalledevolucioncompra detdev where detdev.tipoorigen='C' and detdev.nroorigen=" + codcompra + " and dev.codempresa=" + codempresa + " and status<>'ANU' and detdev.coddevolucioncompra=dev.coddevolucioncompra and detdev.codempresa=dev.codempresa");
            if (Int32.Parse(regDevolucioncompra["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        // ======================================================
        //  IntegrarDevolucionCompraConFactura
        // ======================================================
        private ResultadoDevolucionCompra LeerResultado(DataTable dt)
        {
            // Turns the first row of a procedure result into a ResultadoDevolucionCompra. The
            // other rows are ignored.
            ResultadoDevolucionCompra res = new ResultadoDevolucionCompra();
            // A null table, an empty table or a table without an Exito column all produce a
            // failure result with a fixed message. When Exito is present, the row must also have a
            // Mensaje column, or the indexer throws.
            if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("Exito"))
            {
                // Success requires the trimmed Exito text to be exactly "1". For example, "1 "
                // succeeds, while "0", "true" or "" all fail.
                res.Exito = dt.Rows[0]["Exito"].ToString().Trim() == "1";
                res.Mensaje = dt.Rows[0]["Mensaje"].ToString();
            }
            else
            {
                res.Exito = false;
                res.Mensaje = "No se recibió respuesta del servidor. La operación no se completó.";
            }
            return res;
        }

        public ResultadoDevolucionCompra AnularIntegrado(int coddevolucioncompra, int codempresa)
        {
            DBDatos dbd = new DBDatos();
            SqlParameter[] p = {
                new SqlParameter("@coddevolucioncompra", SqlDbType.Int) { Value = coddevolucioncompra },
                new SqlParameter("@codempresa",          SqlDbType.Int) { Value = codempresa }
            };
            // Unlike AnularDevolucionCompra, this passes typed parameters and reports the outcome
            // through LeerResultado instead of returning nothing.
            return LeerResultado(dbd.EjecutarSPTabla("spDevolucionCompraAnularIntegrado", p));
        }

        public ResultadoDevolucionCompra EliminarIntegrado(int coddevolucioncompra, int codempresa)
        {
            DBDatos dbd = new DBDatos();
            SqlParameter[] p = {
                new SqlParameter("@coddevolucioncompra", SqlDbType.Int) { Value = coddevolucioncompra },
                new SqlParameter("@codempresa",          SqlDbType.Int) { Value = codempresa }
            };
            // Same parameter set and result handling as AnularIntegrado, but calls
            // spDevolucionCompraEliminarIntegrado.
            return LeerResultado(dbd.EjecutarSPTabla("spDevolucionCompraEliminarIntegrado", p));
        }

        //  helpers locales
        private SqlParameter Dec(string nombre, double valor)
        {
            // Sends the double as decimal(18,4). The cast to decimal throws OverflowException for
            // NaN, for infinity and for values beyond the range of decimal.
            return new SqlParameter(nombre, SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)valor };
        }

        private SqlParameter Txt(string nombre, int len, string valor)
        {
            // A null string is sent as "" so the parameter never carries DBNull. The length given
            // becomes the declared VarChar size.
            return new SqlParameter(nombre, SqlDbType.VarChar, len) { Value = (object)valor ?? "" };
        }

        // ================================================================
        // GuardarIntegrado
        // ================================================================
        public ResultadoDevolucionCompra GuardarIntegrado(
            int esModificar,
            int crearpago,
            int facturaorigen,
            string tipoorigendoc,
            string docprov,
            string codimpNCR,
            double porcimpNCR,
            string detallesXml)
        {

            // Sends every header field, plus the extra arguments, to
            // spDevolucionCompraGuardarIntegrado in one call. esModificar, crearpago and the rest
            // pass through unchanged, and the outcome comes back through LeerResultado.
            DBDatos dbd = new DBDatos();

            // Dates go as eight-character yyyyMMdd text, amounts go through Dec, and text goes
            // through Txt with a fixed size for each parameter. A null or empty detallesXml is
            // replaced by an empty detalles element, so the Xml parameter always holds a document.
            SqlParameter[] p =
            {
    new SqlParameter("@esModificar", SqlDbType.Int) { Value = esModificar },
    new SqlParameter("@coddevolucioncompra", SqlDbType.Int) { Value = this.pcoddevolucioncompra },
    new SqlParameter("@codnotacredito", SqlDbType.Int) { Value = this.pcodnotacredito },
    new SqlParameter("@codpago", SqlDbType.Int) { Value = this.pcodpago },
    new SqlParameter("@crearpago", SqlDbType.Int) { Value = crearpago },
    Txt("@codproveedor", 6, this.pcodproveedor),
    new SqlParameter("@fecemis", SqlDbType.VarChar, 8) { Value = this.pfecemis.ToString("yyyyMMdd") },
    new SqlParameter("@fecvenc", SqlDbType.VarChar, 8) { Value = this.pfecvenc.ToString("yyyyMMdd") },
    new SqlParameter("@condpago", SqlDbType.Int) { Value = this.pcondpago },
    Txt("@nrocontrol", 50, this.pnrocontrol),
    Txt("@descripcion", 350, this.pdescripcion),
    Dec("@porcdescuento", this.pporcdescuento),
    Dec("@descuento", this.pdescuento),
    Dec("@subtotal", this.psubtotal),
    Dec("@impuesto", this.pimpuesto),
    Dec("@impuesto5", this.pimpuesto5),
    Dec("@otro", this.potro),
    Dec("@total", this.ptotal),
    Dec("@saldo", this.psaldo),
    Dec("@exento", this.pexento),
    Dec("@tarifaiva", this.ptarifaiva),
    Dec("@tarifaiva5", this.ptarifaiva5),
    Txt("@nrodoc", 30, this.pnrodoc),
    Txt("@numeroplanillaimp", 100, this.pnumeroplanillaimp),
    Txt("@docmodific", 2, this.pdocmodific),
    Txt("@factura", 20, this.pfactura),
    Txt("@autmodific", 50, this.pautmodific),
    Txt("@serie", 10, this.pserie),
    Txt("@codsustento", 3, this.pcodsustento),
    Txt("@formadepago1", 3, this.pformadepago1),
    new SqlParameter("@facturaorigen", SqlDbType.Int) { Value = facturaorigen },
    Txt("@tipoorigendoc", 10, tipoorigendoc),
    Txt("@docprov", 30, docprov),
    Txt("@codimpNCR", 6, codimpNCR),
    Dec("@porcimpNCR", porcimpNCR),
    new SqlParameter("@detallesXml", SqlDbType.Xml)
        { Value = string.IsNullOrEmpty(detallesXml) ? "<detalles/>" : detallesXml },
    new SqlParameter("@codempresa", SqlDbType.Int) { Value = this.pcodempresa }
};

            // The method does not throw on a failure reported by the procedure. Callers must check
            // Exito and show Mensaje.
            return LeerResultado(dbd.EjecutarSPTabla("spDevolucionCompraGuardarIntegrado", p));
        }
        // ======================================================
        //  FIN IntegrarDevolucionCompraConFactura
        // ======================================================

        public DataTable ObtenerTodosPaginado2(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Follows the same page-count formula and order as the first ObtenerTodosPaginado
            // overload, but fetches the rows from spDevolucionCompraPaginado2.
            totalpaginas = 0;
            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra = null;
            regdevolucioncompra = dbd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM devolucioncompra where  codempresa=" + codempresa);
            totalpaginas = Int32.Parse(regdevolucioncompra["totalpaginas"].ToString());
            //Esta funcion retorna un arreglo con todos los datos de devolucioncompra
            return dbd.DatosTabla("exec spDevolucionCompraPaginado2  " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }

        public DataTable ObtenerTodosPaginado2(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dbd = new DBDatos();
            DataRow regdevolucioncompra = null;
            // Same strsql placement rule as the earlier search overload: strsql filters the page
            // count, while strsql2 goes quoted to spDevolucionComprapaginadobusqueda2.
            regdevolucioncompra = dbd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM DevolucionCompra where " + strsql + " codempresa=" + codempresa);
            totalpaginas = Int32.Parse(regdevolucioncompra["totalpaginas"].ToString());
            //Esta funcion retorna un arreglo con todos los datos de devolucioncompra
            return dbd.DatosTabla("exec spDevolucionCompraPaginadobusqueda2 '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }
    }

    /// <summary>
    /// Outcome returned by the Integrado methods. Exito starts false and Mensaje starts null until
    /// LeerResultado sets them.
    /// </summary>
    public class ResultadoDevolucionCompra
    {
        public bool   Exito   { get; set; }
        public string Mensaje { get; set; }
    }
}
