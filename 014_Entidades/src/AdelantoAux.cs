/*
 * Reads and writes rows of the AdelantoAux table, identified by codadelanto together with
 * codempresa. The keyed constructor loads one row into the private fields, and ObtenerTodos and
 * ObtenerUnAdelanto return DataTables. Agregar and Modificar write the current fields back, the
 * first through dbo.spAdelantoAux_Insert and the second through a direct UPDATE. SiguienteCodigo
 * and ExisteReg let a caller choose a new code and check an existing one before inserting. Each
 * method creates its own DBDatos.
 */
using System;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    public class AdelantoAux
    {
        private int pcodadelanto;
        private string pcodproveedor;
        private decimal pvalor;
        private string pguia;
        private int pcodempresa;
        private int pregistro;

        public int codadelanto
        {
            get { return pcodadelanto; }
            set { pcodadelanto = value; }
        }

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        public decimal valor
        {
            get { return pvalor; }
            set { pvalor = value; }
        }

        public string guia
        {
            get { return pguia; }
            set { pguia = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        /// <summary>
        /// Starts from empty strings rather than null, so Agregar and Modificar can call Replace on
        /// codproveedor and guia without loading a row first.
        /// </summary>
        public AdelantoAux()
        {
            pcodadelanto = 0;
            pcodproveedor = string.Empty;
            pvalor = 0;
            pguia = string.Empty;
            pcodempresa = 0;
            pregistro = 0;
        }

        /// <summary>
        /// If no row matches both key parts, the fields are reset to the same defaults as the
        /// parameterless constructor.
        /// </summary>
        public AdelantoAux(int codadelanto, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "SELECT codadelanto,codproveedor,valor,guia,codempresa,registro " +
                "FROM AdelantoAux " +
                "WHERE codadelanto=" + codadelanto +
                " AND codempresa=" + codempresa;

            DataRow registro = conexion.RegistroTabla(sql);

            if (registro != null)
            {
                pcodadelanto = Convert.ToInt32(registro["codadelanto"]);
                pcodproveedor = registro["codproveedor"].ToString();
                // The column values are converted directly; a NULL in valor, codadelanto,
                // codempresa or registro makes these conversions throw, because DBNull does not
                // convert to a number.
                pvalor = Convert.ToDecimal(registro["valor"]);
                pguia = registro["guia"].ToString();
                pcodempresa = Convert.ToInt32(registro["codempresa"]);
                pregistro = Convert.ToInt32(registro["registro"]);
            }
            else
            {
                pcodadelanto = 0;
                pcodproveedor = string.Empty;
                pvalor = 0;
                pguia = string.Empty;
                pcodempresa = 0;
                pregistro = 0;
            }
        }

        /// <summary>
        /// The provider filter is added only when codproveedor has non-whitespace text. The default
        /// empty string returns every row of the company, highest code first.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa, string codproveedor = "")
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "SELECT codadelanto,codproveedor,valor,guia,codempresa,registro " +
                "FROM AdelantoAux " +
                "WHERE codempresa=" + codempresa;

            if (!string.IsNullOrWhiteSpace(codproveedor))
            {
                sql += " AND codproveedor='" + codproveedor.Replace("'", "''") + "'";
            }

            sql += " ORDER BY codadelanto DESC";

            return conexion.DatosTabla(sql);
        }

        /// <summary>
        /// Passes codadelanto first and codempresa second as positional arguments to
        /// spAdelantoAux_Select, the reverse of this method's own parameter order.
        /// </summary>
        public DataTable ObtenerUnAdelanto(int codempresa, int codadelanto)
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "exec spAdelantoAux_Select " +
                codadelanto + "," +
                codempresa;

            return conexion.DatosTabla(sql);
        }

        /// <summary>
        /// COUNT(*) without GROUP BY yields exactly one row even when nothing matches. The result
        /// is true only for a count above zero.
        /// </summary>
        public bool ExisteReg(int codadelanto, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "SELECT ISNULL(COUNT(*),0) AS cantreg " +
                "FROM AdelantoAux " +
                "WHERE codadelanto=" + codadelanto +
                " AND codempresa=" + codempresa;

            DataRow registro = conexion.RegistroTabla(sql);
            return Convert.ToInt32(registro["cantreg"]) > 0;
        }

        public void Agregar()
        {
            DBDatos conexion = new DBDatos();
            // valor is formatted with the invariant culture so it always has a point as the
            // decimal separator, e.g. 1250.5 rather than 1250,5. Single quotes in the strings are
            // doubled.
            string sql =
                "EXEC dbo.spAdelantoAux_Insert " +
                pcodadelanto + "," +
                "'" + pcodproveedor.Replace("'", "''") + "'," +
                pvalor.ToString(CultureInfo.InvariantCulture) + "," +
                "'" + pguia.Replace("'", "''") + "'," +
                pcodempresa + "," +
                pregistro;

            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// The original key values find the row, while the SET list writes all current fields,
        /// including codadelanto and codempresa. An update can therefore move a row to a new key.
        /// </summary>
        public void Modificar(int codadelantoOriginal, int codempresaOriginal)
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "UPDATE AdelantoAux SET " +
                "codadelanto=" + pcodadelanto + "," +
                "codproveedor='" + pcodproveedor.Replace("'", "''") + "'," +
                "valor=" + pvalor.ToString(CultureInfo.InvariantCulture) + "," +
                "guia='" + pguia.Replace("'", "''") + "'," +
                "codempresa=" + pcodempresa + "," +
                "registro=" + pregistro +
                " WHERE codadelanto=" + codadelantoOriginal +
                " AND codempresa=" + codempresaOriginal;

            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes only the row matching both codadelanto and codempresa.
        /// </summary>
        public void Eliminar(int codadelanto, int codempresa)
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "DELETE AdelantoAux " +
                "WHERE codadelanto=" + codadelanto +
                " AND codempresa=" + codempresa;

            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Returns one above the highest code the company has, or 1 when it has none. For example,
        /// with codes 3 and 7 stored, MAX gives 7 and the result is 8.
        /// </summary>
        public int SiguienteCodigo(int codempresa)
        {
            DBDatos conexion = new DBDatos();
            string sql =
                "SELECT ISNULL(MAX(codadelanto),0) + 1 AS sig " +
                "FROM AdelantoAux " +
                "WHERE codempresa=" + codempresa;

            DataRow registro = conexion.RegistroTabla(sql);
            return Convert.ToInt32(registro["sig"]);
        }
    }
}
