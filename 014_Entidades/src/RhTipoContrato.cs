/*
 * Reads and saves contract types per company through spRhTipoContrato_Consultar and
 * spRhTipoContrato_Guardar. Each bool is converted to an explicit 1 or 0 for its Bit parameter.
 */
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades {
    public class RhTipoContrato {
        public DataSet Consultar(int codempresa, bool soloActivos) {
            DBDatos bd = new DBDatos();
            SqlParameter[] iParam = new SqlParameter[] {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@soloActivos", SqlDbType.Bit) { Value = soloActivos ? 1 : 0 }
            };
            return bd.EjecutarSP("spRhTipoContrato_Consultar", iParam);
        }

        /// <summary>
        /// Returns nothing and reads no result, so the caller learns nothing back from the SP.
        /// </summary>
        public void Guardar(int codempresa, string codigo, string nombre, string codigoSRIIESS,
            string modalidadDuracion, int duracionPredeterminada, bool requiereFechaFin,
            bool alertarVencimiento, int diasAnticipacionAlerta, int frecuenciaAlertaDias,
            bool activo, string usuario) {
            DBDatos bd = new DBDatos();
            SqlParameter[] iParam = new SqlParameter[] {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codigo", SqlDbType.VarChar, 10) { Value = codigo ?? "" },
                new SqlParameter("@nombre", SqlDbType.VarChar, 150) { Value = nombre ?? "" },
                new SqlParameter("@codigoSRI_IESS", SqlDbType.VarChar, 5) { Value = codigoSRIIESS ?? "" },
                new SqlParameter("@modalidadDuracion", SqlDbType.VarChar, 20) { Value = modalidadDuracion ?? "SIN_PLAZO" },
                new SqlParameter("@duracionPredeterminada", SqlDbType.Int) { Value = duracionPredeterminada },
                new SqlParameter("@requiereFechaFin", SqlDbType.Bit) { Value = requiereFechaFin ? 1 : 0 },
                new SqlParameter("@alertarVencimiento", SqlDbType.Bit) { Value = alertarVencimiento ? 1 : 0 },
                new SqlParameter("@diasAnticipacionAlerta", SqlDbType.Int) { Value = diasAnticipacionAlerta },
                new SqlParameter("@frecuenciaAlertaDias", SqlDbType.Int) { Value = frecuenciaAlertaDias },
                new SqlParameter("@activo", SqlDbType.Bit) { Value = activo ? 1 : 0 },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" }
            };
            bd.EjecutarSP("spRhTipoContrato_Guardar", iParam);
        }
    }
}
