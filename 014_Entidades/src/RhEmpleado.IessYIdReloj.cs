/*
 * Reads and writes the social-security and clock-ID columns of RhEmpleado rows, keyed by
 * codempleado and codempresa. Single-row reads go through ConsultarRegistro and Texto from the
 * other part of this class, which return the first matching row or null. The import insert goes
 * through DBDatos.EjecutarSP and a stored procedure. The clock-ID methods work as a pair:
 * IdRelojAsignadoAOtro is a lock-free check, while GuardarIdReloj repeats the same check under a
 * serializable transaction before updating, so only the save settles a conflict.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public partial class RhEmpleado
    {
        /// <summary>
        /// Obtiene los campos de afiliación IESS del empleado:
        /// actividad, actividadSectorial, relacionTrabajo, formaPago, porcAportacion, porcCesantia,
        /// sueldoExtra, diasMod, valorDiasMod, totalAfiliado.
        /// </summary>
        public DataRow ObtenerIess(string codempleado, int codempresa)
        {
            // codempresa is an int, so concatenating it adds only digits, while codempleado goes
            // in as a parameter. The result is null when no row matches, because ConsultarRegistro
            // returns null on an empty result.
            string sql = "SELECT actividad, actividadSectorial, relacionTrabajo, formaPago, porcAportacion, porcCesantia, sueldoExtra, diasMod, valorDiasMod, totalAfiliado FROM RhEmpleado WHERE codempleado=@codempleado AND codempresa=" + codempresa;
            return ConsultarRegistro(sql, Texto("@codempleado", codempleado));
        }

        /// <summary>
        /// Agrega un empleado mediante el procedimiento almacenado.
        /// Retorna el codempleado devuelto y deja en motivo el mensaje devuelto.
        /// </summary>
        public string AgregarDesdeExcel(
            int codempresa,
            string nombres, string apellidos, string ci,
            string actividad, string actividadSectorial, string relacionTrabajo, string formaPago,
            decimal porcAportacion, decimal porcCesantia, decimal sueldo, decimal sueldoExtra,
            int diasMod, decimal valorDiasMod, decimal totalAfiliado,
            out string motivo)
        {
            // An out parameter must be assigned on every path, so motivo is set to empty first.
            // That keeps it defined on the early return below.
            motivo = "";
            DBDatos mObjDB = new DBDatos();

            // Null strings become empty strings, so the procedure never receives NULL for a text
            // field. Decimal(5,2) on the two percentages allows values up to 999.99 with two
            // decimals, and money values use (18,2). The declared VarChar sizes cap how much of
            // each string is sent.
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",         System.Data.SqlDbType.Int)             { Value = codempresa },
                new SqlParameter("@nombres",            System.Data.SqlDbType.VarChar, 150)    { Value = nombres            ?? "" },
                new SqlParameter("@apellidos",          System.Data.SqlDbType.VarChar, 150)    { Value = apellidos          ?? "" },
                new SqlParameter("@ci",                 System.Data.SqlDbType.VarChar, 13)     { Value = ci                 ?? "" },
                new SqlParameter("@actividad",          System.Data.SqlDbType.VarChar, 200)    { Value = actividad          ?? "" },
                new SqlParameter("@actividadSectorial", System.Data.SqlDbType.VarChar, 20)     { Value = actividadSectorial ?? "" },
                new SqlParameter("@relacionTrabajo",    System.Data.SqlDbType.VarChar, 80)     { Value = relacionTrabajo    ?? "" },
                new SqlParameter("@formaPago",          System.Data.SqlDbType.VarChar, 2)      { Value = formaPago          ?? "" },
                new SqlParameter("@porcAportacion",     System.Data.SqlDbType.Decimal)         { Precision=5,  Scale=2, Value = porcAportacion     },
                new SqlParameter("@porcCesantia",       System.Data.SqlDbType.Decimal)         { Precision=5,  Scale=2, Value = porcCesantia       },
                new SqlParameter("@sueldo",             System.Data.SqlDbType.Decimal)         { Precision=18, Scale=2, Value = sueldo             },
                new SqlParameter("@sueldoExtra",        System.Data.SqlDbType.Decimal)         { Precision=18, Scale=2, Value = sueldoExtra        },
                new SqlParameter("@diasMod",            System.Data.SqlDbType.Int)                                      { Value = diasMod           },
                new SqlParameter("@valorDiasMod",       System.Data.SqlDbType.Decimal)         { Precision=18, Scale=2, Value = valorDiasMod       },
                new SqlParameter("@totalAfiliado",      System.Data.SqlDbType.Decimal)         { Precision=18, Scale=2, Value = totalAfiliado      }
            };

            DataSet resultado = mObjDB.EjecutarSP("spRhEmpleado_AgregarDesdeExcel", parametros);
            // A null result, a result with no tables and an empty first table all return an empty
            // code with motivo left empty. The return value alone does not tell these cases apart.
            if (resultado == null || resultado.Tables.Count == 0 || resultado.Tables[0].Rows.Count == 0)
                return "";

            // Only the first row of the first table is read. It must have columns named motivo and
            // codempleado, or the DataRow indexer throws.
            System.Data.DataRow fila = resultado.Tables[0].Rows[0];
            motivo = fila["motivo"].ToString();
            return fila["codempleado"].ToString();
        }

        /// <summary>
        /// ID EN RELOJ: lee el campo de asignación del empleado.
        /// </summary>
        public string ObtenerIdReloj(string codempleado, int codempresa)
        {
            // ISNULL turns a NULL column into an empty string, so an employee without an assigned
            // ID and a missing employee both give ''.
            System.Data.DataRow reg = ConsultarRegistro(
                "SELECT ISNULL(Id_enReloj,'') AS Id_enReloj FROM RhEmpleado where codempleado=@codempleado and codempresa=" + codempresa,
                Texto("@codempleado", codempleado));
            // reg is null when no row matches codempleado within codempresa.
            return reg == null ? "" : reg["Id_enReloj"].ToString();
        }

        // True si otro empleado ya tiene ese PIN en su campo Id_enReloj (misma empresa).
        public bool IdRelojAsignadoAOtro(string idReloj, string codempleado, int codempresa)
        {
            // The PIN is trimmed before comparing, so ' 123 ' is looked up as '123'.
            // GuardarIdReloj trims the same way, so the check and the save agree on the value.
            string pin    = (idReloj ?? "").Trim();
            string emp    = codempleado ?? "";
            // A blank PIN counts as free without querying. This matches GuardarIdReloj, which
            // writes an empty value without a duplicate check.
            if (pin == "")
                return false;

            // No transaction or lock is taken, so another save can assign the PIN after this
            // returns. GuardarIdReloj repeats the check inside its own transaction.
            using (SqlConnection cn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(
                "SELECT COUNT(*) FROM dbo.RhEmpleado WHERE codempresa=@ce AND Id_enReloj=@pin AND codempleado<>@emp", cn))
            {
                // The codempleado<>@emp condition excludes the employee being edited, so re-saving
                // an employee's own current PIN is not reported as a conflict.
                cmd.Parameters.Add("@ce",  System.Data.SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@pin", System.Data.SqlDbType.VarChar, 10).Value = pin;
                cmd.Parameters.Add("@emp", System.Data.SqlDbType.VarChar, 5).Value  = emp;
                cn.Open();
                // ExecuteScalar returns the COUNT(*) value. Any count above zero means at least
                // one other employee in the same company holds the PIN.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        // Actualiza el campo Id_enReloj del empleado, verificando antes que ningún otro empleado
        // de la misma empresa tenga ya ese ID.
        // UPDLOCK + HOLDLOCK + transacción SERIALIZABLE: evitan que dos asignaciones simultáneas tomen el mismo ID.
        public void GuardarIdReloj(string codempleado, int codempresa, string idReloj)
        {
            // A null or blank idReloj becomes ''. That skips the duplicate check below and clears
            // the stored ID.
            string pin = (idReloj ?? "").Trim();
            using (SqlConnection cn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            {
                cn.Open();
                // Serializable isolation keeps the range locks taken by the check until Commit, so
                // the check and the UPDATE act as one step.
                using (SqlTransaction tx = cn.BeginTransaction(System.Data.IsolationLevel.Serializable))
                {
                    try
                    {
                        if (pin != "")
                        {
                            // Like IdRelojAsignadoAOtro, the count excludes this employee. A match
                            // throws before the UPDATE runs, and the catch below rolls back.
                            using (SqlCommand chk = new SqlCommand(
                                "SELECT COUNT(*) FROM dbo.RhEmpleado WITH (UPDLOCK,HOLDLOCK) " +
                                "WHERE codempresa=@ce AND Id_enReloj=@pin AND codempleado<>@emp", cn, tx))
                            {
                                chk.Parameters.Add("@ce",  System.Data.SqlDbType.Int).Value       = codempresa;
                                chk.Parameters.Add("@pin", System.Data.SqlDbType.VarChar, 10).Value = pin;
                                chk.Parameters.Add("@emp", System.Data.SqlDbType.VarChar, 5).Value  = codempleado ?? "";
                                if (Convert.ToInt32(chk.ExecuteScalar()) > 0)
                                    throw new InvalidOperationException(
                                        "El ID en reloj '" + pin + "' ya está asignado a otro empleado.");
                            }
                        }

                        // If no row matches codempleado and codempresa, the UPDATE changes nothing
                        // and the transaction still commits without error.
                        using (SqlCommand cmd = new SqlCommand(
                            "UPDATE dbo.RhEmpleado SET Id_enReloj=@pin WHERE codempresa=@ce AND codempleado=@emp", cn, tx))
                        {
                            cmd.Parameters.Add("@ce",  System.Data.SqlDbType.Int).Value       = codempresa;
                            cmd.Parameters.Add("@pin", System.Data.SqlDbType.VarChar, 10).Value = pin;
                            cmd.Parameters.Add("@emp", System.Data.SqlDbType.VarChar, 5).Value  = codempleado ?? "";
                            cmd.ExecuteNonQuery();
                        }

                        tx.Commit();
                    }
                    catch
                    {
                        // Errors from Rollback itself are swallowed so that throw rethrows the
                        // original exception, such as the duplicate-ID InvalidOperationException,
                        // with its stack trace.
                        try { tx.Rollback(); } catch { }
                        throw;
                    }
                }
            }
        }
    }
}
