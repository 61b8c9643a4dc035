/*
 * Reads and writes the per-company RhRol rows, each identified by codRol, together with its month,
 * year, date and total. Each method opens a new DBDatos and sends one concatenated SQL text, so
 * calls share no connection or transaction. The loading constructors fill the private fields from
 * one row, and Agregar and Modificar write those fields back. Agregar inserts codRol exactly as
 * set, so a code such as the one ObtenerUltimo computes has to be assigned first. The remaining
 * methods pass company, period and roll code to stored procedures and return whatever DataTable
 * they produce.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhRol
    {
        private int pcodRol;
        public int codRol
        {
            get { return pcodRol; }
            set { pcodRol = value; }
        }
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private int pmes;
        public int mes
        {
            get { return pmes; }
            set { pmes = value; }
        }
        private int panio;
        public int anio
        {
            get { return panio; }
            set { panio = value; }
        }
        /// <summary>
        /// Loaded from the Contabilizado column but not written by Agregar or Modificar, so
        /// changing it here is not saved.
        /// </summary>
        private int pcontabilizado;
        public int contabilizado
        {
            get { return pcontabilizado; }
            set { pcontabilizado = value; }
        }
        private DateTime pfecha;
        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }

        private double ptotal;
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        /// <summary>
        /// Like contabilizado, tipo is filled on load but left out of Agregar and Modificar.
        /// </summary>
        private string ptipo;
        public string tipo
        {
            get { return ptipo; }
            set { ptipo = value; }
        }
        // Constructores
        public RhRol()
        {
            pcodRol = 0;
            pcodempresa = 0;
            pmes = 0;
            panio = 0;
            // The default constructor uses 1 January 1901, whereas the loading constructors fall
            // back to 1 January 2000.
            pfecha = (System.Convert.ToDateTime("01/01/1901"));
            ptotal = 0;
            pcontabilizado = 0;
            ptipo = "";
        }
        /// <summary>
        /// Loads the roll for one month, year and company. When RegistroTabla gives no row, every
        /// field is reset, codempresa included, so callers can test codRol == 0.
        /// </summary>
        public RhRol(int mes, int año, int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataRow dr;
            dr = dp.RegistroTabla("SELECT codRol,codempresa,mes,[año],fecha,total,Contabilizado,tipo FROM RhRol " +
                                           "WHERE mes=" + mes.ToString() + " AND año=" + año.ToString() + " AND codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                this.pcodRol = int.Parse(dr["codRol"].ToString());
                this.pcodempresa = codempresa;
                this.pmes = int.Parse(dr["mes"].ToString());
                this.panio = int.Parse(dr["año"].ToString());
                // A NULL fecha becomes an empty string through ToString, so it is replaced by 1
                // January 2000 instead of reaching the parse.
                this.pfecha = ((dr["fecha"].ToString() == "") ? System.Convert.ToDateTime("01/01/2000") : System.Convert.ToDateTime(dr["fecha"].ToString()));
                this.ptotal = double.Parse(dr["total"].ToString());
                this.pcontabilizado = int.Parse(dr["contabilizado"].ToString());
                this.ptipo = (dr["tipo"].ToString());
            }
            else
            {
                this.pcodRol = 0;
                this.pcodempresa = 0;
                this.pmes = 0;
                this.panio = 0;
                this.pfecha = (System.Convert.ToDateTime("01/01/2000"));
                this.ptotal = 0;
                this.pcontabilizado = 0;
                this.ptipo = "";
            }
        }
        /// <summary>
        /// Same loading as the period constructor, keyed by roll code and company. The found branch
        /// keeps the given codRol and codempresa, which the WHERE clause makes equal to the row's
        /// values.
        /// </summary>
        public RhRol(int codRol, int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataRow dr;
            dr = dp.RegistroTabla("SELECT codRol,codempresa,mes,[año],fecha,total,Contabilizado,tipo FROM RhRol " +
                                           "WHERE codRol=" + codRol.ToString() + " AND codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                this.pcodRol = codRol;
                this.pcodempresa = codempresa;
                this.pmes = int.Parse(dr["mes"].ToString());
                this.panio = int.Parse(dr["año"].ToString());
                this.pfecha = ((dr["fecha"].ToString() == "") ? System.Convert.ToDateTime("01/01/2000") : System.Convert.ToDateTime(dr["fecha"].ToString()));
                this.ptotal = double.Parse(dr["total"].ToString());
                this.pcontabilizado = int.Parse(dr["contabilizado"].ToString());
                this.ptipo = (dr["tipo"].ToString());
            }
            else
            {
                this.pcodRol = 0;
                this.pcodempresa = 0;
                this.pmes = 0;
                this.panio = 0;
                this.pfecha = (System.Convert.ToDateTime("01/01/2000"));
                this.ptotal = 0;
                this.pcontabilizado = 0;
                this.ptipo = "";
            }
        }
        public int CantReg(int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataRow dr;
            // COUNT(*) always yields one row, so the aggregate row is present even for a company
            // with no rolls.
            dr = dp.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhRol " + "WHERE codempresa=" + codempresa);
            return int.Parse(dr["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // Columns are renamed for display (codRol appears as Rol), and the highest code comes
            // first.
            dt = dp.DatosTabla("SELECT codRol as 'Rol', Mes, [Año], Fecha, Total, Contabilizado,Tipo FROM RhRol WHERE codempresa=" + codempresa.ToString() +" ORDER BY codRol desc ");
            return dt;
        }
        public DataTable ObtenerUltimo(int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // Returns a one-cell table holding MAX(codRol) + 1: codes up to 12 give 13, and a
            // company with no rolls gives 1. Codes below the maximum that have been freed are not
            // reused.
            dt = dp.DatosTabla(" SELECT ISNULL((MAX(codRol)),0)+1 FROM RhRol WHERE codempresa=" + codempresa.ToString());
            return dt;
        }
        public DataTable CalculaDescuentoCuotas(int codempresa, int mes, int año, int codrol, string comentario)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // The arguments are positional, so their order must match the procedure's parameters:
            // company, month, year, roll, comment. The comment has its apostrophes doubled, and
            // null becomes ''.
            dt = dp.DatosTabla("exec spRhAplicarCuotasPrestamo  " + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString() + "," + codrol.ToString() + ",'" + (comentario ?? "").Replace("'", "''") + "'");
            return dt;
        }
        public DataTable CalculaDescuentoCuotasRetroactiva(int codempresa, int mes, int año, int codrol, string comentario)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            dt = dp.DatosTabla("exec spRhAplicarCuotaPrestamoRetroactiva  " + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString() + "," + codrol.ToString() + ",'" + (comentario ?? "").Replace("'", "''") + "'");
            return dt;
        }
        public DataTable VerificarCuotasPrestamo(int codempresa, int mes, int año)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            dt = dp.DatosTabla("exec spRhVerificarCuotasPrestamo " + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString());
            return dt;
        }

        /// <summary>
        /// The V2 methods send the same positional arguments to differently named procedures.
        /// VerificarCuotasPrestamoV2 also passes the roll code, which the first check does not.
        /// </summary>
        public DataTable CalculaDescuentoCuotasV2(int codempresa, int mes, int año, int codrol, string comentario)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            dt = dp.DatosTabla("exec spRhAplicarCuotasPrestamoV2  " + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString()
                               + "," + codrol.ToString() + ",'" + (comentario ?? "").Replace("'", "''") + "'");
            return dt;
        }
        public DataTable CalculaDescuentoCuotasRetroactivaV2(int codempresa, int mes, int año, int codrol, string comentario)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            dt = dp.DatosTabla("exec spRhAplicarCuotaPrestamoRetroactivaV2  " + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString()
                               + "," + codrol.ToString() + ",'" + (comentario ?? "").Replace("'", "''") + "'");
            return dt;
        }
        public DataTable VerificarCuotasPrestamoV2(int codempresa, int mes, int año, int codrol)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            dt = dp.DatosTabla("exec spRhVerificarCuotasPrestamoV2 "
                               + codempresa.ToString() + "," + mes.ToString() + "," + año.ToString() + "," + codrol.ToString());
            return dt;
        }

        public DataTable ContabilizaRol(int codempresa, int mes, int año, int codrol, string comentario)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // Named parameters make the order irrelevant. The year goes both as año and as
            // ejercicio, the voucher type is fixed to DIAR, the cost centre is NULL and
            // incluirPagosBanco is 0.
            dt = dp.DatosTabla(" EXEC dbo.spRhContabilizarRolFinal "
                               + "@codempresa=" + codempresa.ToString() + ", "
                               + "@codRol=" + codrol.ToString() + ", "
                               + "@mes=" + mes.ToString() + ", "
                               + "@año=" + año.ToString() + ", "
                               + "@ejercicio=" + año.ToString() + ", "
                               + "@codtipocomprobante='DIAR', "
                               + "@codcentrocostos=NULL, "
                               + "@incluirPagosBanco=0;");
            return dt;
        }
        public DataTable ContabilizaRolxEmpleado(int codempresa, int mes, int año, int codrol, string comentario)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // Same fixed arguments as ContabilizaRol, sent to the per-employee procedure.
            dt = dp.DatosTabla(" EXEC dbo.spRhContabilizarRolFinal_porEmpleado "
                               + "@codempresa=" + codempresa.ToString() + ", "
                               + "@codRol=" + codrol.ToString() + ", "
                               + "@mes=" + mes.ToString() + ", "
                               + "@año=" + año.ToString() + ", "
                               + "@ejercicio=" + año.ToString() + ", "
                               + "@codtipocomprobante='DIAR', "
                               + "@codcentrocostos=NULL, "
                               + "@incluirPagosBanco=0;");
            return dt;
        }
        public DataTable ObtenerResumenContable(int codempresa, int codrol, int mes, int año)
        {
            DBDatos dp = new DBDatos();
            // The roll code is passed as @codigoROL here, not @codRol as in the accounting calls.
            return dp.DatosTabla("EXEC dbo.spRhDiarioRolConBanco @codempresa=" + codempresa.ToString()
                                 + ", @codigoROL=" + codrol.ToString()
                                 + ", @mes=" + mes.ToString()
                                 + ", @año=" + año.ToString());
        }

        public DataTable ObtenerMayorCuentaMes(int codempresa, string codcuenta, int mes, int año)
        {
            DBDatos dp = new DBDatos();
            // Apostrophes are doubled before the account code is quoted into the call.
            string codSafe = (codcuenta ?? "").Replace("'", "''");
            return dp.DatosTabla("EXEC dbo.spRhMayorCuentaMes @codempresa=" + codempresa.ToString() +
                                 ", @codcuenta='" + codSafe + "', @mes=" + mes.ToString() +
                                 ", @año=" + año.ToString());
        }

    public DataTable EliminaRol(int codempresa, int mes, int año, int codrol, int solosicoincide)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // Positional call; solosicoincide is passed through as a plain integer.
            dt = dp.DatosTabla("exec spRhRevertirCuotasPrestamo  " + codempresa.ToString() + "," + mes.ToString()
                               + "," + año.ToString() + "," + codrol.ToString() + "," + solosicoincide.ToString());
            return dt;
        }

       
        public DataTable RecalcularIRMensual(int codempresa, int mes, int año)
        {
            DBDatos dp = new DBDatos();
            DataTable dt;
            // The year parameter is spelled @anio here, while the accounting procedures use @año.
            dt = dp.DatosTabla("EXEC dbo.spRhRecalcularIRMensual @codempresa=" + codempresa.ToString()
                               + ", @mes=" + mes.ToString()
                               + ", @anio=" + año.ToString());
            return dt;
        }

        public DataTable ObtenerProvisionVsPagado(int codempresa, int año)
        {
            DBDatos dp = new DBDatos();
            return dp.DatosTabla("EXEC dbo.spRhProvisionVsPagado @codempresa=" + codempresa.ToString() + ", @anio=" + año.ToString() + ", @codempleado=NULL");
        }
        public DataTable ObtenerProvisionVsPagado(int codempresa, int año, string codempleado)
        {
            DBDatos dp = new DBDatos();
            string ce = (codempleado ?? "").Replace("'", "''");
            // A null or empty employee code is sent as SQL NULL, which gives the same call as the
            // two-argument overload. Otherwise the code is quoted with its apostrophes doubled.
            string ceSql = string.IsNullOrEmpty(ce) ? "NULL" : "'" + ce + "'";
            return dp.DatosTabla("EXEC dbo.spRhProvisionVsPagado @codempresa=" + codempresa.ToString() + ", @anio=" + año.ToString() + ", @codempleado=" + ceSql);
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dp = new DBDatos();
            // Page count is (rows - 1) / size + 1 in SQL integer division. For example, 25 rows at
            // 10 per page give 24/10 + 1 = 3, and 0 rows give -1/10 + 1 = 1 because the division
            // truncates toward zero. registrospagina must be nonzero or the query fails.
            DataRow r = dp.RegistroTabla("SELECT (ISNULL(COUNT(*),0)-1)/" + registrospagina.ToString() + " + 1 AS totalpaginas FROM RhRol WHERE codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(r["totalpaginas"].ToString());
            // The page rows come from a separate procedure call, so the count and the page are
            // read in two round trips.
            return dp.DatosTabla("EXEC spRhRolPaginado " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dp = new DBDatos();
            // strsql is spliced in verbatim just before codempresa=, so it must be empty or a
            // condition ending in AND. strsql2 goes to the search procedure as one quoted string;
            // both filters must select the same rows for totalpaginas to fit the pages returned.
            DataRow dr = dp.RegistroTabla("SELECT (ISNULL(COUNT(*),0)-1)/" + registrospagina.ToString() + " + 1 AS totalpaginas FROM RhRol WHERE " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            return dp.DatosTabla("EXEC spRhRolPaginadoBusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }
        public void ObtenerPosicion(int codRol, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos dp = new DBDatos();
            DataRow dr = dp.RegistroTabla("EXEC dbo.spRhRolUbicacionPaginado " + codempresa.ToString() + "," + codRol.ToString() + "," + registrospagina.ToString());
            // Reads by column position: the first column is taken as the page and the second as
            // the row within it.
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }
        public bool ExisteReg(int codRol, int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataRow dr;
            dr = dp.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhRol WHERE codRol=" + codRol.ToString() + " AND codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0) return true;
            else return false;
        }
        public void Agregar()
        {
            DBDatos dp = new DBDatos();
            string strsql;
            // total is written with ToString and any comma swapped for a period, so a
            // comma-decimal culture still yields a SQL number (1234,5 becomes 1234.5).
            // contabilizado and tipo are not inserted.
            strsql = "INSERT INTO RhRol (codRol,codempresa,mes,[año],fecha,total) VALUES (" + pcodRol.ToString() + "," + pcodempresa.ToString() + "," + pmes.ToString() + "," + panio.ToString() + ",'" + pfecha.ToString("yyyyMMdd") + "'," + ptotal.ToString().Replace(",", ".") + ")";
            dp.ActualizarTabla(strsql);
        }
        public void Modificar()
        {
            DBDatos dp = new DBDatos();
            string strsql;
            // The row is found by codRol and codempresa, which this update does not change; total
            // gets the same comma-to-period handling as Agregar.
            strsql = "UPDATE RhRol SET mes=" + pmes.ToString() + ",[año]=" + panio.ToString() + ",fecha='" + pfecha.ToString("yyyyMMdd") + "',total=" + ptotal.ToString().Replace(",", ".") + " WHERE codRol=" + pcodRol.ToString() + " AND codempresa=" + pcodempresa.ToString();
            dp.ActualizarTabla(strsql);
        }
        public void Eliminar(int codRol, int codempresa)
        {
            DBDatos dp = new DBDatos();
            string strsql;
            // Removes the row outright, unlike RhEmpleadoTurno, whose Eliminar only clears the
            // active flag.
            strsql = "DELETE RhRol WHERE codRol=" + codRol.ToString() + " AND codempresa=" + codempresa.ToString();
            dp.ActualizarTabla(strsql);
        }
    }
}
