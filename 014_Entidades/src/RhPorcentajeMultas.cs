/*
 * Holds one RhPorcentajeMultas row, a porc_multa and fraccionT pair keyed by codempresa and tipo,
 * and reads or writes it with SQL text run through DBDatos. The second constructor loads a row by
 * key; Agregar, Modificar and ModificarClave then write from the private fields. The counting,
 * listing and delete methods take the key as arguments instead. Their parameters shadow the fields
 * of the same name, so those methods never read or change instance state.
 */
using System;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    public class RhPorcentajeMultas
    {
        private double pPorcMulta;
        private double pFraccionT;
        private int pCodEmpresa;
        private string pTipo;

        public double porc_multa { get { return pPorcMulta; } set { pPorcMulta = value; } }
        public double fraccionT { get { return pFraccionT; } set { pFraccionT = value; } }
        public int codempresa { get { return pCodEmpresa; } set { pCodEmpresa = value; } }
        public string tipo { get { return pTipo; } set { pTipo = value; } }

        public RhPorcentajeMultas()
        {
            pPorcMulta = 0;
            pFraccionT = 0;
            pCodEmpresa = 0;
            pTipo = "";
        }

        /// <summary>
        /// Looks up the first row for (codEmpresa, tipo_). When nothing matches, every field is
        /// reset, including codempresa to 0 rather than the argument, so codempresa and tipo must
        /// be set before Agregar.
        /// </summary>
        public RhPorcentajeMultas(int codEmpresa, string tipo_)
        {
            var db = new DBDatos();
            string tipoEsc = (tipo_ ?? "").Replace("'", "''");
            string sql = "SELECT TOP 1 porc_multa, fraccionT, codempresa, tipo FROM RhPorcentajeMultas WHERE codempresa=" + codEmpresa + " AND tipo='" + tipoEsc + "'";
            DataRow row = db.RegistroTabla(sql);
            if (row != null)
            {
                pPorcMulta = Convert.ToDouble(row["porc_multa"]);
                pFraccionT = Convert.ToDouble(row["fraccionT"]);
                pCodEmpresa = Convert.ToInt32(row["codempresa"]);
                pTipo = row["tipo"].ToString();
            }
            else
            {
                pPorcMulta = 0;
                pFraccionT = 0;
                pCodEmpresa = 0;
                pTipo = "";
            }
        }

        public int CantReg(int pCodEmpresa)
        {
            var db = new DBDatos();
            // COUNT(*) always returns one row, so the indexer below finds a value even for a
            // company with no rows and yields 0.
            DataRow row = db.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhPorcentajeMultas WHERE codempresa=" + pCodEmpresa);
            return Convert.ToInt32(row["cantreg"]);
        }

        /// <summary>
        /// True when at least one row has this key. Agregar makes no such check on its own.
        /// </summary>
        public bool ExisteReg(int pCodEmpresa, string pTipo)
        {
            var db = new DBDatos();
            string t = (pTipo ?? "").Replace("'", "''");
            DataRow row = db.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhPorcentajeMultas WHERE codempresa=" + pCodEmpresa + " AND tipo='" + t + "'");
            return Convert.ToInt32(row["cantreg"]) > 0;
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            var db = new DBDatos();
            string sql = "SELECT codempresa, tipo, porc_multa, fraccionT FROM RhPorcentajeMultas WHERE codempresa=" + pCodEmpresa + " ORDER BY tipo";
            return db.DatosTabla(sql);
        }

        public DataTable ObtenerPorTipo(int pCodEmpresa, string pTipo)
        {
            var db = new DBDatos();
            string t = (pTipo ?? "").Replace("'", "''");
            string sql = "SELECT codempresa, tipo, porc_multa, fraccionT FROM RhPorcentajeMultas WHERE codempresa=" + pCodEmpresa + " AND tipo='" + t + "'";
            return db.DatosTabla(sql);
        }

        public void Agregar()
        {
            var db = new DBDatos();
            string t = (pTipo ?? "").Replace("'", "''");
            // Doubles are written with invariant culture so the separator is a dot: 2.5 is sent as
            // 2.5, not 2,5.
            string sql =
                "INSERT INTO RhPorcentajeMultas (porc_multa, fraccionT, codempresa, tipo) VALUES (" +
                pPorcMulta.ToString(CultureInfo.InvariantCulture) + "," +
                pFraccionT.ToString(CultureInfo.InvariantCulture) + "," +
                pCodEmpresa + ",'" + t + "')";
            db.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            var db = new DBDatos();
            string t = (pTipo ?? "").Replace("'", "''");
            // Updates the two values for the key held in pCodEmpresa and pTipo; tipo itself
            // changes only through ModificarClave.
            string sql =
                "UPDATE RhPorcentajeMultas SET porc_multa=" + pPorcMulta.ToString(CultureInfo.InvariantCulture) +
                ",fraccionT=" + pFraccionT.ToString(CultureInfo.InvariantCulture) +
                " WHERE codempresa=" + pCodEmpresa + " AND tipo='" + t + "'";
            db.ActualizarTabla(sql);
        }

        public void ModificarClave(string tipoNuevo)
        {
            var db = new DBDatos();
            string t = (pTipo ?? "").Replace("'", "''");
            string tn = (tipoNuevo ?? "").Replace("'", "''");
            string sql =
                "UPDATE RhPorcentajeMultas SET tipo='" + tn + "'" +
                " WHERE codempresa=" + pCodEmpresa + " AND tipo='" + t + "'";
            // The in-memory tipo switches only after this call returns, so the object then names
            // the renamed row; if the call throws, pTipo keeps the old key.
            db.ActualizarTabla(sql);
            pTipo = tipoNuevo;
        }

        public void Eliminar(int pCodEmpresa, string pTipo)
        {
            var db = new DBDatos();
            string t = (pTipo ?? "").Replace("'", "''");
            // T-SQL accepts DELETE without FROM; this removes all rows with the given key.
            string sql = "DELETE RhPorcentajeMultas WHERE codempresa=" + pCodEmpresa + " AND tipo='" + t + "'";
            db.ActualizarTabla(sql);
        }
    }
}
