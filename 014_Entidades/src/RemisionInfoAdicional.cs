/*
 * Keeps named extra text values attached to a codremision, one row per codremision, codempresa and
 * nombre in RemisionInfoAdicional. Single-row reads and all writes use SQL text sent through
 * DBDatos with apostrophes doubled, while ObtenerTodos calls a stored procedure with typed
 * parameters. Modificar takes the old key as arguments, so the key columns themselves can be
 * changed.
 */
using System;
using System.Data;
using DBAccess;
using System.Data.SqlClient;

namespace Entidades
{
    public class RemisionInfoAdicional
    {
        // Propiedades privadas
        private int pcodremision;
        private int pcodempresa;
        private string pnombre;
        private string pcampoAdicional;

        // Propiedades públicas
        public int codremision
        {
            get { return pcodremision; }
            set { pcodremision = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }

        public string campoAdicional
        {
            get { return pcampoAdicional; }
            set { pcampoAdicional = value; }
        }

        // Constructor por defecto
        public RemisionInfoAdicional()
        {
            // Agregar and Modificar call Replace on pnombre and pcampoAdicional without a null
            // check, so these must not be null; starting them empty keeps a new object writable.
            pcodremision = 0;
            pcodempresa = 0;
            pnombre = String.Empty;
            pcampoAdicional = String.Empty;
        }

        // Constructor con parámetros
        public RemisionInfoAdicional(int codremision, int codempresa, string nombre)
        {
            DBDatos datos = new DBDatos();
            // nombre must not be null. When no row matches, every field is reset to 0 or empty, so
            // codremision 0 signals a miss.
            string sql = $"SELECT codremision,codempresa,nombre,campoAdicional FROM RemisionInfoAdicional WHERE codremision={codremision} AND codempresa={codempresa} AND nombre='{nombre.Replace("'", "''")}'";
            DataRow dr = datos.RegistroTabla(sql);

            if (dr != null)
            {
                this.pcodremision = Convert.ToInt32(dr["codremision"]);
                this.pcodempresa = Convert.ToInt32(dr["codempresa"]);
                this.pnombre = dr["nombre"].ToString();
                this.pcampoAdicional = dr["campoAdicional"].ToString();
            }
            else
            {
                pcodremision = 0;
                pcodempresa = 0;
                pnombre = String.Empty;
                pcampoAdicional = String.Empty;
            }
        }

        public DataTable ObtenerTodos(int codremision, int codempresa)
        {
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codremision", codremision),
                new SqlParameter("@codempresa", codempresa)
            };
            // Both values go as SqlParameter objects rather than as SQL text, so no quoting is
            // needed here.
            return db.EjecutarSPTabla("dbo.spRemisionInfoAdicional_ObtenerTodos", parametros);
        }

        public bool ExisteReg(int codremision, int codempresa, string nombre)
        {
            DBDatos datos = new DBDatos();
            // COUNT(*) gives one row even with no match, so dr is used without a null check; true
            // means at least one row has this key.
            string sql = $"SELECT ISNULL(COUNT(*),0) AS cantreg FROM RemisionInfoAdicional WHERE codremision={codremision} AND codempresa={codempresa} AND nombre='{nombre.Replace("'", "''")}'";
            DataRow dr = datos.RegistroTabla(sql);
            return Convert.ToInt32(dr["cantreg"]) > 0;
        }

        // Método para agregar un registro a la base de datos
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            string sql = $"INSERT INTO RemisionInfoAdicional (codremision,codempresa,nombre,campoAdicional) VALUES ({pcodremision},{pcodempresa},'{pnombre.Replace("'", "''")}','{pcampoAdicional.Replace("'", "''")}')";
            datos.ActualizarTabla(sql);
        }

        // Método para modificar un registro en la base de datos
        public void Modificar(int codremisionOriginal, int codempresaOriginal, string nombreOriginal)
        {
            DBDatos datos = new DBDatos();
            // Sets all four columns, key included, on the row found by the original key. For
            // example, renaming nombre from A to B passes A as nombreOriginal and B in the nombre
            // field.
            string sql = $"UPDATE RemisionInfoAdicional SET codremision={pcodremision},codempresa={pcodempresa},nombre='{pnombre.Replace("'", "''")}',campoAdicional='{pcampoAdicional.Replace("'", "''")}' WHERE codremision={codremisionOriginal} AND codempresa={codempresaOriginal} AND nombre='{nombreOriginal.Replace("'", "''")}'";
            datos.ActualizarTabla(sql);
        }

        // Método para eliminar un registro de la base de datos
        public void Eliminar(int codremision, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Removes every named value of the codremision and company, not just one nombre; the
            // instance fields are not used.
            string sql = $"DELETE RemisionInfoAdicional WHERE codremision={codremision} AND codempresa={codempresa} ";
            datos.ActualizarTabla(sql);
        }
    }
}
