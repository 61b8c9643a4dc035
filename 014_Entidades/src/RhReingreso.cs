/*
 * Reads and saves a company's rehire parameters, and asks the database to evaluate a rehire date
 * for one employee; all three operations go through stored procedures. Evaluar returns the
 * procedure's result sets and also hands back the @idevaluacion output through an out argument.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Ventana de reingreso.
    /// La evaluacion se delega a la capa de datos (SP) a fin de no duplicar reglas
    /// en cliente.
    /// </summary>
    public class RhReingreso
    {
        public DataSet ObtenerParametro(int codempresa)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            return o.EjecutarSP("spRhReingreso_ObtenerParametro",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa });
        }

        /// <summary>
        /// Saves the day threshold and the two messages. Null messages go as DBNull and a null
        /// usuario as empty text.
        /// </summary>
        public void GuardarParametro(int codempresa, int umbralDiasAdministrativo,
            string mensajeDentro, string mensajeFuera, string usuario)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();
            o.EjecutarSP("spRhReingreso_GuardarParametro",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@umbralDiasAdministrativo", SqlDbType.Int) { Value = umbralDiasAdministrativo },
                new SqlParameter("@mensajeDentro", SqlDbType.VarChar, 500) { Value = (object)mensajeDentro ?? DBNull.Value },
                new SqlParameter("@mensajeFuera", SqlDbType.VarChar, 500) { Value = (object)mensajeFuera ?? DBNull.Value },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" });
        }

        public DataSet Evaluar(int codempresa, string codempleado, DateTime fechaReingreso,
            string usuario, string pc, out long idevaluacion)
        {
            DBAccess.DBDatos o = new DBAccess.DBDatos();

            // @idevaluacion is the last parameter, at index 5, and it is read by that position
            // after the call.
            SqlParameter[] parametros =
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" },
                new SqlParameter("@fechaReingreso", SqlDbType.Date) { Value = fechaReingreso },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? System.Environment.MachineName },
                new SqlParameter("@idevaluacion", SqlDbType.BigInt) { Direction = ParameterDirection.Output }
            };

            DataSet ds = o.EjecutarSP("spRhReingreso_Evaluar", parametros);
            // The out value is set only after EjecutarSP has returned. If the call throws, the
            // exception leaves the method and no DataSet is returned. DBNull maps to 0, so 0 means
            // no id came back.
            idevaluacion = parametros[5].Value == DBNull.Value ? 0 : Convert.ToInt64(parametros[5].Value);
            return ds;
        }
    }
}
