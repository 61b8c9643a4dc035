/*
 * Wraps the stored procedures for a contract alert queue and for each user's alert subscriptions.
 * Every method creates a new DBDatos, builds typed SqlParameter values and calls EjecutarSP, then
 * returns the DataSet the procedure yields or returns nothing for writes. Null arguments are
 * handled per parameter: some become empty text or a default word, and others become DBNull.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Cola interna de alertas de contrato.
    /// </summary>
    public class RhContratoAlerta
    {
        public int GenerarDiario(int codempresa, DateTime fechaCorridaEC, string origen, bool catchUp)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();

            // The output @idejecucion sits at index 4, and the return statement reads it by that
            // position, so the array order must not change.
            SqlParameter[] parametros =
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@fechaCorridaEC", SqlDbType.Date) { Value = fechaCorridaEC },
                new SqlParameter("@origen", SqlDbType.VarChar, 30) { Value = origen ?? "WORKER" },
                new SqlParameter("@catchUp", SqlDbType.Bit) { Value = catchUp ? 1 : 0 },
                new SqlParameter("@idejecucion", SqlDbType.Int) { Direction = ParameterDirection.Output }
            };

            o.EjecutarSP("spRhContratoAlerta_GenerarDiario", parametros);
            // The output is filled only after EjecutarSP returns. DBNull yields 0, and any other
            // value, such as 57, is converted to the int 57.
            return parametros[4].Value == DBNull.Value ? 0 : Convert.ToInt32(parametros[4].Value);
        }

        public DataSet PendientesPorUsuario(int codempresa, string usuario)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            // A null usuario is sent here as empty text, while Resumen and
            // RhUsuarioAlertaSuscripcion.Consultar send DBNull in the same case.
            return o.EjecutarSP("spRhContratoAlerta_PendientesPorUsuario",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" });
        }

        public DataSet Vista(long idalerta)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            return o.EjecutarSP("spRhContratoAlerta_Vista",
                new SqlParameter("@idalerta", SqlDbType.BigInt) { Value = idalerta });
        }

        /// <summary>
        /// When estadoFinal is null the alert is closed with state ATENDIDA. A null comentario is
        /// sent as DBNull and not as empty text.
        /// </summary>
        public void MarcarAtendida(long idalerta, string usuario, string comentario, string estadoFinal)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            o.EjecutarSP("spRhContratoAlerta_MarcarAtendida",
                new SqlParameter("@idalerta", SqlDbType.BigInt) { Value = idalerta },
                new SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" },
                new SqlParameter("@comentario", SqlDbType.VarChar, 500) { Value = (object)comentario ?? DBNull.Value },
                new SqlParameter("@estadoFinal", SqlDbType.VarChar, 20) { Value = estadoFinal ?? "ATENDIDA" });
        }

        public DataSet Resumen(int codempresa, string usuario)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            return o.EjecutarSP("spRhContratoAlerta_Resumen",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = (object)usuario ?? DBNull.Value });
        }
    }

    /// <summary>
    /// Reads and writes per-user alert subscriptions through two stored procedures, each called
    /// with a company code and a user.
    /// </summary>
    public class RhUsuarioAlertaSuscripcion
    {
        public DataSet Consultar(int codempresa, string usuario)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            return o.EjecutarSP("spRhUsuarioAlertaSuscripcion_Consultar",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = (object)usuario ?? DBNull.Value });
        }

        /// <summary>
        /// Sends company, user and tipoAlerta together with the active flag and two channel flags.
        /// Each boolean goes as bit 1 or 0, and each null string as empty text.
        /// </summary>
        public void Guardar(int codempresa, string usuario, string tipoAlerta, bool activo, bool canalUI, bool canalCorreo, string usuarioAlta)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            o.EjecutarSP("spRhUsuarioAlertaSuscripcion_Guardar",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" },
                new SqlParameter("@tipoAlerta", SqlDbType.VarChar, 50) { Value = tipoAlerta ?? "" },
                new SqlParameter("@activo", SqlDbType.Bit) { Value = activo ? 1 : 0 },
                new SqlParameter("@canalUI", SqlDbType.Bit) { Value = canalUI ? 1 : 0 },
                new SqlParameter("@canalCorreo", SqlDbType.Bit) { Value = canalCorreo ? 1 : 0 },
                new SqlParameter("@usuarioAlta", SqlDbType.VarChar, 50) { Value = usuarioAlta ?? "" });
        }
    }
}
