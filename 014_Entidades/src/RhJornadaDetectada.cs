/*
 * Lists the detected workdays of a company month, resolves a workday manually, confirms an
 * incomplete one, and runs detection for the period. Every method concatenates SQL text, escapes
 * text values with San, and sends the text through DBDatos. Number arguments are written unquoted.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhJornadaDetectada
    {
        public DataTable ObtenerPeriodo(int codempresa, int mes, int anio, string estado)
        {
            // Null or empty estado means no filter. "POR_RESOLVER" expands to the four open
            // states. Any other value is matched exactly, so "PENDIENTE" becomes " AND
            // j.estado='PENDIENTE'".
            string filtro = string.IsNullOrEmpty(estado) ? "" : estado == "POR_RESOLVER" ? " AND j.estado IN('PENDIENTE','PATRON_CONTRADICTORIO','MARCACION_INCOMPLETA','MARCACIONES_SOLAPADAS')" : " AND j.estado='" + San(estado) + "'";
            // The LEFT JOIN keeps workdays whose employee row is missing, and in that case
            // empleado trims down to an empty string. The subquery counts only the non-voided
            // punches of each workday.
            return (new DBAccess.DBDatos()).DatosTabla("SELECT j.id,j.codempleado,LTRIM(RTRIM(ISNULL(e.apellidos,'')+' '+ISNULL(e.nombres,''))) empleado,j.codArea,j.fechaLaboral,j.codTurno,j.turnoSugerido,j.origenTurno,j.nivelConfianza,j.entradaReal,j.salidaReal,j.estado,j.motivo,j.usuarioResuelve,j.fechaResuelve,(SELECT COUNT(*) FROM RhJornadaMarcacion jm WHERE jm.idJornada=j.id AND jm.anulado=0) cantidadMarcaciones FROM RhJornadaDetectada j LEFT JOIN RhEmpleado e ON e.codempresa=j.codempresa AND e.codempleado=j.codempleado WHERE j.codempresa=" + codempresa.ToString() + " AND MONTH(j.fechaLaboral)=" + mes.ToString() + " AND YEAR(j.fechaLaboral)=" + anio.ToString() + " AND j.anulado=0" + filtro + " ORDER BY j.fechaLaboral,j.codempleado");
        }
        public DataRow ResolverManual(long idJornada, string turno, string motivo, string usuario, string pc)
        {
            // The text arguments are quoted and escaped. The id is written as a plain number.
            return (new DBAccess.DBDatos()).RegistroTabla("EXEC spRhResolverJornadaManual @idJornada=" + idJornada.ToString() + ",@codTurno='" + San(turno) + "',@motivo='" + San(motivo) + "',@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        public DataRow ConfirmarIncompleta(long idJornada, string turno, string tipoIncidencia, int minutosTrabajados, int minutosNoTrabajados, string motivo, string usuario, string pc)
        {
            // The minute counts go in unquoted as integers. Every text argument is quoted after
            // San doubles its quotes.
            return (new DBAccess.DBDatos()).RegistroTabla("EXEC spRhConfirmarJornadaIncompleta @idJornada=" + idJornada.ToString() + ",@codTurno='" + San(turno) + "',@tipoIncidencia='" + San(tipoIncidencia) + "',@minutosTrabajados=" + minutosTrabajados.ToString() + ",@minutosNoTrabajados=" + minutosNoTrabajados.ToString() + ",@motivo='" + San(motivo) + "',@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        public DataTable DetectarPeriodo(int codempresa, int mes, int anio, bool soloPreview, string usuario, string pc)
        {
            return (new DBAccess.DBDatos()).DatosTabla("EXEC spRhDetectarJornadasPorPausas @codempresa=" + codempresa.ToString() + ",@mes=" + mes.ToString() + ",@anio=" + anio.ToString() + ",@soloPreview=" + (soloPreview ? "1" : "0") + ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        /// <summary>
        /// Doubles single quotes and maps null to an empty string, so each value stays within its
        /// literal.
        /// </summary>
        private static string San(string s) { return (s ?? "").Replace("'", "''"); }
    }
}
