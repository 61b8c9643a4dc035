/*
 * Asks the stored procedure spArticuloUbicacionPaginado for the page and row where a company's
 * article falls, given a page size.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class Respaldo
    {
        public Respaldo()
        {
        }

        public void ObtenerPosicion(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos cnn = new DBDatos();
            // Columns 0 and 1 of the returned row are parsed as page and row.
            DataRow drw = cnn.RegistroTabla("exec dbo.spArticuloUbicacionPaginado " + codempresa + ",'" + (codarticulo ?? "").Replace("'", "''") + "'," + registrospagina);
            pagina = Int32.Parse(drw[0].ToString());
            fila = Int32.Parse(drw[1].ToString());
        }

    }
}
