/*
 * Runs spFormulario104V2 with the period, three amounts and two optional sales figures, and
 * returns the procedure's DataSet, which can hold several tables. Where Formulario104 takes a
 * single bit flag, this one takes two nullable amounts. The two helpers give every amount the same
 * Decimal shape with precision 18 and scale 2, and differ only in how they handle a missing value.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Version multi-tabla del Formulario 104. Devuelve un DataSet.
    /// </summary>
    public class Formulario104V2
    {
        public DataSet Obtener(int codempresa, int mes, int anio,
                                decimal creditoAntAdq, decimal creditoAntRet,
                                decimal pagoPrevio,
                                decimal? ventas0BrutoConCredito,
                                decimal? ventas0NcConCredito)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();

            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@mes", SqlDbType.Int) { Value = mes },
                new SqlParameter("@anio", SqlDbType.Int) { Value = anio },
                DecimalParameter("@creditoAntAdq", creditoAntAdq),
                DecimalParameter("@creditoAntRet", creditoAntRet),
                DecimalParameter("@pagoPrevio", pagoPrevio),
                NullableDecimalParameter("@ventas0BrutoConCredito", ventas0BrutoConCredito),
                NullableDecimalParameter("@ventas0NcConCredito", ventas0NcConCredito)
            };

            return db.EjecutarSP("spFormulario104V2", parametros);
        }

        private SqlParameter DecimalParameter(string nombre, decimal valor)
        {
            return new SqlParameter(nombre, SqlDbType.Decimal)
            {
                Precision = 18,
                Scale = 2,
                Value = valor
            };
        }

        /// <summary>
        /// A null amount is sent as DBNull.Value, so the procedure receives SQL NULL and can tell
        /// "not given" apart from zero. The cast to object lets both branches of the conditional
        /// share one type.
        /// </summary>
        private SqlParameter NullableDecimalParameter(string nombre, decimal? valor)
        {
            return new SqlParameter(nombre, SqlDbType.Decimal)
            {
                Precision = 18,
                Scale = 2,
                Value = valor.HasValue ? (object)valor.Value : DBNull.Value
            };
        }
    }
}
