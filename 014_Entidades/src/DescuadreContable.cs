/*
 * Exposes eleven mismatch checks as stored-procedure calls that return DataTables, plus one
 * further check by voucher, one inline query for the lines of a single voucher, and six repair
 * procedures that return an int. Each check builds its SqlParameter array, creates a fresh DBDatos
 * and passes the procedure name to EjecutarSPTablaPropagaError. Most checks take only company and
 * year, and a few add a tolerance or a family list. Each repair sends an EXEC text with named
 * parameters through EjecutarSqlParametrizado and swallows any exception. The class holds no
 * fields, so calls share no state and need no particular order.
 */
using DBAccess;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Data access for the accounting diagnostics. Every method opens its own DBDatos and passes
    /// company and year. A failed stored-procedure list is thrown to the caller, while repairs
    /// come back as -1.
    /// </summary>
    public class DescuadreContable
    {
        public DescuadreContable() { }

        /// <summary>
        /// Master check, and the only one with a family filter. A null familias is sent as an empty
        /// string rather than DBNull, so the procedure always receives a string, and tolerancia
        /// goes through exactly as given.
        /// </summary>
        public DataTable Listar(int codempresa, int anio, string familias, decimal tolerancia)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
                new SqlParameter("@familias",   SqlDbType.VarChar, 500) { Value = familias ?? "" },
                new SqlParameter("@tolerancia", SqlDbType.Decimal) { Value = tolerancia },
            };

            // A failed query throws to the caller instead of passing for a year with no
            // mismatches.
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_Master", parameters);
        }

        /// <summary>
        /// Uses the same company, year and tolerance values as Listar but has no family filter. The
        /// tolerance is forwarded untouched, so whatever zero or a negative value means is decided
        /// by the procedure.
        /// </summary>
        public DataTable ListarAsientoVsDocumento(int codempresa, int anio, decimal tolerancia)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
                new SqlParameter("@tolerancia", SqlDbType.Decimal) { Value = tolerancia },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_AsientoVsDocumento", parameters);
        }

        /// <summary>
        /// This check and the ones that follow, through ListarPlanMonetario, share one shape. Only
        /// company and year are sent, and nothing thrown by EjecutarSPTablaPropagaError is caught
        /// here, so the caller must handle it.
        /// </summary>
        public DataTable ListarNCSeguroCaja(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_NCSeguroCaja", parameters);
        }

        public DataTable ListarReversos(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_Reversos", parameters);
        }

        public DataTable ListarCajaVsBanco(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_CajaVsBanco", parameters);
        }

        public DataTable ListarCancelPairDEV(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_CancelPairDEV", parameters);
        }

        /// <summary>
        /// The matching repair is RepararCajaSaldo, which calls spReparar_CajaSaldo and targets a
        /// single cash-box code rather than a whole year.
        /// </summary>
        public DataTable ListarCajaSaldo(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_CajaSaldo", parameters);
        }

        public DataTable ListarSaldoCuentaPeriodo(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_SaldoCuentaPeriodo", parameters);
        }

        public DataTable ListarCobroRecaudacion(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_CobroRecaudacion", parameters);
        }

        /// <summary>
        /// The matching repair is RepararCuentaBanco, which takes one bank account code.
        /// </summary>
        public DataTable ListarCuentaBanco(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_CuentaBanco", parameters);
        }

        /// <summary>
        /// The matching repair is RepararPlanMonetario, which takes one account code.
        /// </summary>
        public DataTable ListarPlanMonetario(int codempresa, int anio)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@anio",       SqlDbType.Int) { Value = anio },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDescuadre_PlanMonetario", parameters);
        }

        // Detalle de un asiento por numero de comprobante.
        public DataTable ObtenerDetalleComprobante(int codempresa, int numerocomprobante)
        {
            // Any exception returns an empty DataTable with no columns at all. A caller therefore
            // cannot tell an error from a voucher with no lines, and must not assume the columns
            // exist before reading them.
            try
            {
                // Both filters are ints formatted with ToString and concatenated into the text.
                // For example, company 1 and voucher 250 give the filters dc.codempresa = 1 and
                // dc.numerocomprobante = 250. The LEFT JOIN also matches on codempresa and keeps
                // lines whose account is missing from PlanContable, labelling them '(cuenta no
                // encontrada)'. Rows come back in registro order.
                string sSQL =
                    "SELECT dc.codcuenta,        " +
                    "       ISNULL(pc.descripcion, '(cuenta no encontrada)') AS descripcioncuenta,        " +
                    "       dc.debe, dc.haber, dc.auxiliard, dc.codcentrocostos   " +
                    "FROM dbo.DetalleComprobante dc   " +
                    "LEFT JOIN dbo.PlanContable pc          " +
                    "       ON pc.codempresa = dc.codempresa         AND pc.codcuenta  = dc.codcuenta  " +
                    "WHERE dc.codempresa        = " + codempresa.ToString() +
                    "   AND dc.numerocomprobante = " + numerocomprobante.ToString() +
                    " ORDER BY dc.registro";
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                // Goes through DatosTabla, the plain-text path, with no parameter array, unlike
                // every other method here.
                return obj.DatosTabla(sSQL);
            }
            catch { return new DataTable(); }
        }

        public DataTable ListarAsientoDescuadrado_v2(int codempresa, int anio, decimal tolerancia)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ejercicio",  SqlDbType.Int) { Value = anio },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@tolerancia", SqlDbType.Decimal) { Value = tolerancia },
            };
            DBAccess.DBDatos obj = new DBAccess.DBDatos();
            return obj.EjecutarSPTablaPropagaError("spDetalleComprobante_Descuadrados_v2", parameters);
        }

        /// <summary>
        /// Every repair follows this pattern. A null usuario becomes DESCONOCIDO, but an empty one
        /// is sent as it is. Any exception returns -1 and its details are dropped, so the caller
        /// sees only the number; any other result comes straight from EjecutarSqlParametrizado.
        /// </summary>
        public int RepararNCSeguroCaja_Vincular(int codempresa, int codDevolucionFactura, string usuario)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@codempresa",          SqlDbType.Int)      { Value = codempresa },
                    new SqlParameter("@codDevolucionFactura", SqlDbType.Int)     { Value = codDevolucionFactura },
                    new SqlParameter("@usuario",             SqlDbType.VarChar,50) { Value = usuario ?? "DESCONOCIDO" },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                // The EXEC statement lists its arguments by position, so their order in this
                // string must match the procedure's own parameter order. The SqlParameter names
                // only bind the values to the placeholders.
                return obj.EjecutarSqlParametrizado(
                    "EXEC dbo.spReparar_NCSeguroCaja @codempresa, @codDevolucionFactura, @usuario", parameters);
            }
            catch { return -1; }
        }

        /// <summary>
        /// codmovimiento is a long and is sent as BigInt, so movement ids beyond the int range pass
        /// through intact, while the refund id stays an Int.
        /// </summary>
        public int RepararMCBan1AsDev(int codempresa, long codmovimiento, int codDevolucionFactura, string usuario)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@codempresa",          SqlDbType.Int)      { Value = codempresa },
                    new SqlParameter("@codmovimiento",       SqlDbType.BigInt)   { Value = codmovimiento },
                    new SqlParameter("@codDevolucionFactura", SqlDbType.Int)     { Value = codDevolucionFactura },
                    new SqlParameter("@usuario",             SqlDbType.VarChar,50) { Value = usuario ?? "DESCONOCIDO" },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                return obj.EjecutarSqlParametrizado(
                    "EXEC dbo.spReparar_MCBan1AsDev @codempresa, @codmovimiento, @codDevolucionFactura, @usuario", parameters);
            }
            catch { return -1; }
        }

        /// <summary>
        /// A null codcaja is sent as an empty string rather than DBNull, in a VarChar parameter
        /// declared with size 10.
        /// </summary>
        public int RepararCajaSaldo(int codempresa, string codcaja, string usuario)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@codempresa",  SqlDbType.Int)        { Value = codempresa },
                    new SqlParameter("@codcaja",     SqlDbType.VarChar, 10){ Value = codcaja ?? "" },
                    new SqlParameter("@usuario",     SqlDbType.VarChar, 50){ Value = usuario ?? "DESCONOCIDO" },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                return obj.EjecutarSqlParametrizado(
                    "EXEC dbo.spReparar_CajaSaldo @codempresa, @codcaja, @usuario", parameters);
            }
            catch { return -1; }
        }

        public int RepararCancelPairAnularI(int codempresa, long codmovimientoI, long codmovimientoE, string usuario)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@codempresa",     SqlDbType.Int)      { Value = codempresa },
                    new SqlParameter("@codmovimientoI", SqlDbType.BigInt)   { Value = codmovimientoI },
                    new SqlParameter("@codmovimientoE", SqlDbType.BigInt)   { Value = codmovimientoE },
                    new SqlParameter("@usuario",        SqlDbType.VarChar,50){ Value = usuario ?? "DESCONOCIDO" },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                return obj.EjecutarSqlParametrizado(
                    "EXEC dbo.spReparar_CancelPairAnularI @codempresa, @codmovimientoI, @codmovimientoE, @usuario", parameters);
            }
            catch { return -1; }
        }

        /// <summary>
        /// Same shape as RepararCajaSaldo, with the bank account code in place of the cash-box
        /// code; a null code is likewise sent as an empty string.
        /// </summary>
        public int RepararCuentaBanco(int codempresa, string codcuentabancaria, string usuario)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@codempresa",          SqlDbType.Int)         { Value = codempresa },
                    new SqlParameter("@codcuentabancaria",   SqlDbType.VarChar, 10) { Value = codcuentabancaria ?? "" },
                    new SqlParameter("@usuario",             SqlDbType.VarChar, 50) { Value = usuario ?? "DESCONOCIDO" },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                return obj.EjecutarSqlParametrizado(
                    "EXEC dbo.spReparar_CuentaBanco @codempresa, @codcuentabancaria, @usuario", parameters);
            }
            catch { return -1; }
        }

        /// <summary>
        /// The account code parameter is sized 20, twice the size of the cash-box and bank codes,
        /// and a null code becomes an empty string.
        /// </summary>
        public int RepararPlanMonetario(int codempresa, string codcuenta, string usuario)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@codempresa",  SqlDbType.Int)        { Value = codempresa },
                    new SqlParameter("@codcuenta",   SqlDbType.VarChar, 20){ Value = codcuenta ?? "" },
                    new SqlParameter("@usuario",     SqlDbType.VarChar, 50){ Value = usuario ?? "DESCONOCIDO" },
                };
                DBAccess.DBDatos obj = new DBAccess.DBDatos();
                return obj.EjecutarSqlParametrizado(
                    "EXEC dbo.spReparar_PlanMonetario @codempresa, @codcuenta, @usuario", parameters);
            }
            catch { return -1; }
        }
    }
}
