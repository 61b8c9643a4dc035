/*
 * Collects a company, month and year, two prior credit amounts, a previous payment and a flag, and
 * runs spFormulario104 through EjecutarSPTabla to get one DataTable. The amounts go as Decimal
 * with precision 18 and scale 2. ventas0ConCredito goes as a SQL bit, so true arrives as 1 and
 * false as 0.
 */
using System;
using System.Data.SqlClient;
using System.Data;


namespace Entidades
{
    public class Formulario104
    {
        public DataTable ObtenerCasilleros(int codempresa, int mes, int anio,
                                            decimal creditoAntAdq, decimal creditoAntRet,
                                            decimal pagoPrevio, bool ventas0ConCredito)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();

            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@mes", SqlDbType.Int) { Value = mes },
                new SqlParameter("@anio", SqlDbType.Int) { Value = anio },
                new SqlParameter("@creditoAntAdq", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = creditoAntAdq },
                new SqlParameter("@creditoAntRet", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = creditoAntRet },
                new SqlParameter("@pagoPrevio", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = pagoPrevio },
                new SqlParameter("@ventas0ConCredito", SqlDbType.Bit) { Value = ventas0ConCredito }
            };

            return db.EjecutarSPTabla("spFormulario104", parametros);
        }
    }
}
