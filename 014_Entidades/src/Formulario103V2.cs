/*
 * Sends the same company, month, year and three amounts as Formulario103, but to spFormulario103V2
 * through EjecutarSP. EjecutarSP returns a DataSet, so the procedure's result can span several
 * tables. DecimalParameter builds each amount parameter with precision 18 and scale 2, so the
 * three amount declarations cannot drift apart.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Version multi-tabla del Formulario 103. Devuelve un DataSet.
    /// </summary>
    public class Formulario103V2
    {
        public DataSet Obtener(int codempresa, int mes, int anio,
                                decimal pagoPrevio, decimal interesMora, decimal multa)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();

            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int)   { Value = codempresa },
                new SqlParameter("@mes",        SqlDbType.Int)   { Value = mes },
                new SqlParameter("@anio",       SqlDbType.Int)   { Value = anio },
                DecimalParameter("@pagoPrevio",   pagoPrevio),
                DecimalParameter("@interesMora",  interesMora),
                DecimalParameter("@multa",        multa)
            };

            return db.EjecutarSP("spFormulario103V2", parametros);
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
    }
}
