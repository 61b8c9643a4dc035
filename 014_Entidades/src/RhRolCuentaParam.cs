/*
 * Reads and updates the account code linked to each concepto of a company in RhRolCuentaParam.
 * ObtenerTodos lists all conceptos, and ActualizarCuenta sets the code of one.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhRolCuentaParam
    {
        // ---------------------------------------------------------
        // CONSULTAR TODOS LOS CONCEPTOS DE UNA EMPRESA
        // ---------------------------------------------------------
        public DataTable ObtenerTodos(int codEmpresa)
        {
            DBDatos obj = new DBDatos();
            // ISNULL turns a missing codcuenta into an empty string, so every row has text in that
            // column.
            string sql = "SELECT concepto, nombreCuenta, ISNULL(codcuenta,'') AS codcuenta, activo " +
                         "FROM RhRolCuentaParam " +
                         "WHERE codempresa = " + codEmpresa +
                         " ORDER BY concepto";

            return obj.DatosTabla(sql);
        }

        // ---------------------------------------------------------
        // ACTUALIZAR CUENTA ASOCIADA A UN CONCEPTO
        // ---------------------------------------------------------
        public void ActualizarCuenta(int codEmpresa, string concepto, string codcuenta)
        {
            DBDatos obj = new DBDatos();

            // Quotes are doubled and null becomes empty before the SQL is built, so a null
            // codcuenta is stored as an empty string, not NULL.
            concepto = (concepto ?? "").Replace("'", "''");
            codcuenta = (codcuenta ?? "").Replace("'", "''");

            // Only an existing concepto row changes; if none matches, no row is added.
            string sql = "UPDATE RhRolCuentaParam SET " +
                         "codcuenta = '" + codcuenta + "' " +
                         "WHERE codempresa = " + codEmpresa +
                         "  AND concepto   = '" + concepto + "'";

            obj.ActualizarTabla(sql);
        }


    }
}
