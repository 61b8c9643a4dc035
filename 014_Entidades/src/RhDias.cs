/*
 * Keeps a per-company list of dated entries in RhDias, each with a dia text, a fecha and a year
 * number stored in the [año] column. The loading constructor, ExisteReg, Modificar and Eliminar
 * match fecha as text that includes hours, minutes and seconds, so the time part of a DateTime
 * must equal the stored one. New rows go through the dbo.spRhDias_Insert procedure, while updates
 * and deletes use direct SQL. The listing methods return a company's rows all at once, by year or
 * by search text.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// The year sits in its own field and is never derived from fecha here, so callers set both.
    /// </summary>
    public class RhDias
    {
        #region "Campos"
        private string pDia;
        private DateTime pFecha;
        private int pCodempresa;
        private int pAnio;
        #endregion

        #region "Propiedades"
        public string dia
        {
            get { return pDia; }
            set { pDia = value; }
        }
        public DateTime fecha
        {
            get { return pFecha; }
            set { pFecha = value; }
        }
        public int codempresa
        {
            get { return pCodempresa; }
            set { pCodempresa = value; }
        }
        public int anio
        {
            get { return pAnio; }
            set { pAnio = value; }
        }
        #endregion

        #region "Constructores"
        public RhDias()
        {
            pDia = "";
            // Placeholder date for an unset record.
            pFecha = Convert.ToDateTime("1901-01-01");
            pCodempresa = 0;
            pAnio = 0;
        }

        /// <summary>
        /// Loads the entry with this exact date and time in the company. If none matches, dia stays
        /// empty and codempresa and anio are 0, which callers can test for not found.
        /// </summary>
        public RhDias(DateTime fecha, int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT dia,fecha,codempresa,[año] FROM RhDias " +
                          "WHERE fecha='" + fecha.ToString("yyyy-MM-dd HH:mm:ss") + "' " +
                          "AND codempresa=" + codempresa.ToString();

            DataRow myRegistro = obj.RegistroTabla(sSQL);
            if (myRegistro != null)
            {
                pDia = myRegistro["dia"].ToString();
                pFecha = Convert.ToDateTime(myRegistro["fecha"]);
                pCodempresa = Convert.ToInt32(myRegistro["codempresa"]);
                // The column is named año, so the lookup uses that spelling while the property is
                // anio.
                pAnio = Convert.ToInt32(myRegistro["año"]);
            }
            else
            {
                pDia = "";
                pFecha = Convert.ToDateTime("2000-01-01");
                pCodempresa = 0;
                pAnio = 0;
            }
        }
        #endregion

        #region "Métodos"
        /// <summary>
        /// Counts every entry of the company; the count is 0 when it has none.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhDias " +
                          "WHERE codempresa=" + codempresa.ToString();
            DataRow reg = obj.RegistroTabla(sSQL);
            return Convert.ToInt32(reg["cantreg"]);
        }

        public bool ExisteReg(DateTime fecha, int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhDias " +
                          "WHERE fecha='" + fecha.ToString("yyyy-MM-dd HH:mm:ss") + "' " +
                          "AND codempresa=" + codempresa.ToString();
            DataRow reg = obj.RegistroTabla(sSQL);
            return (Convert.ToInt32(reg["cantreg"]) > 0);
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos obj = new DBDatos();
            // Headers come back as Dia, Fecha and Año, newest first, without codempresa.
            string sSQL = "SELECT Dia,Fecha,[Año] FROM RhDias " +
                          "WHERE codempresa=" + codempresa.ToString()+ " ORDER BY fecha DESC";
            return obj.DatosTabla(sSQL);
        }

        /// <summary>
        /// Filters on the stored [año] column, not on the year of fecha, and sorts oldest first.
        /// </summary>
        public DataTable ObtenerPorAnio(int anio, int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT dia,fecha,codempresa,[año] FROM RhDias " +
                          "WHERE codempresa=" + codempresa.ToString() + " AND [año]=" + anio.ToString() +
                          " ORDER BY fecha ASC";
            return obj.DatosTabla(sSQL);
        }

        /// <summary>
        /// Keeps the company's rows where criterio appears anywhere in dia, in fecha written as
        /// style 120 text (year-month-day hours:minutes:seconds), or in the year as text. A
        /// four-digit year matches through both fecha and año. A null or empty criterio turns every
        /// pattern into %%, which matches any row whose three columns are not all NULL.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT dia,fecha,codempresa,[año] FROM RhDias " +
                          "WHERE codempresa=" + codempresa.ToString() + " AND " +
                          "(dia LIKE '%" + (criterio ?? "").Replace("'", "''") + "%' " +
                          "OR CONVERT(varchar(19), fecha, 120) LIKE '%" + (criterio ?? "").Replace("'", "''") + "%' " +
                          "OR CONVERT(varchar(4), [año]) LIKE '%" + (criterio ?? "").Replace("'", "''") + "%') " +
                          "ORDER BY fecha DESC";
            return obj.DatosTabla(sSQL);
        }

        /// <summary>
        /// Passes the four properties to the stored procedure by parameter name, with fecha
        /// including its time of day.
        /// </summary>
        public void Agregar()
        {
            DBDatos obj = new DBDatos();
            string sSQL = "EXEC dbo.spRhDias_Insert " +
                          "@dia='" + (dia ?? "").Replace("'", "''") + "'," +
                          "@fecha='" + fecha.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                          "@codempresa=" + codempresa.ToString() + "," +
                          "@anio=" + anio.ToString();
            obj.ActualizarTabla(sSQL);
        }

        /// <summary>
        /// fechaKey and codempresaKey find the row as it is stored now, while the properties hold
        /// the new values, so an entry's date and company can themselves be changed. After the call
        /// the row is found by the new fecha.
        /// </summary>
        public void Modificar(DateTime fechaKey, int codempresaKey)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "UPDATE RhDias SET " +
                          "dia='" + (dia ?? "").Replace("'", "''") + "'," +
                          "fecha='" + fecha.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                          "codempresa=" + codempresa.ToString() + "," +
                          "[año]=" + anio.ToString() + " " +
                          "WHERE fecha='" + fechaKey.ToString("yyyy-MM-dd HH:mm:ss") + "' " +
                          "AND codempresa=" + codempresaKey.ToString();
            obj.ActualizarTabla(sSQL);
        }

        /// <summary>
        /// Deletes only the entry whose stored fecha equals this date and time in the company.
        /// </summary>
        public void Eliminar(DateTime fecha, int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "DELETE RhDias WHERE fecha='" + fecha.ToString("yyyy-MM-dd HH:mm:ss") + "' " +
                          "AND codempresa=" + codempresa.ToString();
            obj.ActualizarTabla(sSQL);
        }
        #endregion
    }
}
