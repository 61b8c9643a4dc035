/*
 * Runs spFormulario103 for one company, month and year, with three amounts, through
 * DBDatos.EjecutarSPTabla, and returns a single DataTable. Each amount is sent as a Decimal
 * parameter with precision 18 and scale 2, and the period values as Int.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class Formulario103
    {
        public DataTable ObtenerCasilleros(int codempresa, int mes, int anio, decimal pagoPrevio, decimal interesMora, decimal multa)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();

            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@mes", SqlDbType.Int) { Value = mes },
                new SqlParameter("@anio", SqlDbType.Int) { Value = anio },
                new SqlParameter("@pagoPrevio", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = pagoPrevio },
                new SqlParameter("@interesMora", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = interesMora },
                new SqlParameter("@multa", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = multa }
            };

            return db.EjecutarSPTabla("spFormulario103", parametros);
        }
    }
}
