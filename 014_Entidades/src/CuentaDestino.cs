/*
 * Stores one destination account and one origin account per company and country code in
 * dbo.cuentaDestino. Property setters trim the values, uppercase codpais and turn null into "".
 * The query methods apply the same trim and uppercase to their codpais argument, so lookups match
 * what was saved. Upsert chooses between Actualizar and Agregar from the result of Existe, in two
 * separate round trips.
 */
namespace Entidades
{
    using DBAccess;
    using System;
    using System.Data;

    public class CuentaDestino
    {
        private string pcodpais;
        private string pcuentaDestino;
        private string pcuentaOrigen;
        private int pcodempresa;

        public string codpais { get => pcodpais; set => pcodpais = (value ?? "").Trim().ToUpper(); }
        public string cuentaDestino { get => pcuentaDestino; set => pcuentaDestino = (value ?? "").Trim(); }
        public string cuentaOrigen { get => pcuentaOrigen; set => pcuentaOrigen = (value ?? "").Trim(); }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal; O'Neil becomes
        /// O''Neil, and null becomes an empty literal.
        /// </summary>
        private static string Q(string s) { return (s ?? "").Replace("'", "''"); }

        // ---------- Consultas ----------
        public DataTable ObtenerTodos(int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT codpais,cuentaDestino,cuentaOrigen,codempresa " +
                "FROM dbo.cuentaDestino " +
                "WHERE codempresa=" + codempresa + " " +
                "ORDER BY codpais";
            return db.DatosTabla(sql);
        }

        public DataTable ObtenerPorPais(string codpais, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT codpais,cuentaDestino,cuentaOrigen,codempresa " +
                "FROM dbo.cuentaDestino " +
                "WHERE codempresa=" + codempresa + " AND codpais='" + Q((codpais ?? "").Trim().ToUpper()) + "'";
            return db.DatosTabla(sql);
        }

        /// <summary>
        /// SELECT TOP 1 1 returns at most one row, so the answer depends only on whether any row
        /// exists for that country in the company.
        /// </summary>
        public bool Existe(string codpais, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "SELECT TOP 1 1 " +
                "FROM dbo.cuentaDestino " +
                "WHERE codempresa=" + codempresa + " AND codpais='" + Q((codpais ?? "").Trim().ToUpper()) + "'";
            var dt = db.DatosTabla(sql);
            return dt != null && dt.Rows.Count > 0;
        }

        // ---------- Acciones ----------
        public void Agregar()
        {
            var db = new DBDatos();
            // Fields that were never assigned through a property are still null and are stored as
            // ''.
            string sql =
                "INSERT INTO dbo.cuentaDestino(codpais,cuentaDestino,cuentaOrigen,codempresa) " +
                "VALUES('" + Q(pcodpais) + "','" + Q(pcuentaDestino) + "','" + Q(pcuentaOrigen) + "'," + pcodempresa + ")";
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Matches on company and country only, so it rewrites both account columns of every row
        /// with that pair; codpais itself cannot be changed this way.
        /// </summary>
        public void Actualizar()
        {
            var db = new DBDatos();
            string sql =
                "UPDATE dbo.cuentaDestino SET " +
                "cuentaDestino='" + Q(pcuentaDestino) + "', " +
                "cuentaOrigen='" + Q(pcuentaOrigen) + "' " +
                "WHERE codempresa=" + pcodempresa + " AND codpais='" + Q(pcodpais) + "'";
            db.ActualizarTabla(sql);
        }

        public void Upsert()
        {
            if (Existe(pcodpais, pcodempresa)) Actualizar();
            else Agregar();
        }

        public void Eliminar(string codpais, int codempresa)
        {
            var db = new DBDatos();
            string sql =
                "DELETE FROM dbo.cuentaDestino " +
                "WHERE codempresa=" + codempresa + " AND codpais='" + Q((codpais ?? "").Trim().ToUpper()) + "'";
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Removes every country row of the company in one statement.
        /// </summary>
        public void EliminarTodos(int codempresa)
        {
            var db = new DBDatos();
            string sql = "DELETE FROM dbo.cuentaDestino WHERE codempresa=" + codempresa;
            db.ActualizarTabla(sql);
        }
    }
}
