/*
 * Reads a company's non-voided hour calculations for one month and runs the calculation procedure
 * over that month, optionally as a preview. Both methods build SQL text by concatenation and hand
 * it to DBDatos.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhJornadaCalculo
    {
        public DataTable ObtenerPeriodo(int codempresa, int mes, int anio)
        {
            // The month and year are matched through MONTH and YEAR on fechaLaboral. Rows come
            // back by date and then by employee.
            return (new DBAccess.DBDatos()).DatosTabla("SELECT c.id,c.idJornada,c.codempleado,c.fechaLaboral,c.codTurno,c.horasTrabajadas,c.horasExtras,c.horasSuplementarias,c.horasAtraso,c.estado,c.reglaAplicada,c.fechainc,c.usuario FROM RhJornadaCalculo c WHERE c.codempresa=" + codempresa.ToString() + " AND MONTH(c.fechaLaboral)=" + mes.ToString() + " AND YEAR(c.fechaLaboral)=" + anio.ToString() + " AND c.anulado=0 ORDER BY c.fechaLaboral,c.codempleado");
        }
        public DataTable CalcularPeriodo(int codempresa, int mes, int anio, bool soloPreview, string usuario, string pc)
        {
            return (new DBAccess.DBDatos()).DatosTabla("EXEC spRhCalcularHorasPorJornada @codempresa=" + codempresa.ToString() + ",@mes=" + mes.ToString() + ",@anio=" + anio.ToString() + ",@soloPreview=" + (soloPreview ? "1" : "0") + ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, and turns null
        /// into an empty string.
        /// </summary>
        private static string San(string valor) { return (valor ?? "").Replace("'", "''"); }
    }
}
