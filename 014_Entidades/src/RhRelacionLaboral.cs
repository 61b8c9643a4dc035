/*
 * Wraps three spRhRelacionLaboral_* stored procedures for an employee's employment relationship:
 * consulting it, synchronizing it and registering a re-entry. Each method builds its own DBDatos
 * and parameter array and calls the plain EjecutarSP with no extra argument, unlike the
 * PropagaError variants used by RhFiniquitoHistorico.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades {
    public class RhRelacionLaboral {
        public DataSet Consultar(int codempresa, string codempleado) {
            DBDatos bd = new DBDatos();
            SqlParameter[] iParam = new SqlParameter[] {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" }
            };
            // Returns the DataSet without reading it; a null codempleado is sent as an empty
            // string.
            return bd.EjecutarSP("spRhRelacionLaboral_Consultar", iParam);
        }

        public void Sincronizar(int codempresa, string codempleado, string usuario, string pc) {
            DBDatos bd = new DBDatos();
            SqlParameter[] iParam = new SqlParameter[] {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? "" }
            };
            // The result is ignored; usuario and pc are both capped at VarChar(50).
            bd.EjecutarSP("spRhRelacionLaboral_Sincronizar", iParam);
        }

        public void Reingresar(int codempresa, string codempleado, DateTime fecha,
            string usuario, string pc, string motivo, Guid operacion) {
            DBDatos bd = new DBDatos();
            SqlParameter[] iParam = new SqlParameter[] {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" },
                new SqlParameter("@fechaEntrada", SqlDbType.Date) { Value = fecha },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50) { Value = pc ?? "" },
                new SqlParameter("@motivo", SqlDbType.VarChar, 250) { Value = motivo ?? "" },
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier) { Value = operacion }
            };
            // fecha is sent as @fechaEntrada and operacion as @idoperacion; the result is ignored.
            bd.EjecutarSP("spRhRelacionLaboral_Reingresar", iParam);
        }
    }
}
