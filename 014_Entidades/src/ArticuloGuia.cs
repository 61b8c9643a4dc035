/*
 * Reads and writes rows of the ArticuloGuia table for one company by building SQL text and passing
 * it to DBDatos: DatosTabla for the listing, ActualizarTabla for insert, update and delete. A row
 * is identified by codarticulo, tipocuenta and codempresa together. Text values are put in quotes
 * with any single quote doubled, and null text becomes empty. Integers go in unquoted. Each call
 * creates its own DBDatos, so no connection state is kept between calls.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DBAccess;


namespace Entidades
{
    public class ArticuloGuia
    {

     
        /// <summary>
        /// Returns every column for the company, sorted by codarticulo and then tipocuenta.
        /// </summary>
        public DataTable ObtenerTodos(int codEmpresa)
        {
            var dbDatos = new DBDatos();
            return dbDatos.DatosTabla(
                "SELECT codarticulo, tipocuenta, codempresa, valido, aux " +
                $"FROM ArticuloGuia WHERE codempresa = {codEmpresa} " +
                "ORDER BY codarticulo, tipocuenta"
            );
        }

        public void Insertar(string codarticulo, string tipocuenta, int codEmpresa, int valido, string aux)
        {
            // sanitize
            aux = (aux ?? "").Replace("'", "''");

            // aux was already escaped above, so it is inserted as is. The other text values go
            // through Esc.
            string sql =
                "INSERT INTO ArticuloGuia (codarticulo, tipocuenta, codempresa, valido, aux) " +
                $"VALUES ('{Esc(codarticulo)}', '{Esc(tipocuenta)}', " +
                $"{codEmpresa}, {valido}, '{aux}')";

            var dbDatos = new DBDatos();
            dbDatos.ActualizarTabla(sql);
        }

        public void Actualizar(string codarticulo, string tipocuenta, int codEmpresa, int valido, string aux)
        {
            // Only valido and aux change. The three key columns only select the row, so changing a
            // key means deleting and inserting.
            string sql =
                "UPDATE ArticuloGuia " +
                $"SET valido = {valido}, aux = '{Esc(aux)}' " +
                $"WHERE codarticulo = '{Esc(codarticulo)}'   AND tipocuenta  = '{Esc(tipocuenta)}' " +
                $"  AND codempresa  = {codEmpresa}";

            var dbDatos = new DBDatos();
            dbDatos.ActualizarTabla(sql);
        }

        public void Eliminar(string codarticulo, string tipocuenta, int codEmpresa)
        {
            // Removes only the row that matches all three key values.
            string sql =
                "DELETE FROM ArticuloGuia " +
                $"WHERE codarticulo = '{Esc(codarticulo)}'   AND tipocuenta  = '{Esc(tipocuenta)}' " +
                $"  AND codempresa  = {codEmpresa}";

            var dbDatos = new DBDatos();
            dbDatos.ActualizarTabla(sql);
        }

        // escapa comillas simples para T-SQL básico
        private static string Esc(string v) => (v ?? "").Replace("'", "''");
    }
}
