/*
 * Maps one PlanContableListas row, keyed by company, account code and list code, to an object and
 * back through SQL text run by DBDatos. The key constructor loads a row, ObtenerTodos returns a
 * company's rows for one list code as a DataTable, and Agregar, Modificar and Eliminar write the
 * current field values back. Every string placed in a quoted SQL literal has its apostrophes
 * doubled first, so O'Brien is sent as O''Brien, while the integer company code goes in unquoted.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{
    public class PlanContableLista
    {
        // Propiedades privadas
        private int pcodempresa;
        private string pcodcuenta;
        private string pcodlista;
        private string plista;

        // Propiedades públicas
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }

        public string codlista
        {
            get { return pcodlista; }
            set { pcodlista = value; }
        }

        public string lista
        {
            get { return plista; }
            set { plista = value; }
        }

        // Constructor por defecto
        public PlanContableLista()
        {
        }

        // Constructor con parámetros
        public PlanContableLista(int codempresa, string codcuenta, string codlista)
        {
            // If no row matches, the fields keep their defaults, codempresa 0 and null strings,
            // and a caller can test these to tell a miss from a hit.
            DBDatos datos = new DBDatos();
            string sql = string.Format(
                "SELECT codempresa, codcuenta, codlista, lista FROM PlanContableListas WHERE codempresa = {0} AND codcuenta = '{1}' AND codlista = '{2}'",
                codempresa, codcuenta?.Replace("'", "''"), codlista?.Replace("'", "''"));

            DataRow row = datos.RegistroTabla(sql);
            if (row != null)
            {
                this.pcodempresa = Convert.ToInt32(row["codempresa"]);
                this.pcodcuenta = row["codcuenta"].ToString();
                this.pcodlista = row["codlista"].ToString();
                this.plista = row["lista"].ToString();
            }
        }
        
        /// <summary>
        /// Uses only its arguments and not the instance fields; codlista is the same in every
        /// returned row because it is filtered on, so the rows are in effect ordered by codcuenta.
        /// </summary>
        public DataTable ObtenerTodos(string codlista, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string sql = string.Format(
                "SELECT codlista,codcuenta, lista FROM PlanContableListas WHERE codempresa = {0} AND codlista = '{1}' ORDER BY codcuenta, codlista",
                codempresa, codlista?.Replace("'", "''"));
            return datos.DatosTabla(sql);
        }

        // Método para agregar un registro a la base de datos
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            string sql = string.Format(
                "INSERT INTO PlanContableListas (codempresa, codcuenta, codlista, lista) VALUES ({0}, '{1}', '{2}', '{3}')",
                this.pcodempresa, this.pcodcuenta?.Replace("'", "''"), this.pcodlista?.Replace("'", "''"), this.plista?.Replace("'", "''"));
            datos.ActualizarTabla(sql);
        }

        // Método para modificar un registro en la base de datos
        public void Modificar()
        {
            // Only lista changes, because the three key fields are used to find the row; changing
            // a key takes Eliminar followed by Agregar.
            DBDatos datos = new DBDatos();
            string sql = string.Format(
                "UPDATE PlanContableListas SET lista = '{0}' WHERE codempresa = {1} AND codcuenta = '{2}' AND codlista = '{3}'",
                this.plista?.Replace("'", "''"), this.pcodempresa, this.pcodcuenta?.Replace("'", "''"), this.pcodlista?.Replace("'", "''"));
            datos.ActualizarTabla(sql);
        }

        // Método para eliminar un registro de la base de datos
        public void Eliminar()
        {
            // Removes the rows that match all three current key fields.
            DBDatos datos = new DBDatos();
            string sql = string.Format(
                "DELETE FROM PlanContableListas WHERE codempresa = {0} AND codcuenta = '{1}' AND codlista = '{2}'",
                this.pcodempresa, this.pcodcuenta?.Replace("'", "''"), this.pcodlista?.Replace("'", "''"));
            datos.ActualizarTabla(sql);
        }
    }
}
