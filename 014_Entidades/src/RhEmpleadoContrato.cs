/*
 * Wraps the stored procedures that create, renew, end, cancel and read employee contracts. Guardar
 * and Renovar put an output id parameter first in the array, read it back after EjecutarSP, and
 * return 0 when the procedure leaves it as DBNull. Every write sends usuario and pc, and pc falls
 * back to the local machine name. Guardar and Renovar also send an idoperacion Guid. Optional
 * dates and texts go as DBNull when null, while required strings become empty text.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class RhEmpleadoContrato
    {
        /// <summary>
        /// Creates a contract and returns its new id. fechaFin, fechaFirma and the SUT fields may
        /// be null, and a null estadoInicial is sent as VIGENTE.
        /// </summary>
        public int Guardar(int codempresa, string codempleado, int idrelacion,
            string tipoContratoCodigo, DateTime fechaInicio, DateTime? fechaFin,
            DateTime? fechaFirma, string estadoInicial, string sutNumero,
            DateTime? sutFechaRegistro, string documentoRuta, string observaciones,
            string usuario, string pc, Guid? idoperacion)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();

            // The output @idcontrato must stay at index 0, because the return statement reads
            // parametros[0] after the call.
            SqlParameter[] parametros =
            {
                new SqlParameter("@idcontrato", SqlDbType.Int) { Direction = ParameterDirection.Output },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" },
                new SqlParameter("@idrelacion", SqlDbType.Int) { Value = idrelacion },
                new SqlParameter("@tipoContratoCodigo", SqlDbType.VarChar, 10) { Value = tipoContratoCodigo ?? "" },
                new SqlParameter("@fechaInicio", SqlDbType.Date) { Value = fechaInicio },
                new SqlParameter("@fechaFin", SqlDbType.Date) { Value = (object)fechaFin ?? DBNull.Value },
                new SqlParameter("@fechaFirma", SqlDbType.Date) { Value = (object)fechaFirma ?? DBNull.Value },
                new SqlParameter("@estadoInicial", SqlDbType.VarChar, 20) { Value = estadoInicial ?? "VIGENTE" },
                new SqlParameter("@sutNumero", SqlDbType.VarChar, 50) { Value = (object)sutNumero ?? DBNull.Value },
                new SqlParameter("@sutFechaRegistro", SqlDbType.Date) { Value = (object)sutFechaRegistro ?? DBNull.Value },
                new SqlParameter("@documentoRuta", SqlDbType.VarChar, 500) { Value = (object)documentoRuta ?? DBNull.Value },
                new SqlParameter("@observaciones", SqlDbType.VarChar, 1000) { Value = (object)observaciones ?? DBNull.Value },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? System.Environment.MachineName },
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier) { Value = idoperacion ?? Guid.NewGuid() }
            };

            // When idoperacion is null, a new Guid is made on every call. A caller that repeats
            // the same save must pass its own Guid to send the same value twice.
            o.EjecutarSP("spRhEmpleadoContrato_Guardar", parametros);
            // For example, an output of 1203 returns 1203. DBNull returns 0, which is the only
            // value this method gives when no id comes back.
            return parametros[0].Value == DBNull.Value ? 0 : Convert.ToInt32(parametros[0].Value);
        }

        /// <summary>
        /// Creates a follow-on contract from idcontratoPadre and returns the new id. Unlike
        /// Guardar, it sends no company, employee or initial state, only the parent id and the new
        /// terms.
        /// </summary>
        public int Renovar(int idcontratoPadre, string tipoContratoCodigo,
            DateTime fechaInicio, DateTime? fechaFin, DateTime? fechaFirma,
            string sutNumero, DateTime? sutFechaRegistro, string documentoRuta,
            string observaciones, string usuario, string pc, Guid? idoperacion)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();

            // @idcontratoNuevo is the output and sits at index 0 for the read below. The other
            // parameters follow Guardar's null handling.
            SqlParameter[] parametros =
            {
                new SqlParameter("@idcontratoNuevo", SqlDbType.Int) { Direction = ParameterDirection.Output },
                new SqlParameter("@idcontratoPadre", SqlDbType.Int) { Value = idcontratoPadre },
                new SqlParameter("@tipoContratoCodigo", SqlDbType.VarChar, 10) { Value = tipoContratoCodigo ?? "" },
                new SqlParameter("@fechaInicio", SqlDbType.Date) { Value = fechaInicio },
                new SqlParameter("@fechaFin", SqlDbType.Date) { Value = (object)fechaFin ?? DBNull.Value },
                new SqlParameter("@fechaFirma", SqlDbType.Date) { Value = (object)fechaFirma ?? DBNull.Value },
                new SqlParameter("@sutNumero", SqlDbType.VarChar, 50) { Value = (object)sutNumero ?? DBNull.Value },
                new SqlParameter("@sutFechaRegistro", SqlDbType.Date) { Value = (object)sutFechaRegistro ?? DBNull.Value },
                new SqlParameter("@documentoRuta", SqlDbType.VarChar, 500) { Value = (object)documentoRuta ?? DBNull.Value },
                new SqlParameter("@observaciones", SqlDbType.VarChar, 1000) { Value = (object)observaciones ?? DBNull.Value },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? System.Environment.MachineName },
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier) { Value = idoperacion ?? Guid.NewGuid() }
            };

            o.EjecutarSP("spRhEmpleadoContrato_Renovar", parametros);
            return parametros[0].Value == DBNull.Value ? 0 : Convert.ToInt32(parametros[0].Value);
        }

        /// <summary>
        /// Ends a contract at fechaFinReal with a reason. A null motivo is sent as empty text and a
        /// null pc as this machine's name.
        /// </summary>
        public void Terminar(int idcontrato, DateTime fechaFinReal, string motivo, string usuario, string pc)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            o.EjecutarSP("spRhEmpleadoContrato_Terminar",
                new SqlParameter("@idcontrato", SqlDbType.Int) { Value = idcontrato },
                new SqlParameter("@fechaFinReal", SqlDbType.Date) { Value = fechaFinReal },
                new SqlParameter("@motivo", SqlDbType.VarChar, 500) { Value = motivo ?? "" },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? System.Environment.MachineName });
        }

        /// <summary>
        /// Works like Terminar but takes no end date: only the id, reason, user and machine are
        /// passed.
        /// </summary>
        public void Anular(int idcontrato, string motivo, string usuario, string pc)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            o.EjecutarSP("spRhEmpleadoContrato_Anular",
                new SqlParameter("@idcontrato", SqlDbType.Int) { Value = idcontrato },
                new SqlParameter("@motivo", SqlDbType.VarChar, 500) { Value = motivo ?? "" },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? System.Environment.MachineName });
        }

        /// <summary>
        /// Returns whatever result sets the procedure yields for one contract id.
        /// </summary>
        public DataSet Consultar(int idcontrato)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            return o.EjecutarSP("spRhEmpleadoContrato_Consultar",
                new SqlParameter("@idcontrato", SqlDbType.Int) { Value = idcontrato });
        }

        /// <summary>
        /// incluirNoVigentes is sent as bit 1 or 0. codempleado is declared as VarChar with length
        /// 5, the same as in Guardar.
        /// </summary>
        public DataSet ConsultarPorEmpleado(int codempresa, string codempleado, bool incluirNoVigentes)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            return o.EjecutarSP("spRhEmpleadoContrato_ConsultarPorEmpleado",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" },
                new SqlParameter("@incluirNoVigentes", SqlDbType.Bit) { Value = incluirNoVigentes ? 1 : 0 });
        }
    }
}
