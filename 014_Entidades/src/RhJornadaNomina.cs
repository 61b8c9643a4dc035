/*
 * Builds EXEC strings for five payroll-workday procedures: query by state, prepare a period, save
 * the E and S hour classification of one row, approve one row, and promote a period to RhHoras.
 * The period-wide calls carry the soloPreview flag as 1 or 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Acceso a datos de clasificación y promoción de jornadas a nómina.
/// </summary>
namespace Entidades
{
    public class RhJornadaNomina
    {
        public DataTable Consultar(int codempresa, int mes, int anio, string estado)
        {
            // estado is always sent as a quoted literal, so a null state arrives as an empty
            // string rather than NULL.
            return (new DBAccess.DBDatos()).DatosTabla("EXEC spRhConsultarJornadasNomina @codempresa=" + codempresa.ToString() + ",@mes=" + mes.ToString() + ",@anio=" + anio.ToString() + ",@estado='" + San(estado) + "'");
        }
        public DataTable Preparar(int codempresa, int mes, int anio, bool soloPreview, string usuario, string pc)
        {
            return (new DBAccess.DBDatos()).DatosTabla("EXEC spRhPrepararJornadasParaNomina @codempresa=" + codempresa.ToString() + ",@mes=" + mes.ToString() + ",@anio=" + anio.ToString() + ",@soloPreview=" + (soloPreview ? "1" : "0") + ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        public DataRow Guardar(long id, decimal horasE, decimal horasS, string usuario, string pc)
        {
            // Num writes the hours with a dot as the decimal mark. Under a comma culture, 1.5
            // would otherwise print as "1,5" and split into two arguments.
            return (new DBAccess.DBDatos()).RegistroTabla("EXEC spRhGuardarClasificacionJornadaNomina @id=" + id.ToString() + ",@horasTipoE=" + Num(horasE) + ",@horasTipoS=" + Num(horasS) + ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        public DataRow Aprobar(long id, string usuario, string pc) { return (new DBAccess.DBDatos()).RegistroTabla("EXEC spRhAprobarJornadaNomina @id=" + id.ToString() + ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'"); }
        public DataTable Promover(int codempresa, int mes, int anio, bool soloPreview, string usuario, string pc)
        {
            return (new DBAccess.DBDatos()).DatosTabla("EXEC spRhPromoverJornadasNominaARhHoras @codempresa=" + codempresa.ToString() + ",@mes=" + mes.ToString() + ",@anio=" + anio.ToString() + ",@soloPreview=" + (soloPreview ? "1" : "0") + ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'");
        }
        private static string San(string valor) { return (valor ?? "").Replace("'", "''"); }
        /// <summary>
        /// The invariant culture keeps the decimal output independent of the machine's regional
        /// settings.
        /// </summary>
        private static string Num(decimal valor) { return valor.ToString(CultureInfo.InvariantCulture); }
    }
}
