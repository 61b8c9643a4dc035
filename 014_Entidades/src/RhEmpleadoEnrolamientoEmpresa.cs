/*
 * Reads lookup lists of companies, devices and employees, and calls three stored procedures that
 * query, save and deactivate the enrollment of an employee on a device for a company. The lookups
 * go through the private Tabla helper, which runs SQL text with optional parameters. The procedure
 * calls each build their own connection, command and adapter. Every method creates and disposes
 * its own connection, so calls share no state and can be made in any order. Guardar and Desactivar
 * hand back only the first row the procedure returns, or null when it returns none.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhEmpleadoEnrolamientoEmpresa
    {
        public DataTable ObtenerEmpresas()
        {
            // Ordering by company code keeps the list in a stable order for binding.
            return Tabla("SELECT codempresa, nombre FROM dbo.empresa ORDER BY codempresa");
        }

        public DataTable ObtenerDispositivos()
        {
            // Descripcion joins the id, the serial and the company code into one label. ISNULL
            // keeps a null SerialNumber from turning the whole label into NULL. For example,
            // device 7 with no serial in company 2 gives "Disp 7 -  (emp 2)".
            return Tabla(@"SELECT DispositivoId, codempresa, TiendaId, SerialNumber,
       LTRIM(RTRIM('Disp '+CONVERT(varchar(12),DispositivoId)+' - '+ISNULL(SerialNumber,'')+' (emp '+CONVERT(varchar(12),codempresa)+')')) AS Descripcion,
       Activo
FROM dbo.RhDispositivo ORDER BY codempresa, DispositivoId");
        }

        public DataTable ObtenerEmpleados(int codempresaLaboral)
        {
            // Only employees of the given labor company are returned, sorted by surname and then
            // given names. ISNULL on each name part keeps Descripcion non-null when a name is
            // missing.
            return Tabla(@"SELECT codempleado, nombres, apellidos, Id_enReloj, status,
       LTRIM(RTRIM(codempleado+' - '+ISNULL(nombres,'')+' '+ISNULL(apellidos,''))) AS Descripcion
FROM dbo.RhEmpleado WHERE codempresa=@ce ORDER BY apellidos, nombres",
new SqlParameter("@ce", SqlDbType.Int) { Value=codempresaLaboral });
        }

        /// <summary>
        /// A null codempleado or pin is sent as an empty string, not as NULL. A null fechaConsulta
        /// is sent as DBNull, so the date is the only filter that can reach the procedure as SQL
        /// NULL.
        /// </summary>
        public DataTable Consultar(int codempresaLaboral, int codempresaDispositivo, int dispositivoId, string codempleado, string pin, int soloActivos, DateTime? fechaConsulta)
        {
            using (SqlConnection conn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhConsultarEnrolamientosEmpresa", conn))
            using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresaLaboral", SqlDbType.Int).Value = codempresaLaboral;
                cmd.Parameters.Add("@codempresaDispositivo", SqlDbType.Int).Value = codempresaDispositivo;
                cmd.Parameters.Add("@DispositivoId", SqlDbType.Int).Value = dispositivoId;
                // The declared sizes (5 for the employee code, 30 for the PIN) must stay in step
                // with the procedure's parameter definitions.
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                cmd.Parameters.Add("@PinEnReloj", SqlDbType.VarChar, 30).Value = pin ?? "";
                cmd.Parameters.Add("@soloActivos", SqlDbType.Int).Value = soloActivos;
                // The cast to object lets ?? combine a DateTime? with DBNull.Value, which would
                // otherwise have no common type.
                cmd.Parameters.Add("@fechaConsulta", SqlDbType.Date).Value = fechaConsulta ?? (object)DBNull.Value;
                DataTable dt = new DataTable();
                // Fill opens and closes the connection itself, which is why no explicit Open
                // appears.
                ad.Fill(dt);
                return dt;
            }
        }

        public DataRow Guardar(int enrolamientoId, int codempresaLaboral, int dispositivoId, string codempleado, string pin, DateTime fechaDesde, DateTime fechaHasta, string usuario, string observacion)
        {
            using (SqlConnection conn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhGuardarEnrolamientoEmpresa", conn))
            using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@EnrolamientoId", SqlDbType.Int).Value = enrolamientoId;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresaLaboral;
                cmd.Parameters.Add("@DispositivoId", SqlDbType.Int).Value = dispositivoId;
                cmd.Parameters.Add("@codempleado", SqlDbType.VarChar, 5).Value = codempleado ?? "";
                cmd.Parameters.Add("@PinEnReloj", SqlDbType.VarChar, 30).Value = pin ?? "";
                // .Date drops the time of day, so a value at 15:30 is sent as that same day at
                // 00:00.
                cmd.Parameters.Add("@fechaDesde", SqlDbType.Date).Value = fechaDesde.Date;
                cmd.Parameters.Add("@fechaHasta", SqlDbType.Date).Value = fechaHasta.Date;
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@observacion", SqlDbType.VarChar, 500).Value = observacion ?? "";
                DataTable dt = new DataTable();
                ad.Fill(dt);
                // Any rows after the first are ignored. Null means the procedure returned no rows.
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
        }

        /// <summary>
        /// Deactivation is keyed only by the enrollment id. The user and the note are sent as empty
        /// strings when they are null.
        /// </summary>
        public DataRow Desactivar(int enrolamientoId, string usuario, string observacion)
        {
            using (SqlConnection conn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand("dbo.spRhDesactivarEnrolamientoEmpresa", conn))
            using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@EnrolamientoId", SqlDbType.Int).Value = enrolamientoId;
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar, 20).Value = usuario ?? "";
                cmd.Parameters.Add("@observacion", SqlDbType.VarChar, 500).Value = observacion ?? "";
                DataTable dt = new DataTable();
                ad.Fill(dt);
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
        }

        /// <summary>
        /// Shared by the three lookups. The params array lets a caller pass no parameters at all.
        /// </summary>
        private static DataTable Tabla(string sql, params SqlParameter[] ps)
        {
            using (SqlConnection conn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
            {
                // With no arguments, ps is an empty array rather than null. The null check only
                // matters when a caller passes null explicitly.
                if (ps != null)
                    cmd.Parameters.AddRange(ps);
                DataTable dt = new DataTable();
                ad.Fill(dt);
                return dt;
            }
        }
    }
}
