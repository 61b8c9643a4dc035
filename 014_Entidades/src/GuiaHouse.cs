/*
 * Links house guides to an invoice, unlinks them and lists guides to invoice in a date range, each
 * by running a stored procedure on a new DBDatos.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class GuiaHouse
    {
        // Vincula todas las guías en la lista a una factura
        public void VincularFactura(System.Collections.Generic.List<int> idsGuiaHouse, int codfactura, int codempresa)
        {
            // A null or empty list returns without touching the database.
            if (idsGuiaHouse == null || idsGuiaHouse.Count == 0) return;

            // The ids travel as one comma-separated text argument, e.g. [4, 9, 12] becomes
            // '4,9,12'. The procedure splits it.
            string idsString = string.Join(",", idsGuiaHouse);

            DBAccess.DBDatos dbDatos = new DBAccess.DBDatos();
            dbDatos.ActualizarTabla($"EXEC spVincularGuiaHouseFactura {codempresa}, {codfactura}, '{idsString}'");
        }

        // Desvincula todas las guías de una factura
        public void DesvincularFactura(int codfactura, int codempresa)
        {
            DBAccess.DBDatos dbDatos = new DBAccess.DBDatos();
            // Passes only company and invoice, so the procedure clears every link to that invoice.
            dbDatos.ActualizarTabla($"EXEC spDesvincularGuiaHouseFactura {codempresa}, {codfactura}");
        }

        public System.Data.DataTable ObtenerGuiasXfacturar(int codempresa, DateTime fechaini, DateTime fechafin)
        {
            DBAccess.DBDatos dbDatos = new DBAccess.DBDatos();
            // Both bounds are sent as yyyyMMdd text, after the company.
            return dbDatos.DatosTabla($"EXEC spConsultaGuiaHousesxFacturarBetween {codempresa},'{fechaini.ToString("yyyyMMdd")}','{fechafin.ToString("yyyyMMdd")}'");
        }
    }
}
