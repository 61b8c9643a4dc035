/*
 * Reports payroll half-month periods for one company and year, and drives their accounting through
 * stored procedures. ObtenerPeriodos builds one row per month from RhRolQuincena and Comprobante
 * and derives a status text. The other methods wrap stored procedures with typed SqlParameters, so
 * their inputs are never concatenated into SQL. The class holds no state: each call creates its
 * own DBDatos and passes a null user as "".
 */
using System.Data;
using DBAccess;
namespace Entidades
{
    public class RhRolQuincenaContabilidad
    {
        public DataTable ObtenerPeriodos(int codempresa, int anio)
        {
            DBDatos dbDatos = new DBDatos();
            // The CTE groups non-annulled RhRolQuincena rows by month. Each MAX(CASE…) picks a
            // column of the quincena 1 or 2 row, with 0 standing for no such row; with several
            // matching rows, each column takes its own maximum. Months with no rows at all never
            // appear. The qua lookup takes the highest non-reversed 'QUA' voucher whose nroorigen
            // equals RolQ1. The qui lookup takes the highest non-reversed 'QUI' voucher for the
            // same month and year.
            string sqlQuery =
                "WITH p AS ( " +
                "SELECT r.codempresa,r.anio,r.mes, " +
                "RolQ1=MAX(CASE WHEN r.quincena=1 AND r.anulado=0 THEN r.codRolQuincena ELSE 0 END), " +
                "TotalQ1=MAX(CASE WHEN r.quincena=1 AND r.anulado=0 THEN r.total ELSE 0 END), " +
                "Q1Pagada=MAX(CASE WHEN r.quincena=1 AND r.anulado=0 THEN r.pagado ELSE 0 END), " +
                "Q1Contabilizada=MAX(CASE WHEN r.quincena=1 AND r.anulado=0 THEN r.contabilizado ELSE 0 END), " +
                "ComprobanteQ1=MAX(CASE WHEN r.quincena=1 AND r.anulado=0 THEN r.numeroComprobante ELSE 0 END), " +
                "RolQ2=MAX(CASE WHEN r.quincena=2 AND r.anulado=0 THEN r.codRolQuincena ELSE 0 END), " +
                "TotalQ2=MAX(CASE WHEN r.quincena=2 AND r.anulado=0 THEN r.total ELSE 0 END), " +
                "Q2Pagada=MAX(CASE WHEN r.quincena=2 AND r.anulado=0 THEN r.pagado ELSE 0 END), " +
                "Q2Contabilizada=MAX(CASE WHEN r.quincena=2 AND r.anulado=0 THEN r.contabilizado ELSE 0 END), " +
                "ComprobanteQ2=MAX(CASE WHEN r.quincena=2 AND r.anulado=0 THEN r.numeroComprobante ELSE 0 END) " +
                "FROM RhRolQuincena r WHERE r.codempresa=" + codempresa.ToString() + " AND r.anio=" + anio.ToString() +
                " GROUP BY r.codempresa,r.anio,r.mes) " +
                "SELECT p.anio AS Anio,p.mes AS Mes,p.RolQ1,p.TotalQ1,p.Q1Pagada,p.Q1Contabilizada, " +
                "ComprobanteQUA=ISNULL(qua.numerocomprobante,0), " +
                "p.RolQ2,p.TotalQ2,p.Q2Pagada,p.Q2Contabilizada, " +
                "ComprobanteQUI=ISNULL(qui.numerocomprobante,0), " +
                "Estado=CASE " +
                "WHEN ISNULL(qui.numerocomprobante,0)>0 THEN 'CERRADO V2' " +
                "WHEN p.RolQ2>0 AND p.Q2Pagada=1 AND ISNULL(qua.numerocomprobante,0)>0 THEN 'LISTO PARA CIERRE V2' " +
                "WHEN ISNULL(qua.numerocomprobante,0)>0 THEN 'Q1 CONTABILIZADA (QUA)' " +
                "WHEN p.RolQ1>0 AND p.Q1Pagada=1 THEN 'Q1 PAGADA SIN QUA' " +
                "WHEN p.RolQ1>0 THEN 'Q1 SIN PAGAR' ELSE 'SIN Q1' END " +
                "FROM p " +
                "OUTER APPLY (SELECT TOP 1 c.numerocomprobante FROM Comprobante c " +
                "WHERE c.codempresa=p.codempresa AND c.origen='QUA' AND c.nroorigen=p.RolQ1 " +
                "AND ISNULL(c.ReversadoPor,0)=0 ORDER BY c.numerocomprobante DESC) qua " +
                "OUTER APPLY (SELECT TOP 1 c.numerocomprobante FROM Comprobante c " +
                "WHERE c.codempresa=p.codempresa AND c.origen='QUI' AND c.mes=p.mes AND c.[año]=p.anio " +
                "AND ISNULL(c.ReversadoPor,0)=0 ORDER BY c.numerocomprobante DESC) qui " +
                "ORDER BY p.anio DESC,p.mes DESC";
            // Estado takes the first WHEN that matches. For example, RolQ1=15, Q1Pagada=1 and no
            // QUA or QUI voucher gives 'Q1 PAGADA SIN QUA'. If a QUA voucher then exists, RolQ2>0
            // and Q2Pagada=1, the result becomes 'LISTO PARA CIERRE V2'. Any QUI voucher makes it
            // 'CERRADO V2' whatever the other values are.
            return dbDatos.DatosTabla(sqlQuery);
        }

        public DataTable ValidarCuentasAportesQuincena(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            System.Data.SqlClient.SqlParameter[] p = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
            };
            // Uses EjecutarSPTabla and returns a single DataTable, unlike the other procedure
            // wrappers, which return a DataSet.
            return dbDatos.EjecutarSPTabla("spRhValidarCuentasAportesQuincena", p);
        }

        /// <summary>
        /// Sends the payroll id, the fiscal year, a fixed voucher type of "DIAR" and the user as
        /// VarChar(20).
        /// </summary>
        public DataSet ContabilizarQ1(int codRolQuincena, int ejercicio, string usuario)
        {
            DBDatos dbDatos = new DBDatos();
            System.Data.SqlClient.SqlParameter[] p = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@codRolQuincena", SqlDbType.Int) { Value = codRolQuincena },
                new System.Data.SqlClient.SqlParameter("@ejercicio", SqlDbType.Int) { Value = ejercicio },
                new System.Data.SqlClient.SqlParameter("@codtipocomprobante", SqlDbType.VarChar, 5) { Value = "DIAR" },
                new System.Data.SqlClient.SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" }
            };
            // Returns whatever DataSet the procedure produces; nothing here reads or checks it.
            return dbDatos.EjecutarSP("spRhContabilizarPagoQuincenaQUA_V2", p);
        }

        public DataSet CerrarMesV2(int codempresa, int mes, int anio, string usuario)
        {
            DBDatos dbDatos = new DBDatos();
            System.Data.SqlClient.SqlParameter[] p = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new System.Data.SqlClient.SqlParameter("@mes", SqlDbType.Int) { Value = mes },
                new System.Data.SqlClient.SqlParameter("@anio", SqlDbType.Int) { Value = anio },
                new System.Data.SqlClient.SqlParameter("@ejercicio", SqlDbType.Int) { Value = anio },
                new System.Data.SqlClient.SqlParameter("@codtipocomprobante", SqlDbType.VarChar, 5) { Value = "DIAR" },
                new System.Data.SqlClient.SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" }
            };
            return dbDatos.EjecutarSP("spRhContabilizarRolMensualQuincenaV3", p);
        }

        /// <summary>
        /// Takes only company, month, year and user; unlike CerrarMesV2, it passes no fiscal year
        /// or voucher type.
        /// </summary>
        public DataSet RevertirCierreV2(int codempresa, int mes, int anio, string usuario)
        {
            DBDatos dbDatos = new DBDatos();
            System.Data.SqlClient.SqlParameter[] p = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new System.Data.SqlClient.SqlParameter("@mes", SqlDbType.Int) { Value = mes },
                new System.Data.SqlClient.SqlParameter("@anio", SqlDbType.Int) { Value = anio },
                new System.Data.SqlClient.SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" }
            };
            return dbDatos.EjecutarSP("spRhRevertirCierreRolMensualQuincenaV3", p);
        }

        /// <summary>
        /// Identifies the period by payroll id alone, as ContabilizarQ1 does, and passes only the
        /// user with it.
        /// </summary>
        public DataSet RevertirQ1(int codRolQuincena, string usuario)
        {
            DBDatos dbDatos = new DBDatos();
            System.Data.SqlClient.SqlParameter[] p = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@codRolQuincena", SqlDbType.Int) { Value = codRolQuincena },
                new System.Data.SqlClient.SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = usuario ?? "" }
            };
            return dbDatos.EjecutarSP("spRhRevertirPagoQuincenaQUA_V2", p);
        }
    }
}
