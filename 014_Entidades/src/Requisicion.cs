/*
 * Maps one row of the Requisicion table to an object and runs the SQL that reads, counts, pages,
 * searches, inserts, updates and deletes those rows through DBAccess.DBDatos, building every
 * statement by string concatenation. The two loading constructors fill the private fields from a
 * single row picked by company plus either the numeric code or the control number. Agregar and
 * Modificar write those same fields back. The remaining methods open a fresh DBDatos per call and
 * return tables, counts, flags or stored-procedure results. Every statement carries a codempresa
 * value.
 */
using System;
using System.Data;

namespace Entidades
{
    public class Requisicion
    {
        /// <summary>
        /// Backing fields for the public properties. codrequisicion together with codempresa is the
        /// pair that the load, update and delete statements use to find a single row.
        /// </summary>
        int pcodrequisicion;
        string pcodproveedor;
        DateTime pfecemis;
        DateTime pfecvenc;
        int pcondpago;
        string pnrocontrol;
        string pdescripcion;
        double pporcdescuento;
        double pdescuento;
        double psubtotal;
        double pimpuesto;
        double potro;
        double ptotal;
        double psaldo;
        string pimpuestostring;
        string pnrodoc;
        int pcodempresa;
        /// <summary>
        /// Trimmed of surrounding spaces on load, unlike the other string fields. Agregar writes
        /// it, but Modificar leaves it out of its SET list, so an update never changes the stored
        /// status.
        /// </summary>
        string pstatus;
        double pexento;
        double ptarifaiva;
        string pnumeroplanillaimp;

        public int codrequisicion
        {
            get { return pcodrequisicion; }
            set { pcodrequisicion = value; }
        }
        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }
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


        /// <summary>
        /// Leaves every string field null. Before Agregar or Modificar, set nrocontrol,
        /// descripcion, impuestostring, nrodoc and numeroplanillaimp, because those are passed to
        /// Replace without a null guard and would throw.
        /// </summary>
        public Requisicion()
        {
        }
        /// <summary>
        /// Loads the row matching codrequisicion and codempresa. When RegistroTabla returns null,
        /// the fields are reset to zeros, empty strings and a fixed placeholder date, so a miss
        /// shows up as codrequisicion 0.
        /// </summary>
        public Requisicion(int codrequisicion, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            // Both keys are ints, so they are concatenated straight into the WHERE clause without
            // quoting.
            dr = dbdatos.RegistroTabla("SELECT codrequisicion,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp,exento,tarifaiva from Requisicion where codrequisicion=" + codrequisicion.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (dr != null)
            {
                pcodrequisicion = int.Parse(dr["codrequisicion"].ToString());
                // Each numeric column goes through ToString and then Parse. A NULL column becomes
                // an empty string and makes the parse throw.
                pexento = double.Parse(dr["exento"].ToString());
                ptarifaiva = double.Parse(dr["tarifaiva"].ToString());
                pcodproveedor = dr["codproveedor"].ToString();
                // A NULL date turns into an empty string and is replaced by the same placeholder
                // date used for a missing row, instead of being passed to Convert.ToDateTime.
                if (dr["fecemis"].ToString() == "")
                {
                    pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecemis = Convert.ToDateTime(dr["fecemis"].ToString());
                }
                if (dr["fecvenc"].ToString() == "")
                {
                    pfecvenc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecvenc = Convert.ToDateTime(dr["fecvenc"].ToString());
                }
                pcondpago = int.Parse(dr["condpago"].ToString());
                pnrocontrol = dr["nrocontrol"].ToString();
                pdescripcion = dr["descripcion"].ToString();
                pporcdescuento = double.Parse(dr["porcdescuento"].ToString());
                pdescuento = double.Parse(dr["descuento"].ToString());
                psubtotal = double.Parse(dr["subtotal"].ToString());
                pimpuesto = double.Parse(dr["impuesto"].ToString());
                potro = double.Parse(dr["otro"].ToString());
                ptotal = double.Parse(dr["total"].ToString());
                psaldo = double.Parse(dr["saldo"].ToString());
                pimpuestostring = dr["impuestostring"].ToString();
                pnrodoc = dr["nrodoc"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pstatus = dr["status"].ToString().Trim();
                pnumeroplanillaimp = dr["numeroplanillaimp"].ToString();
            }
            else
            {
                // exento and tarifaiva are not reset here; they keep the field default of 0.
                pcodrequisicion = 0;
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
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pnrodoc = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaimp = "";
            }
        }
        /// <summary>
        /// Performs the same load as the numeric-key constructor but matches nrocontrol as a quoted
        /// literal. A null argument is searched as an empty string, and single quotes are doubled
        /// so a value containing an apostrophe stays one literal.
        /// </summary>
        public Requisicion(string nrocontrol, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = dbdatos.RegistroTabla("SELECT codrequisicion,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp,exento,tarifaiva from Requisicion where nrocontrol='" + (nrocontrol ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + "");
            if (dr != null)
            {
                pcodrequisicion = int.Parse(dr["codrequisicion"].ToString());
                pexento = double.Parse(dr["exento"].ToString());
                ptarifaiva = double.Parse(dr["tarifaiva"].ToString());
                pcodproveedor = dr["codproveedor"].ToString();
                if (dr["fecemis"].ToString() == "")
                {
                    pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecemis = Convert.ToDateTime(dr["fecemis"].ToString());
                }
                if (dr["fecvenc"].ToString() == "")
                {
                    pfecvenc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecvenc = Convert.ToDateTime(dr["fecvenc"].ToString());
                }
                pcondpago = int.Parse(dr["condpago"].ToString());
                pnrocontrol = dr["nrocontrol"].ToString();
                pdescripcion = dr["descripcion"].ToString();
                pporcdescuento = double.Parse(dr["porcdescuento"].ToString());
                pdescuento = double.Parse(dr["descuento"].ToString());
                psubtotal = double.Parse(dr["subtotal"].ToString());
                pimpuesto = double.Parse(dr["impuesto"].ToString());
                potro = double.Parse(dr["otro"].ToString());
                ptotal = double.Parse(dr["total"].ToString());
                psaldo = double.Parse(dr["saldo"].ToString());
                pimpuestostring = dr["impuestostring"].ToString();
                pnrodoc = dr["nrodoc"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pstatus = dr["status"].ToString().Trim();
                pnumeroplanillaimp = dr["numeroplanillaimp"].ToString();
            }
            else
            {
                pcodrequisicion = 0;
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
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pnrodoc = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaimp = "";
            }
        }
        /// <summary>
        /// Counts the company's rows. An aggregate query without GROUP BY returns exactly one row,
        /// so dr is read without a null check.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Requisicion where codempresa=" + codempresa.ToString() + "");
            return int.Parse(dr["cantreg"].ToString());
        }
        /// <summary>
        /// Returns all of the company's rows ordered by code. exento and tarifaiva are not in the
        /// column list, so this table lacks them.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataTable dt;
            dt = dbdatos.DatosTabla("SELECT codrequisicion,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status],numeroplanillaimp FROM Requisicion where  codempresa=" + codempresa.ToString() + " order by codrequisicion");
            return dt;
        }
        /// <summary>
        /// Runs two statements: a count query that produces totalpaginas, then the stored procedure
        /// that returns the rows of page paginasolicitada for the given page size.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataTable dt;
            // Computes the integer ceiling of count divided by registrospagina. With 25 rows and
            // 10 per page, (25-1)/10+1 = 2+1 = 3; with 10 rows, 9/10+1 = 1; with no rows, -1/10
            // truncates to 0, giving 1. A registrospagina of 0 makes SQL raise a divide-by-zero
            // error.
            DataRow dr = dbdatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Requisicion where  codempresa=" + codempresa.ToString() + "");
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            // Page numbering and row order are decided inside spRequisicionPaginado; this method
            // only passes company, page and page size.
            dt = dbdatos.DatosTabla("exec spRequisicionPaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString() + "");
            return dt;
        }
        /// <summary>
        /// Filtered variant. strsql is pasted verbatim ahead of codempresa= in the count's WHERE,
        /// so it must be empty or end with a connector such as and. strsql2 is sent to
        /// spRequisicionpaginadobusqueda inside single quotes, so any quote inside it must already
        /// be doubled.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataTable dt;
            DataRow dr = dbdatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Requisicion where " + strsql + " codempresa=" + codempresa.ToString() + "");
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            dt = dbdatos.DatosTabla("exec spRequisicionpaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString() + "");
            return dt;
        }
        /// <summary>
        /// Returns only rows whose status is 'PPR' or 'SPR', highest code first. The supplier name
        /// is pulled from proveedor by a correlated subquery on the same company and supplier code.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            // criterio is matched as a substring against the code, description, supplier code,
            // supplier name and the emission date in style 103 (dd/mm/yyyy); for example, '/03/'
            // matches every row issued in March. The OR group is parenthesized so the codempresa
            // filter applies to every alternative. A null criterio throws at Replace.
            return
                dbdatos.DatosTabla(
                    "SELECT codrequisicion,fecemis,descripcion,codproveedor,total, (select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM Requisicion p where (status='PPR' or status='SPR') and (codrequisicion like '%" +
                    criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") +
                    "%' or codproveedor like '%" + criterio.Replace("'", "''") +
                    "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" +
                    criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" +
                    criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString()
                    + " order by codrequisicion desc");
        }
        /// <summary>
        /// Counts rows with this code in the company and returns true when there is at least one.
        /// </summary>
        public bool ExisteReg(int codrequisicion, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            int Cant = 0;
            Cant =
                int.Parse(
                    dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Requisicion where codrequisicion=" +
                                          codrequisicion.ToString() + " and codempresa=" + codempresa.ToString() +
                                          "")[
                                              "cantreg"].ToString()
                    );
            if (Cant > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Performs the same existence test by control number; null is searched as an empty string
        /// and quotes are doubled, as in the loading constructor.
        /// </summary>
        public bool ExisteReg(string nrocontrol, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            int Cant = 0;
            Cant =
                int.Parse(
                    dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Requisicion where nrocontrol='" +
                                          (nrocontrol ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() +
                                          "")[
                                              "cantreg"].ToString()
                    );
            if (Cant > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts the current field values as a new row. No code is generated here, so
        /// codrequisicion must be set before the call, and codproveedor and status are the only
        /// strings guarded against null.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            string sqlquery;
            // Dates are sent as yyyyMMdd strings. Each double is written with ToString, with any
            // comma turned into a point, so under a comma-decimal culture 12,5 becomes the SQL
            // literal 12.5.
            sqlquery = "insert into Requisicion(codrequisicion,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,nrodoc,[status], exento,tarifaiva,numeroplanillaimp) values (" + pcodrequisicion.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pnrodoc.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") + "," + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaimp.Replace("'", "''") + "')";
            dbdatos.ActualizarTabla(sqlquery);

        }
        /// <summary>
        /// Runs spcorreRequi for the company and parses the first column of its first row as an
        /// int.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = dbdatos.RegistroTabla("exec spcorreRequi " + codempresa.ToString() + " ");
            return int.Parse(dr[0].ToString());
        }
        /// <summary>
        /// Asks spRequisicionUbicacionPaginado where a code sits for a given page size. Column 0 of
        /// the result is the page and column 1 is the row within that page.
        /// </summary>
        public void ObtenerPosicion(int codrequisicion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = dbdatos.RegistroTabla("exec dbo.spRequisicionUbicacionPaginado " + codempresa.ToString() + "," + codrequisicion.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }
        /// <summary>
        /// Rewrites every column except status for the row keyed by the current codrequisicion and
        /// codempresa. The WHERE uses the same fields being assigned, so this cannot move a row to
        /// a new key. Numbers and dates are formatted as in Agregar.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            string sqlquery;
            sqlquery = "update Requisicion set codrequisicion=" + pcodrequisicion.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + ",nrodoc='" + pnrodoc.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , numeroplanillaimp='" + pnumeroplanillaimp.Replace("'", "''") + "' where codrequisicion=" + pcodrequisicion.ToString() + " and codempresa=" + pcodempresa.ToString();
            dbdatos.ActualizarTabla(sqlquery);
        }
        /// <summary>
        /// Deletes the row by code and company. Related purchase or order lines are not checked
        /// here; ExisteCompraRelacionado and ExisteOrdenRelacionado perform those checks
        /// separately.
        /// </summary>
        public void Eliminar(int codrequisicion, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            string sqlquery;
            sqlquery = "Delete Requisicion where codrequisicion=" + codrequisicion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            dbdatos.ActualizarTabla(sqlquery);
        }
        /// <summary>
        /// Hands the change to spAnularRequisicion with the code and company; nothing is returned
        /// to the caller.
        /// </summary>
        public void AnularRequisicion(int codrequisicion, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = dbdatos.RegistroTabla("exec dbo.spAnularRequisicion " + codrequisicion.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Hands the change to spProcesarRequisicion with the code and company; nothing is returned
        /// to the caller.
        /// </summary>
        public void ProcesarRequisicion(int codrequisicion, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = dbdatos.RegistroTabla("exec dbo.spProcesarRequisicion " + codrequisicion.ToString() + ", " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Joins Compra headers to their Detallecompra lines on code and company and counts lines
        /// where the header status is not 'ANU', tipoorigen is 'Q' and nroorigen equals the
        /// argument. The argument is therefore compared to the origin number, not to codcompra.
        /// Returns true when at least one such line exists.
        /// </summary>
        public bool ExisteCompraRelacionado(int codcompra, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            int Cant = 0;
            Cant =
                int.Parse(
                    dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra f, Detallecompra d where f.codempresa=" + codempresa.ToString() + " and f.codcompra=d.codcompra and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='Q' and d.nroorigen=" + codcompra.ToString() + " and d.codempresa=" + codempresa.ToString() + "")[
                                              "cantreg"].ToString()
                    );
            if (Cant > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs the same test against Orden and DetalleOrden: headers not in status 'ANU' whose
        /// detail lines have tipoorigen 'Q' and nroorigen equal to the codorden argument.
        /// </summary>
        public bool ExisteOrdenRelacionado(int codorden, int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            int Cant = 0;
            Cant =
                int.Parse(
                    dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Orden f, DetalleOrden d where f.codempresa=" + codempresa.ToString() + " and f.codorden=d.codorden and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='Q' and d.nroorigen=" + codorden.ToString() + " and d.codempresa=" + codempresa.ToString() + "")[
                                              "cantreg"].ToString()
                    );
            if (Cant > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the highest codrequisicion for the company by taking the first row in descending
        /// order, or 0 when RegistroTabla returns null because the company has no rows.
        /// </summary>
        public int ObtenerUltimoNumero(int codempresa)
        {
            DBAccess.DBDatos dbdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr =
                dbdatos.RegistroTabla("select top 1 codrequisicion from Requisicion where codempresa=" +
                                      codempresa.ToString() + "order by codrequisicion desc  ");

            if (dr == null)
            {
                return 0;
            }
            return int.Parse(dr[0].ToString());
        }
    }
}
