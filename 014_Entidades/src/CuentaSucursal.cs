/*
 * Keeps up to three account codes per company and branch (codsucursal) in dbo.CuentaSucursal: an
 * income account and two more. Setters trim all values and uppercase the branch code. Writes pass
 * the accounts through S, so blank ones are stored as SQL NULL rather than ''. ObtenerTodosCuentas
 * returns a grid-ready view with branch and account names, and Upsert picks Actualizar or Agregar
 * by calling Existe first.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class CuentaSucursal
    {
        private string pcodsucursal;
        private string pcodcuentaIngreso;
        private string pcodcuenta2;
        private string pcodcuenta3;
        private int pcodempresa;

        public string codsucursal { get => pcodsucursal; set => pcodsucursal = (value ?? "").Trim().ToUpper(); }
        public string codcuentaIngreso { get => pcodcuentaIngreso; set => pcodcuentaIngreso = (value ?? "").Trim(); }
        public string codcuenta2 { get => pcodcuenta2; set => pcodcuenta2 = (value ?? "").Trim(); }
        public string codcuenta3 { get => pcodcuenta3; set => pcodcuenta3 = (value ?? "").Trim(); }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }

        private static string Q(string s) { return (s ?? "").Replace("'", "''"); }
        /// <summary>
        /// Formats an optional value: after trimming, a null or empty string yields the bare
        /// keyword NULL and anything else a quoted literal. S("  ") gives NULL and S("1105") gives
        /// '1105'.
        /// </summary>
        private static string S(string s) // string o NULL
        {
            var x = (s ?? "").Trim();
            return x.Length == 0 ? "NULL" : ("'" + Q(x) + "'");
        }

        // ---------- Consultas ----------
        public DataTable ObtenerTodos(int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT codsucursal,codcuentaIngreso,codcuenta2,codcuenta3,codempresa " +
                "FROM dbo.CuentaSucursal " +
                "WHERE codempresa=" + codempresa + " " +
                "ORDER BY codsucursal";
            return db.DatosTabla(sql);
        }

        /// <summary>
        /// For each row, returns the branch name from sucursal, or 'Sin Sucursal' when the code has
        /// no match. Then, for each of the three account codes, it returns a constant '...' column
        /// (boton1 to boton3), the code, and its name from dbo.FNombrecuenta called with that code
        /// and the company.
        /// </summary>
        public DataTable ObtenerTodosCuentas(int codempresa)
        {
            var db = new DBDatos();
            string sql =
                " SELECT codsucursal,isnull((select sucursal from sucursal where codempresa=cs.codempresa and codsucursal=cs.codsucursal),'Sin Sucursal') as sucursal, 'boton1'='...',codcuentaIngreso,dbo.FNombrecuenta(cs.codcuentaIngreso, cs.codempresa) as cuentaingreso, 'boton2'='...',cs.codcuenta2,dbo.FNombrecuenta(cs.codcuenta2, cs.codempresa) as cuenta2, 'boton3'='...',cs.codcuenta3,dbo.FNombrecuenta(cs.codcuenta3, cs.codempresa) as cuenta3  FROM dbo.CuentaSucursal cs" +
                " WHERE cs.codempresa =" + codempresa + " " +
                "ORDER BY codsucursal";
            return db.DatosTabla(sql);
        }

        public DataTable ObtenerPorSucursal(string codsucursal, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT codsucursal,codcuentaIngreso,codcuenta2,codcuenta3,codempresa " +
                "FROM dbo.CuentaSucursal " +
                "WHERE codempresa=" + codempresa + " AND codsucursal='" + Q((codsucursal ?? "").Trim().ToUpper()) + "'";
            return db.DatosTabla(sql);
        }

        public bool Existe(string codsucursal, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT TOP 1 1 " +
                "FROM dbo.CuentaSucursal " +
                "WHERE codempresa=" + codempresa + " AND codsucursal='" + Q((codsucursal ?? "").Trim().ToUpper()) + "'";
            var dt = db.DatosTabla(sql);
            return dt != null && dt.Rows.Count > 0;
        }

        // ---------- Acciones ----------
        public void Agregar()
        {
            var db = new DBDatos();
            // The branch code goes through Q rather than S, so a blank branch is saved as '' while
            // blank accounts become NULL.
            string sql =
                "INSERT INTO dbo.CuentaSucursal(codsucursal,codcuentaIngreso,codcuenta2,codcuenta3,codempresa) " +
                "VALUES('" + Q(pcodsucursal) + "'," + S(pcodcuentaIngreso) + "," + S(pcodcuenta2) + "," + S(pcodcuenta3) + "," + pcodempresa + ")";
            db.ActualizarTabla(sql);
        }

        public void Actualizar()
        {
            var db = new DBDatos();
            // All three accounts are written together, so clearing a property and then calling
            // this writes NULL over the stored code.
            string sql =
                "UPDATE dbo.CuentaSucursal SET " +
                "codcuentaIngreso=" + S(pcodcuentaIngreso) + ", " +
                "codcuenta2="       + S(pcodcuenta2)       + ", " +
                "codcuenta3="       + S(pcodcuenta3)       + " " +
                "WHERE codempresa=" + pcodempresa + " AND codsucursal='" + Q(pcodsucursal) + "'";
            db.ActualizarTabla(sql);
        }

        public void Upsert()
        {
            // Uses the normalized field values, so a branch entered as " b01 " is looked up and
            // saved as B01.
            if (Existe(pcodsucursal, pcodempresa)) Actualizar();
            else Agregar();
        }

        public void Eliminar(string codsucursal, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "DELETE FROM dbo.CuentaSucursal " +
                "WHERE codempresa=" + codempresa + " AND codsucursal='" + Q((codsucursal ?? "").Trim().ToUpper()) + "'";
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Removes every branch row of the company in one statement.
        /// </summary>
        public void EliminarTodos(int codempresa)
        {
            var db = new DBDatos();
            string sql = "DELETE FROM dbo.CuentaSucursal WHERE codempresa=" + codempresa;
            db.ActualizarTabla(sql);
        }
    }
}
