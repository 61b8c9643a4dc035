/*
 * Runs spCosteoGuiaAerea_Dashboard for one company and date range and returns its result table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class CosteoGuiaAerea
    {
        public DataTable ObtenerDashboard(
            DateTime desde,
            DateTime hasta,
            int codempresa)
        {
            DBDatos xDatos = new DBDatos();

            // Both dates are sent as quoted yyyyMMdd strings, so their time of day is dropped.
            string cmd =
                "exec dbo.spCosteoGuiaAerea_Dashboard " +
                "@CodEmpresa=" + codempresa +
                ",@Desde='" +
                desde.ToString("yyyyMMdd") +
                "',@Hasta='" +
                hasta.ToString("yyyyMMdd") +
                "'";

            return xDatos.DatosTabla(cmd);
        }
    }
}
