/*
 * Runs the pause-aware hours calculation for one company and month, optionally limited to one
 * employee. Preview and CalcularDefinitivo differ only in the soloPreview flag they pass to
 * Ejecutar, and both return every result set the procedure produces.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhJornadaCalculoPausas
    {
        public DataSet Preview(int codempresa, int mes, int anio, string codempleado, string usuario, string pc)
        {
            return Ejecutar(codempresa, mes, anio, codempleado, true, usuario, pc);
        }

        public DataSet CalcularDefinitivo(int codempresa, int mes, int anio, string codempleado, string usuario, string pc)
        {
            return Ejecutar(codempresa, mes, anio, codempleado, false, usuario, pc);
        }

        /// <summary>
        /// Fills a DataSet rather than a DataTable, so each result set the procedure returns
        /// becomes its own table in order. A null employee code is sent as an empty string.
        /// </summary>
        private static DataSet Ejecutar(int codempresa, int mes, int anio, string codempleado, bool soloPreview, string usuario, string pc)
        {
            using (SqlConnection conn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhCalcularHorasPorJornadaConPausas", conn))
            using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                // The Bit parameter takes the bool directly, so true and false reach the procedure
                // as 1 and 0.
                cmd.Parameters.Add("@soloPreview", SqlDbType.Bit).Value = soloPreview;
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@pc", SqlDbType.VarChar, 100).Value = pc ?? "";
                DataSet ds = new DataSet();
                ad.Fill(ds);
                return ds;
            }
        }
    }
}
