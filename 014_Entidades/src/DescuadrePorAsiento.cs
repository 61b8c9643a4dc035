/*
 * Lists the mismatches of one month for a company, optionally narrowed to a section, and repairs
 * one voucher through a stored procedure that returns a result table. Listar lets errors reach the
 * caller, while Reparar turns any exception into a one-row table, so failures of a repair arrive
 * as data. Each call opens its own DBDatos, and no state is kept between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class DescuadrePorAsiento
    {
        public DescuadrePorAsiento() { }

        /// <summary>
        /// A null or empty seccion is sent as DBNull, unlike the empty-string defaults used by the
        /// repair methods of DescuadreContable. The object cast lets both branches of the
        /// conditional share one type.
        /// </summary>
        public DataTable Listar(int anio, int mes, int codempresa, string seccion)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@anio",       SqlDbType.Int)        { Value = anio },
                new SqlParameter("@mes",        SqlDbType.Int)        { Value = mes },
                new SqlParameter("@codempresa", SqlDbType.Int)        { Value = codempresa },
                new SqlParameter("@seccion",    SqlDbType.VarChar, 40)
                {
                    Value = string.IsNullOrEmpty(seccion) ? (object)DBNull.Value : seccion
                },
            };
            // A failed query throws to the caller instead of passing for a month with no
            // mismatches.
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_PorAsiento_Listar", parameters);
        }

        /// <summary>
        /// anio and ejercicio are sent as separate values. A null diferencia and an empty codcuenta
        /// go as DBNull, forzar goes as bit 1 or 0, and a null or empty usuario becomes
        /// DESCONOCIDO, whereas a null tipo_fix becomes an empty string.
        /// </summary>
        public DataTable Reparar(
            int numerocomprobante,
            int mes,
            int anio,
            int ejercicio,
            int codempresa,
            string tipo_fix,
            string usuario,
            decimal? diferencia,
            string codcuenta,
            bool forzar)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@numerocomprobante", SqlDbType.Int)        { Value = numerocomprobante },
                    new SqlParameter("@mes",               SqlDbType.Int)        { Value = mes },
                    new SqlParameter("@anio",              SqlDbType.Int)        { Value = anio },
                    new SqlParameter("@ejercicio",         SqlDbType.Int)        { Value = ejercicio },
                    new SqlParameter("@codempresa",        SqlDbType.Int)        { Value = codempresa },
                    new SqlParameter("@tipo_fix",          SqlDbType.VarChar, 50){ Value = tipo_fix ?? "" },
                    new SqlParameter("@usuario",           SqlDbType.VarChar,100){ Value = string.IsNullOrEmpty(usuario) ? "DESCONOCIDO" : usuario },
                    new SqlParameter("@forzar",            SqlDbType.Bit)        { Value = forzar ? 1 : 0 },
                    new SqlParameter("@codcuenta",         SqlDbType.VarChar, 20){
                        Value = string.IsNullOrEmpty(codcuenta) ? (object)DBNull.Value : codcuenta },
                    new SqlParameter("@diferencia",        SqlDbType.Decimal)    { Value = diferencia.HasValue ? (object)diferencia.Value : DBNull.Value },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                return obj.EjecutarSPTabla("spDescuadre_PorAsiento_Reparar", parameters);
            }
            catch (Exception ex)
            {
                // On any exception this builds a one-row table with ERROR in resultado, the
                // exception message in mensaje and a null numerocomprobante_ajuste, so the caller
                // receives the failure as data instead of an exception.
                DataTable err = new DataTable();
                err.Columns.Add("resultado", typeof(string));
                err.Columns.Add("mensaje",   typeof(string));
                err.Columns.Add("numerocomprobante_ajuste", typeof(object));
                err.Rows.Add("ERROR", ex.Message, DBNull.Value);
                return err;
            }
        }
    }
}
