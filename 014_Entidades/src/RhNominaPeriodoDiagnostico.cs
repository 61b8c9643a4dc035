/*
 * Runs the payroll period diagnosis procedure for a company month and gives static helpers to
 * reach its result tables and read the summary. The TABLA_ constants are the DataSet indexes those
 * helpers and callers use. ResumenTexto and ResumenEntero read from the first row of table
 * TABLA_RESUMEN.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;
using Entidades;

namespace Entidades
{
    public class RhNominaPeriodoDiagnostico
    {
        public const int TABLA_RESUMEN = 0;
        public const int TABLA_ROLES = 1;
        public const int TABLA_EMPLEADOS = 2;
        public const int TABLA_HORAS = 3;
        public const int TABLA_SALIDAS = 4;
        public const int TABLA_LICENCIAS = 5;
        public const int TABLA_DEPENDENCIAS = 6;
        public const int TABLA_MOTIVOS = 7;

        /// <summary>
        /// The three period values go as typed Int parameters through DBDatos.EjecutarSP.
        /// </summary>
        public DataSet Diagnosticar(int codempresa, int mes, int anio)
        {
            DBDatos db=new DBDatos();
            SqlParameter[] parametros=new SqlParameter[]{
                new SqlParameter("@codempresa",SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes",SqlDbType.Int){Value=mes},
                new SqlParameter("@anio",SqlDbType.Int){Value=anio}
            };
            return db.EjecutarSP("spRhNominaPeriodoDiagnostico",parametros);
        }

        /// <summary>
        /// Returns an empty table instead of failing when the DataSet is null or has too few
        /// tables, so callers can read Rows.Count without checks.
        /// </summary>
        public static DataTable Tabla(DataSet ds,int indice)
        {
            if(ds==null || ds.Tables.Count<=indice)
                return new DataTable();
            return ds.Tables[indice];
        }

        /// <summary>
        /// Falls back to porDefecto when the summary has no rows, lacks the column, or holds null.
        /// </summary>
        public static string ResumenTexto(DataSet ds,string columna,string porDefecto)
        {
            DataTable dt=Tabla(ds,TABLA_RESUMEN);
            if(dt.Rows.Count==0 || !dt.Columns.Contains(columna))
                return porDefecto;
            object val=dt.Rows[0][columna];
            return val!=null && val!=DBNull.Value ? val.ToString() : porDefecto;
        }

        /// <summary>
        /// Parses the value's text as an integer. Null, a missing column or text that does not
        /// parse gives 0, so "12" yields 12 while "12.0" or a value beyond int range yields 0.
        /// </summary>
        public static int ResumenEntero(DataSet ds,string columna)
        {
            DataTable dt=Tabla(ds,TABLA_RESUMEN);
            if(dt.Rows.Count==0 || !dt.Columns.Contains(columna))
                return 0;
            object val=dt.Rows[0][columna];
            if(val==null || val==DBNull.Value)
                return 0;
            int r;
            return int.TryParse(val.ToString(),out r) ? r : 0;
        }
    }
}
