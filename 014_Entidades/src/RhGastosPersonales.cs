/*
 * Holds one row of projected personal expenses, keyed by employee code, year and company, and
 * moves it between this object and the RhGastosPersonales table through DBDatos. The keyed
 * constructor loads a row; if no row matches, it falls back to the same blank values as the
 * parameterless one. ExisteReg, ObtenerPorEmpleado and ObtenerPorAnio answer lookups from their
 * arguments without touching the instance. Agregar and Modificar both call RecalcularTotal first,
 * so the stored total always equals the seven category fields at write time, while Eliminar works
 * from its arguments alone. Every SQL text is built by concatenation: text values have their
 * single quotes doubled, and numbers are written with a dot as the decimal separator.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Gastos personales proyectados por empleado y año.
    /// </summary>
    public class RhGastosPersonales
    {
        /// <summary>
        /// Together with panio and pcodempresa, this forms the key that the keyed constructor,
        /// Modificar, Eliminar and the lookups filter on.
        /// </summary>
        private string pcodempleado;
        private int panio;
        private double pvivienda;
        private double psalud;
        private double peducacionArteCultura;
        private double palimentacion;
        private double pvestimenta;
        private double pturismoNacional;
        private double potros;
        /// <summary>
        /// Overwritten by RecalcularTotal before each insert or update, so a value set through
        /// totalProyectado alone is not what gets stored.
        /// </summary>
        private double ptotalProyectado;
        /// <summary>
        /// Written as yyyy-MM-dd, so any time of day held here is dropped when saved.
        /// </summary>
        private DateTime pfechaProyeccion;
        private bool paceptado;
        /// <summary>
        /// Written to the database only while paceptado is true; otherwise Agregar and Modificar
        /// store 1901-01-01 in its place.
        /// </summary>
        private DateTime pfechaAceptacion;
        private string pobservacion;
        private int pcodempresa;
        /// <summary>
        /// Agregar writes pusr_agr into both user columns, and Modificar writes only pusr_cor.
        /// </summary>
        private string pusr_agr;
        private string pusr_cor;
        /// <summary>
        /// Neither Agregar nor Modificar sends these two dates: the SQL uses getdate() for the
        /// audit timestamps, so these only reflect what was loaded.
        /// </summary>
        private DateTime pfec_agr;
        private DateTime pfec_cor;

        public string codempleado { get { return pcodempleado; } set { pcodempleado = value; } }
        public int anio { get { return panio; } set { panio = value; } }
        public double vivienda { get { return pvivienda; } set { pvivienda = value; } }
        public double salud { get { return psalud; } set { psalud = value; } }
        public double educacionArteCultura { get { return peducacionArteCultura; } set { peducacionArteCultura = value; } }
        public double alimentacion { get { return palimentacion; } set { palimentacion = value; } }
        public double vestimenta { get { return pvestimenta; } set { pvestimenta = value; } }
        public double turismoNacional { get { return pturismoNacional; } set { pturismoNacional = value; } }
        public double otros { get { return potros; } set { potros = value; } }
        public double totalProyectado { get { return ptotalProyectado; } set { ptotalProyectado = value; } }
        public DateTime fechaProyeccion { get { return pfechaProyeccion; } set { pfechaProyeccion = value; } }
        public bool aceptado { get { return paceptado; } set { paceptado = value; } }
        public DateTime fechaAceptacion { get { return pfechaAceptacion; } set { pfechaAceptacion = value; } }
        public string observacion { get { return pobservacion; } set { pobservacion = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string usr_agr { get { return pusr_agr; } set { pusr_agr = value; } }
        public string usr_cor { get { return pusr_cor; } set { pusr_cor = value; } }
        public DateTime fec_agr { get { return pfec_agr; } set { pfec_agr = value; } }
        public DateTime fec_cor { get { return pfec_cor; } set { pfec_cor = value; } }

        /// <summary>
        /// Builds an empty record, using 1901-01-01 as the no-date value, which is the same value
        /// written for an unaccepted fechaAceptacion.
        /// </summary>
        public RhGastosPersonales()
        {
            DateTime cero = new DateTime(1901, 1, 1);
            pcodempleado = "";
            panio = 0;
            pvivienda = 0;
            psalud = 0;
            peducacionArteCultura = 0;
            palimentacion = 0;
            pvestimenta = 0;
            pturismoNacional = 0;
            potros = 0;
            ptotalProyectado = 0;
            pfechaProyeccion = cero;
            paceptado = false;
            pfechaAceptacion = cero;
            pobservacion = "";
            pcodempresa = 0;
            pusr_agr = "";
            pusr_cor = "";
            pfec_agr = cero;
            pfec_cor = cero;
        }

        /// <summary>
        /// Loads the row that matches all three key parts. When none matches, every field takes the
        /// parameterless constructor's blank values, so a missing row shows up as an empty
        /// codempleado and an anio of 0.
        /// </summary>
        public RhGastosPersonales(string codempleado, int anio, int codempresa)
        {
            DBDatos miData = new DBDatos();
            // Single quotes are doubled so the code stays inside the quoted SQL literal, and a
            // null code becomes an empty string, which matches only rows whose code is empty.
            string sql = codempleado == null ? "" : codempleado.Replace("'", "''");
            // The year column is named año and must be bracketed in SQL, and the row indexer below
            // reads it by that same name.
            DataRow fila = miData.RegistroTabla(
                "SELECT codempleado,[año],vivienda,salud,educacionArteCultura,alimentacion," +
                "vestimenta,turismoNacional,otros,totalProyectado,fechaProyeccion,aceptado," +
                "fechaAceptacion,observacion,codempresa,usr_agr,usr_cor,fec_agr,fec_cor " +
                "FROM RhGastosPersonales " +
                "WHERE codempleado='" + sql + "' AND [año]=" + anio + " AND codempresa=" + codempresa);
            if (fila != null)
            {
                pcodempleado            = fila["codempleado"].ToString();
                panio                   = Convert.ToInt32(fila["año"]);
                // Numeric, date and flag columns must hold values, because Convert throws
                // InvalidCastException on DBNull; the text columns read with ToString turn DBNull
                // into an empty string instead.
                pvivienda               = Convert.ToDouble(fila["vivienda"]);
                psalud                  = Convert.ToDouble(fila["salud"]);
                peducacionArteCultura   = Convert.ToDouble(fila["educacionArteCultura"]);
                palimentacion           = Convert.ToDouble(fila["alimentacion"]);
                pvestimenta             = Convert.ToDouble(fila["vestimenta"]);
                pturismoNacional        = Convert.ToDouble(fila["turismoNacional"]);
                potros                  = Convert.ToDouble(fila["otros"]);
                ptotalProyectado        = Convert.ToDouble(fila["totalProyectado"]);
                pfechaProyeccion        = Convert.ToDateTime(fila["fechaProyeccion"]);
                paceptado               = Convert.ToBoolean(fila["aceptado"]);
                pfechaAceptacion        = Convert.ToDateTime(fila["fechaAceptacion"]);
                pobservacion            = fila["observacion"].ToString();
                pcodempresa             = Convert.ToInt32(fila["codempresa"]);
                pusr_agr                = fila["usr_agr"].ToString();
                pusr_cor                = fila["usr_cor"].ToString();
                pfec_agr                = Convert.ToDateTime(fila["fec_agr"]);
                pfec_cor                = Convert.ToDateTime(fila["fec_cor"]);
                // Returning here skips the blank-value block below, which applies only when no row
                // matched.
                return;
            }
            // Reached only when no row matched; these assignments mirror the parameterless
            // constructor and have to be kept in step with it.
            DateTime cero = new DateTime(1901, 1, 1);
            pcodempleado = "";
            panio = 0;
            pvivienda = 0;
            psalud = 0;
            peducacionArteCultura = 0;
            palimentacion = 0;
            pvestimenta = 0;
            pturismoNacional = 0;
            potros = 0;
            ptotalProyectado = 0;
            pfechaProyeccion = cero;
            paceptado = false;
            pfechaAceptacion = cero;
            pobservacion = "";
            pcodempresa = 0;
            pusr_agr = "";
            pusr_cor = "";
            pfec_agr = cero;
            pfec_cor = cero;
        }

        /// <summary>True si ya existe un registro de gastos para el empleado/año.</summary>
        public bool ExisteReg(string codempleado, int anio, int codempresa)
        {
            // Reads only its arguments, not the instance fields, so a blank instance and a loaded
            // one give the same answer.
            DBDatos miData = new DBDatos();
            string sql = codempleado == null ? "" : codempleado.Replace("'", "''");
            // COUNT(*) without GROUP BY yields exactly one row even when nothing matches, so cant
            // is never null here.
            DataRow cant = miData.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhGastosPersonales " +
                "WHERE codempleado='" + sql + "' AND [año]=" + anio + " AND codempresa=" + codempresa);
            return Convert.ToInt32(cant["cantreg"]) > 0;
        }

        /// <summary>Historial de gastos por empleado.</summary>
        public DataTable ObtenerPorEmpleado(string codempleado, int codempresa)
        {
            DBDatos miData = new DBDatos();
            string sql = codempleado == null ? "" : codempleado.Replace("'", "''");
            // Columns carry display captions with accents and spaces, so code reading this table
            // must use names such as 'F.Proyección' or 'Educación'; rows come newest year first.
            return miData.DatosTabla(
                "SELECT [año] AS 'Año', vivienda AS 'Vivienda', salud AS 'Salud', " +
                "educacionArteCultura AS 'Educación', alimentacion AS 'Alimentación', " +
                "vestimenta AS 'Vestimenta', turismoNacional AS 'Turismo', otros AS 'Otros', " +
                "totalProyectado AS 'Total', fechaProyeccion AS 'F.Proyección', aceptado AS 'Aceptado' " +
                "FROM RhGastosPersonales WHERE codempleado='" + sql + "' AND codempresa=" + codempresa +
                " ORDER BY [año] DESC");
        }

        /// <summary>Todos los registros de un año para el reporte de gastos proyectados.</summary>
        public DataTable ObtenerPorAnio(int anio, int codempresa)
        {
            DBDatos miData = new DBDatos();
            // The join matches on both codempleado and codempresa, so an employee code reused in
            // another company does not join across companies. The LEFT JOIN keeps expense rows
            // with no matching employee; under SQL Server's default settings their concatenated
            // empleado comes out NULL, and such rows sort first.
            return miData.DatosTabla(
                "SELECT gp.codempleado, e.nombres + ' ' + e.apellidos AS empleado, " +
                "gp.[año], gp.vivienda, gp.salud, gp.educacionArteCultura, gp.alimentacion, " +
                "gp.vestimenta, gp.turismoNacional, gp.otros, gp.totalProyectado, gp.aceptado " +
                "FROM RhGastosPersonales gp " +
                "LEFT JOIN RhEmpleado e ON e.codempleado=gp.codempleado AND e.codempresa=gp.codempresa " +
                "WHERE gp.[año]=" + anio + " AND gp.codempresa=" + codempresa +
                " ORDER BY e.apellidos, e.nombres");
        }

        /// <summary>Recalcula el total proyectado sumando los siete rubros.</summary>
        public void RecalcularTotal()
        {
            // Adds the seven categories with no rounding or caps. For example, vivienda 3000 +
            // salud 1500 + educacionArteCultura 800 + alimentacion 2500 + vestimenta 600 +
            // turismoNacional 0 + otros 100 gives 8500.
            ptotalProyectado = pvivienda + psalud + peducacionArteCultura + palimentacion +
                               pvestimenta + pturismoNacional + potros;
        }

        /// <summary>
        /// Inserts the current fields as a new row without first checking the key; ExisteReg is the
        /// method that tells whether this employee, year and company already has a row.
        /// </summary>
        public void Agregar()
        {
            DBDatos miData = new DBDatos();
            // Must run before the SQL below is built, because ptotalProyectado is read into the
            // statement.
            RecalcularTotal();
            string codEmp = pcodempleado == null ? "" : pcodempleado.Replace("'", "''");
            string obs    = pobservacion == null ? "" : pobservacion.Replace("'", "''");
            string usrAgr = pusr_agr == null ? "" : pusr_agr.Replace("'", "''");
            // An unaccepted record always stores 1901-01-01, whatever fechaAceptacion holds.
            string fechaAcep = paceptado ? "'" + pfechaAceptacion.ToString("yyyy-MM-dd") + "'" : "'1901-01-01'";
            // Doubles are formatted with the current culture and any comma is turned into a dot,
            // so 1234,5 under a comma-decimal culture is sent as 1234.5. Default double formatting
            // uses no grouping separator, so the only possible comma is the decimal one.
            string sql =
                "INSERT INTO RhGastosPersonales " +
                "(codempleado,[año],vivienda,salud,educacionArteCultura,alimentacion," +
                "vestimenta,turismoNacional,otros,totalProyectado,fechaProyeccion," +
                "aceptado,fechaAceptacion,observacion,codempresa,usr_agr,usr_cor,fec_agr,fec_cor) " +
                "VALUES ('" + codEmp + "'," + panio +
                "," + pvivienda.ToString().Replace(",", ".") +
                "," + psalud.ToString().Replace(",", ".") +
                "," + peducacionArteCultura.ToString().Replace(",", ".") +
                "," + palimentacion.ToString().Replace(",", ".") +
                "," + pvestimenta.ToString().Replace(",", ".") +
                "," + pturismoNacional.ToString().Replace(",", ".") +
                "," + potros.ToString().Replace(",", ".") +
                "," + ptotalProyectado.ToString().Replace(",", ".") +
                ",'" + pfechaProyeccion.ToString("yyyy-MM-dd") + "'" +
                "," + (paceptado ? 1 : 0) +
                "," + fechaAcep +
                ",'" + obs + "'" +
                "," + pcodempresa +
                ",'" + usrAgr + "','" + usrAgr + "',getdate(),getdate())";
            miData.ActualizarTabla(sql);
        }

        /// <summary>
        /// Updates the row selected by codempleado, año and codempresa. Those three fields appear
        /// only in the WHERE clause, so changing them on the instance points the update at another
        /// row rather than renaming the key; an UPDATE that matches no row changes nothing.
        /// </summary>
        public void Modificar()
        {
            DBDatos miData = new DBDatos();
            RecalcularTotal();
            string codEmp     = pcodempleado == null ? "" : pcodempleado.Replace("'", "''");
            string obs        = pobservacion == null ? "" : pobservacion.Replace("'", "''");
            // usr_agr and fec_agr are left untouched; only the correction user and fec_cor change.
            string usrCor     = pusr_cor == null ? "" : pusr_cor.Replace("'", "''");
            string fechaAcep  = paceptado ? "'" + pfechaAceptacion.ToString("yyyy-MM-dd") + "'" : "'1901-01-01'";
            string sql =
                "UPDATE RhGastosPersonales SET " +
                "vivienda="              + pvivienda.ToString().Replace(",", ".") +
                ",salud="                + psalud.ToString().Replace(",", ".") +
                ",educacionArteCultura=" + peducacionArteCultura.ToString().Replace(",", ".") +
                ",alimentacion="         + palimentacion.ToString().Replace(",", ".") +
                ",vestimenta="           + pvestimenta.ToString().Replace(",", ".") +
                ",turismoNacional="      + pturismoNacional.ToString().Replace(",", ".") +
                ",otros="                + potros.ToString().Replace(",", ".") +
                ",totalProyectado="      + ptotalProyectado.ToString().Replace(",", ".") +
                ",fechaProyeccion='"     + pfechaProyeccion.ToString("yyyy-MM-dd") + "'" +
                ",aceptado="             + (paceptado ? 1 : 0) +
                ",fechaAceptacion="      + fechaAcep +
                ",observacion='"         + obs + "'" +
                ",usr_cor='"             + usrCor + "',fec_cor=getdate()" +
                " WHERE codempleado='"   + codEmp + "' AND [año]=" + panio +
                " AND codempresa="        + pcodempresa;
            miData.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes by its arguments, not by the instance fields, and a key that is not present
        /// deletes nothing.
        /// </summary>
        public void Eliminar(string codempleado, int anio, int codempresa)
        {
            DBDatos miData = new DBDatos();
            string sql = codempleado == null ? "" : codempleado.Replace("'", "''");
            string q = "DELETE RhGastosPersonales WHERE codempleado='" + sql + "' AND [año]=" + anio +
                       " AND codempresa=" + codempresa;
            miData.ActualizarTabla(q);
        }
    }
}
