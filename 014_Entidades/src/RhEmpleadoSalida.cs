/*
 * Keeps the data of one employee exit and runs the stored procedures for the exit and its
 * settlement through `DBDatos`. `Registrar` returns a new `idsalida`. `CalcularFiniquito` returns
 * a row of computed amounts. `GuardarFiniquito` stores those amounts under an `idsalida` and
 * returns an `idfiniquito`. `Contabilizar` and `AnularContabilizacion` then post or reverse that
 * `idfiniquito`. Only `Registrar` reads the instance properties; every other method works from its
 * own arguments, and each method opens a fresh `DBDatos`, so no connection state is shared between
 * calls.
 */
using System;
using DBAccess;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Entidad para gestión de salida/desvinculación de empleados
    /// </summary>
    public class RhEmpleadoSalida
    {
        /// <summary>
        /// `Registrar` returns the new id but does not write it back here, so this property stays 0
        /// unless the caller assigns the returned value.
        /// </summary>
        public int idsalida { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// Sent as VarChar(5) by every method that takes an employee code, so codes longer than
        /// five characters do not fit the parameter.
        /// </summary>
        public string codempleado { get; set; }
        public DateTime fechaSalida { get; set; }
        public DateTime fechaAvisoIess { get; set; }
        /// <summary>
        /// Sent as VarChar(2); `causaTexto` and `observacion` below go out as VarChar(80) and
        /// VarChar(250).
        /// </summary>
        public string codCausa { get; set; }
        public string causaTexto { get; set; }
        public string observacion { get; set; }

        /// <summary>
        /// Strings start empty and both dates start at 1 January 1900. An object used without
        /// setting every property then sends these values instead of null strings or
        /// `DateTime.MinValue`.
        /// </summary>
        public RhEmpleadoSalida()
        {
            codempleado = "";
            codCausa = "";
            causaTexto = "";
            observacion = "";
            fechaSalida = new DateTime(1900, 1, 1);
            fechaAvisoIess = new DateTime(1900, 1, 1);
        }

        // ---- Registrar salida del empleado ----
        public int Registrar(string usuario)
        {
            // Every parameter value comes from the instance properties except `usuario`, so the
            // properties must be filled before this call.
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",    SqlDbType.Int)    { Value = codempresa },
                new SqlParameter("@codempleado",   SqlDbType.VarChar, 5)  { Value = codempleado ?? "" },
                new SqlParameter("@fechaSalida",   SqlDbType.Date)        { Value = fechaSalida },
                new SqlParameter("@fechaAvisoIess",SqlDbType.Date)        { Value = fechaAvisoIess },
                new SqlParameter("@codCausa",      SqlDbType.VarChar, 2)  { Value = codCausa ?? "" },
                new SqlParameter("@causaTexto",    SqlDbType.VarChar, 80) { Value = causaTexto ?? "" },
                new SqlParameter("@observacion",   SqlDbType.VarChar, 250){ Value = observacion ?? "" },
                new SqlParameter("@usuario",       SqlDbType.VarChar, 50) { Value = usuario ?? "" }
            };

            DataSet ds = db.EjecutarSP("spRhEmpleadoSalida_Registrar", parametros);
            // Returns 0 when the procedure yields no DataSet, no table, or a first table with no
            // rows, so 0 means no id came back.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return 0;
            // Reads the `idsalida` column of the first row only. `Convert.ToInt32` throws if that
            // column is missing or holds DBNull.
            return Convert.ToInt32(ds.Tables[0].Rows[0]["idsalida"]);
        }

        // ---- Anular salida (reactivar empleado) ----
        public void Anular(int idsalida, string usuario, string motivo)
        {
            // Uses the `idsalida` argument, not the instance property of the same name, so the
            // object's own fields play no part here.
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@idsalida", SqlDbType.Int)          { Value = idsalida },
                new SqlParameter("@usuario",  SqlDbType.VarChar, 50)  { Value = usuario ?? "" },
                new SqlParameter("@motivo",   SqlDbType.VarChar, 250) { Value = motivo ?? "" }
            };
            // The returned DataSet is discarded, so the caller gets no confirmation beyond the
            // absence of an exception.
            db.EjecutarSP("spRhEmpleadoSalida_Anular", parametros);
        }

        // ---- Historial de salidas ----
        public DataTable Historial(int codempresa, string codempleado)
        {
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",  SqlDbType.Int)        { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" }
            };
            // Returns whatever `EjecutarSPTabla` gives back, with no null or empty check.
            return db.EjecutarSPTabla("spRhEmpleadoSalida_Historial", parametros);
        }

        // ---- Calcular valores del finiquito ----
        /// <summary>
        /// Calcula los valores del finiquito del empleado a la fecha de salida y causa indicadas.
        /// </summary>
        public DataRow CalcularFiniquito(int codempresa, string codempleado, DateTime fechaSalida, string codCausa)
        {
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int)   { Value = codempresa },
                new SqlParameter("@codempleado",SqlDbType.VarChar,5){ Value = codempleado ?? "" },
                new SqlParameter("@fechaSalida",SqlDbType.Date)        { Value = fechaSalida },
                new SqlParameter("@codCausa",  SqlDbType.VarChar, 2)  { Value = codCausa ?? "" }
            };

            // Only the first row of the result is used; any further rows are ignored.
            DataTable dt = db.EjecutarSPTabla("spRhEmpleadoFiniquito_Calcular", parametros);
            // A null table or an empty result both give null, so callers must check before reading
            // columns.
            if (dt == null || dt.Rows.Count == 0) return null;
            // The returned row still belongs to its DataTable, so its column names are whatever
            // the procedure produced.
            return dt.Rows[0];
        }

        // ---- Guardar finiquito ----
        public int GuardarFiniquito(int idsalida, int codempresa, string codempleado,
                                    DateTime fechaEntrada, DateTime fechaSalida, string codCausa,
                                    decimal aniosServicio, decimal sueldo, int diasTrabajadosMes,
                                    decimal sueldoProporcional, decimal decimoTercero, decimal decimoCuarto,
                                    decimal vacaciones, decimal bonifDesahucio, decimal indemnizacion,
                                    decimal otrosIngresos, decimal descuentos, decimal totalFiniquito,
                                    string usuario)
        {
            // Every value is sent exactly as passed. `totalFiniquito` is taken from the caller and
            // is not summed here from the other amounts.
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@idsalida",         SqlDbType.Int)        { Value = idsalida },
                new SqlParameter("@codempresa",       SqlDbType.Int)        { Value = codempresa },
                new SqlParameter("@codempleado",      SqlDbType.VarChar,5)  { Value = codempleado ?? "" },
                new SqlParameter("@fechaEntrada",     SqlDbType.Date)       { Value = fechaEntrada },
                new SqlParameter("@fechaSalida",      SqlDbType.Date)       { Value = fechaSalida },
                new SqlParameter("@codCausa",         SqlDbType.VarChar,2)  { Value = codCausa ?? "" },
                new SqlParameter("@aniosServicio",    SqlDbType.Decimal)    { Precision=9,  Scale=4, Value = aniosServicio },
                new SqlParameter("@sueldo",           SqlDbType.Decimal)    { Precision=18, Scale=2, Value = sueldo },
                new SqlParameter("@diasTrabajadosMes",SqlDbType.Int)        { Value = diasTrabajadosMes },
                new SqlParameter("@sueldoProporcional",SqlDbType.Decimal)   { Precision=18, Scale=2, Value = sueldoProporcional },
                new SqlParameter("@decimoTercero",    SqlDbType.Decimal)    { Precision=18, Scale=2, Value = decimoTercero },
                new SqlParameter("@decimoCuarto",     SqlDbType.Decimal)    { Precision=18, Scale=2, Value = decimoCuarto },
                new SqlParameter("@vacaciones",       SqlDbType.Decimal)    { Precision=18, Scale=2, Value = vacaciones },
                new SqlParameter("@bonifDesahucio",   SqlDbType.Decimal)    { Precision=18, Scale=2, Value = bonifDesahucio },
                new SqlParameter("@indemnizacion",    SqlDbType.Decimal)    { Precision=18, Scale=2, Value = indemnizacion },
                new SqlParameter("@otrosIngresos",    SqlDbType.Decimal)    { Precision=18, Scale=2, Value = otrosIngresos },
                new SqlParameter("@descuentos",       SqlDbType.Decimal)    { Precision=18, Scale=2, Value = descuentos },
                new SqlParameter("@totalFiniquito",   SqlDbType.Decimal)    { Precision=18, Scale=2, Value = totalFiniquito },
                new SqlParameter("@usuario",          SqlDbType.VarChar,50) { Value = usuario ?? "" }
            };

            DataSet ds = db.EjecutarSP("spRhEmpleadoFiniquito_Guardar", parametros);
            // Same contract as `Registrar`: 0 when no row comes back; otherwise the first row's
            // `idfiniquito`, which `Contabilizar` and `AnularContabilizacion` take as their key.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return 0;
            return Convert.ToInt32(ds.Tables[0].Rows[0]["idfiniquito"]);
        }

        // ---- Finiquitos por empleado ----
        public DataTable FiniquitosPorEmpleado(int codempresa, string codempleado)
        {
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",  SqlDbType.Int)        { Value = codempresa },
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5) { Value = codempleado ?? "" }
            };
            // Returned without checks, like `Historial`.
            return db.EjecutarSPTabla("spRhEmpleadoFiniquito_PorEmpleado", parametros);
        }

        // ---- Verificar cuentas configuradas para el finiquito ----
        /// <summary>
        /// Devuelve el estado de las cuentas configuradas para los valores del finiquito.
        /// </summary>
        public DataTable VerificarCuentas(int codempresa, decimal sueldoProp,
            decimal decimoTercero, decimal decimoCuarto, decimal vacaciones,
            decimal bonifDesahucio, decimal indemnizacion,
            decimal otrosIngresos, decimal descuentos)
        {
            // Takes the same amount set that `GuardarFiniquito` stores, minus years, salary, days
            // and total. The proportional salary is sent under the name `@sueldoProp`, not
            // `@sueldoProporcional`.
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",   SqlDbType.Int)  { Value = codempresa },
                new SqlParameter("@sueldoProp",   SqlDbType.Decimal) { Precision=18, Scale=2, Value = sueldoProp },
                new SqlParameter("@decimoTercero",SqlDbType.Decimal) { Precision=18, Scale=2, Value = decimoTercero },
                new SqlParameter("@decimoCuarto", SqlDbType.Decimal) { Precision=18, Scale=2, Value = decimoCuarto },
                new SqlParameter("@vacaciones",   SqlDbType.Decimal) { Precision=18, Scale=2, Value = vacaciones },
                new SqlParameter("@bonifDesahucio",SqlDbType.Decimal){ Precision=18, Scale=2, Value = bonifDesahucio },
                new SqlParameter("@indemnizacion",SqlDbType.Decimal) { Precision=18, Scale=2, Value = indemnizacion },
                new SqlParameter("@otrosIngresos",SqlDbType.Decimal) { Precision=18, Scale=2, Value = otrosIngresos },
                new SqlParameter("@descuentos",   SqlDbType.Decimal) { Precision=18, Scale=2, Value = descuentos }
            };
            // The table is returned as produced by the procedure; this method does not inspect it.
            return db.EjecutarSPTabla("spRhFiniquito_VerificarCuentas", parametros);
        }

        // ---- Contabilizar finiquito ----
        /// <summary>
        /// Ejecuta el SP de contabilización del finiquito y devuelve el número de comprobante.
        /// Tipo comprobante por defecto: DIAR.
        /// </summary>
        public int Contabilizar(int codempresa, int idfiniquito, DateTime fecha,
                                 int ejercicio,
                                 string codtipocomprobante, string codcentrocostos,
                                 string codcuentabancaria, int nrocheque,
                                 decimal retencionIR, string usuario)
        {
            // `ejercicio`, `nrocheque` and `retencionIR` are sent as given, with no range checks.
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",         SqlDbType.Int)        { Value = codempresa },
                new SqlParameter("@idfiniquito",        SqlDbType.Int)        { Value = idfiniquito },
                new SqlParameter("@fecha",              SqlDbType.Date)       { Value = fecha },
                new SqlParameter("@ejercicio",          SqlDbType.Int)        { Value = ejercicio },
                new SqlParameter("@codtipocomprobante", SqlDbType.VarChar,5)  { Value = codtipocomprobante ?? "DIAR" },
                new SqlParameter("@codcentrocostos",    SqlDbType.VarChar,5)  { Value = codcentrocostos ?? "" },
                new SqlParameter("@codcuentabancaria",  SqlDbType.VarChar,6)  { Value = codcuentabancaria ?? "" },
                new SqlParameter("@nrocheque",          SqlDbType.Int)        { Value = nrocheque },
                new SqlParameter("@retencionIR",        SqlDbType.Decimal)    { Precision=18, Scale=2, Value = retencionIR },
                new SqlParameter("@usuario",            SqlDbType.VarChar,50) { Value = usuario ?? "" }
            };

            DataSet ds = db.EjecutarSP("spRhFiniquito_Contabilizar", parametros);
            // No DataSet or no tables gives 0, the same "nothing returned" value as in the other
            // saving methods.
            if (ds == null || ds.Tables.Count == 0) return 0;
            // Result sets are scanned from last to first, and the first one with both a row and a
            // `numeroComprobante` column wins. For example, with three result sets where tables 0
            // and 2 both carry the column, table 2's value is returned. If only table 1 carries
            // it, table 1's value is returned.
            for (int i = ds.Tables.Count - 1; i >= 0; i--)
            {
                DataTable dt = ds.Tables[i];
                if (dt.Rows.Count > 0 && dt.Columns.Contains("numeroComprobante"))
                    return Convert.ToInt32(dt.Rows[0]["numeroComprobante"]);
            }
            // Reached when no result set carries a row with `numeroComprobante`, so a posting that
            // returns no number also gives 0.
            return 0;
        }

        // ---- Anular contabilización del finiquito ----
        public void AnularContabilizacion(int codempresa, int idfiniquito,
                                           string usuario, string motivo)
        {
            DBDatos db = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa",  SqlDbType.Int)          { Value = codempresa },
                new SqlParameter("@idfiniquito", SqlDbType.Int)          { Value = idfiniquito },
                new SqlParameter("@usuario",     SqlDbType.VarChar, 50)  { Value = usuario ?? "" },
                new SqlParameter("@motivo",      SqlDbType.VarChar, 250) { Value = motivo ?? "" }
            };
            // The result is discarded, as in `Anular`.
            db.EjecutarSP("spRhFiniquito_AnularContabilizacion", parametros);
        }

        // ---- Combos: cuentas bancarias ----
        public DataTable CuentasBancarias(int codempresa)
        {
            // Builds rows with columns `Codigo`, `Nombre` and `Saldo` for a selection list,
            // ordered by account code. The query uses plain SQL text instead of a stored
            // procedure, with `codempresa` inserted as the integer's text. Only accounts whose
            // `inactiva` is null or 0 are listed. `Nombre` is the bank name, " - ", then the
            // account number. When no bank matches, the subquery yields an empty name, giving for
            // example " - 12345". `TOP 1` keeps one name if several banks match.
            DBDatos db = new DBDatos();
            return db.DatosTabla(
                "SELECT cb.codcuenta AS Codigo,   " +
                "ISNULL((SELECT TOP 1 b.nombre FROM Banco b WHERE b.codbanco=cb.codbanco AND b.codempresa=cb.codempresa),'') + ' - ' + cb.cuenta AS Nombre,   " +
                "cb.saldobanco AS Saldo " +
                "FROM CuentaBancaria cb " +
                "WHERE cb.codempresa=" + codempresa + " AND ISNULL(cb.inactiva,0)=0 " +
                "ORDER BY cb.codcuenta");
        }
    }
}
