/*
 * Reads and writes rows of dbo.RhPagoAux by building SQL text and passing it to DBDatos. Each row
 * holds an amount for one employee, company, month, year and codmovimiento. An instance carries
 * one row: callers set the properties, then call Agregar, Actualizar or Upsert, which read the
 * private fields. The read and delete methods ignore instance state and take their filters as
 * arguments, so they can run on a fresh object. Every statement is limited to one codempresa.
 */
using System;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    public class RhPagoAux
    {
        /// <summary>
        /// Together with pcodempresa, pmes, pano and pcodmovimiento, this forms the key that
        /// Existe, Actualizar and the deletes match on.
        /// </summary>
        private string pcodempleado;
        private decimal pvalor;
        private int pcodempresa;
        private int pmes;
        private int pano;
        private DateTime pfechapago;
        private int pcodmovimiento;

        /// <summary>
        /// Null becomes an empty string and spaces are trimmed, so the stored key matches the
        /// trimmed value the lookup methods build from their own arguments.
        /// </summary>
        public string codempleado { get { return pcodempleado; } set { pcodempleado = (value ?? "").Trim(); } }
        public decimal valor { get { return pvalor; } set { pvalor = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public int mes { get { return pmes; } set { pmes = value; } }
        public int año { get { return pano; } set { pano = value; } }
        /// <summary>
        /// Only the date part is kept, so a time of day set by the caller never reaches the INSERT
        /// or UPDATE.
        /// </summary>
        public DateTime fechapago { get { return pfechapago; } set { pfechapago = value.Date; } }
        public int codmovimiento { get { return pcodmovimiento; } set { pcodmovimiento = value; } }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: a'b becomes
        /// a''b. Null yields an empty string.
        /// </summary>
        private static string Q(string s) { return (s ?? "").Replace("'", "''"); }
        /// <summary>
        /// Invariant culture keeps the decimal separator a dot whatever the machine's culture; 12.5
        /// becomes 12.50 and 3.456 becomes 3.46.
        /// </summary>
        private static string N(decimal d) { return d.ToString("0.00", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Date-only literal; any time part is not written.
        /// </summary>
        private static string D(DateTime dt) { return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }

        public DataTable ObtenerTodos(int codempresa)
        {
            var db = new DBDatos();
            // Newest period first: year and month descending, then employee code within a period.
            string sql =
                "SELECT codempleado,valor,codempresa,mes,año,fechapago,codmovimiento " +
                "FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " ORDER BY año DESC, mes DESC, codempleado";
            return db.DatosTabla(sql);
        }

        public DataTable ObtenerPorEmpleadoPeriodo(string codempleado, int mes, int año, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT codempleado,valor,codempresa,mes,año,fechapago,codmovimiento " +
                "FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " AND codempleado='" + Q((codempleado ?? "").Trim()) + "' AND mes=" + mes + " AND año=" + año +
                " ORDER BY codmovimiento";
            return db.DatosTabla(sql);
        }

        public DataTable ObtenerPorMovimiento(int codmovimiento, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT codempleado,valor,codempresa,mes,año,fechapago,codmovimiento " +
                "FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " AND codmovimiento=" + codmovimiento;
            return db.DatosTabla(sql);
        }

        public DataTable ObtenerPorRangoFecha(DateTime desde, DateTime hasta, int codempresa)
        {
            var db = new DBDatos();
            // BETWEEN includes both ends and both bounds are cut to their date, so a row written
            // through fechapago with the date hasta matches. If desde is after hasta, no rows come
            // back.
            string sql =
                "SELECT codempleado,valor,codempresa,mes,año,fechapago,codmovimiento " +
                "FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " AND fechapago BETWEEN '" + D(desde.Date) + "' AND '" + D(hasta.Date) + "'" +
                " ORDER BY fechapago, codempleado";
            return db.DatosTabla(sql);
        }

        public bool Existe(string codempleado, int mes, int año, int codmovimiento, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT TOP 1 1 FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " AND codempleado='" + Q((codempleado ?? "").Trim()) + "' AND mes=" + mes + " AND año=" + año +
                " AND codmovimiento=" + codmovimiento;
            // TOP 1 yields at most one row; a null table counts as not found.
            DataTable dt = db.DatosTabla(sql);
            return dt != null && dt.Rows.Count > 0;
        }

        public void Agregar()
        {
            var db = new DBDatos();
            string sql =
                "INSERT INTO dbo.RhPagoAux(codempleado,valor,codempresa,mes,año,fechapago,codmovimiento) " +
                "VALUES('" + Q(pcodempleado) + "'," + N(pvalor) + "," + pcodempresa + "," + pmes + "," + pano + ",'" + D(pfechapago) + "'," + pcodmovimiento + ")";
            db.ActualizarTabla(sql);
        }

        public void Actualizar()
        {
            var db = new DBDatos();
            // Only valor and fechapago change; the five key fields pick the row, so if none
            // matches nothing is updated. Moving an amount to another key takes a delete and an
            // add.
            string sql =
                "UPDATE dbo.RhPagoAux SET valor=" + N(pvalor) + ", fechapago='" + D(pfechapago) + "'" +
                " WHERE codempresa=" + pcodempresa + " AND codempleado='" + Q(pcodempleado) + "' AND mes=" + pmes + " AND año=" + pano +
                " AND codmovimiento=" + pcodmovimiento;
            db.ActualizarTabla(sql);
        }

        public void Upsert()
        {
            // Existe gets the instance fields, so the check and the write use the same key; they
            // run as two separate statements.
            if (Existe(pcodempleado, pmes, pano, pcodmovimiento, pcodempresa)) Actualizar();
            else Agregar();
        }

        public void Eliminar(string codempleado, int mes, int año, int codmovimiento, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "DELETE FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " AND codempleado='" + Q((codempleado ?? "").Trim()) + "' AND mes=" + mes + " AND año=" + año +
                " AND codmovimiento=" + codmovimiento;
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Removes that codmovimiento for every employee and period of the company.
        /// </summary>
        public void EliminarPorMovimiento(int codmovimiento, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "DELETE FROM dbo.RhPagoAux WHERE codempresa=" + codempresa +
                " AND codmovimiento=" + codmovimiento;
            db.ActualizarTabla(sql);
        }

        public void EliminarTodos(int codempresa)
        {
            var db = new DBDatos();
            // Removes every row of the company.
            string sql = "DELETE FROM dbo.RhPagoAux WHERE codempresa=" + codempresa;
            db.ActualizarTabla(sql);
        }
    }
}
