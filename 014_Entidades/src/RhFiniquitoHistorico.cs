/*
 * Wraps the spRhFinHist_* stored procedures for historical severance settlement records. The read
 * side covers the suggested calculation, loans, record lists, a single record, its log and lookup
 * data. The write side saves the employment relationship and the settlement record, cancels a
 * record, posts it to accounting and reverses that posting. Every method creates its own DBDatos
 * and a fresh SqlParameter array, so instances hold no state and calls share nothing but the
 * database. GuardarRelacion returns an idrelacion, GuardarActa accepts one and returns an idacta,
 * and that idacta is the key taken by the listing, cancel, posting and reversal methods. Result
 * rows are read either directly or through the Leer helpers, which turn absent columns and DB
 * nulls into defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades {
    /// <summary>
    /// Acceso a datos del cálculo y la bitácora de actas de finiquito historico
    /// (RRHH). Envoltura delgada sobre los SP spRhFinHist_*.
    /// </summary>
    public class RhFiniquitoHistorico {

        /// <summary>
        /// Causas de terminacion del vinculo laboral.
        /// `Codigo` es el valor que se envía a los SP; `Texto` lo que ven en pantalla.
        /// </summary>
        public class Causa {
            public string Codigo { get; set; }
            public string Texto  { get; set; }
            /// <summary>
            /// Returning Texto means any list or display that falls back to ToString shows the
            /// readable label instead of the type name.
            /// </summary>
            public override string ToString() => Texto;
        }

        /// <summary>
        /// Builds a new list on every call, so a caller may sort or remove entries without
        /// affecting other callers; the eight codes are fixed here and are not read from the
        /// database.
        /// </summary>
        public static List<Causa> CausasDisponibles() {
            return new List<Causa> {
                new Causa { Codigo = "R", Texto = "Renuncia voluntaria" },
                new Causa { Codigo = "D", Texto = "Desahucio" },
                new Causa { Codigo = "I", Texto = "Despido intempestivo" },
                new Causa { Codigo = "V", Texto = "Visto bueno" },
                new Causa { Codigo = "T", Texto = "Terminacion de contrato" },
                new Causa { Codigo = "M", Texto = "Mutuo acuerdo" },
                new Causa { Codigo = "J", Texto = "Jubilacion" },
                new Causa { Codigo = "F", Texto = "Fallecimiento del trabajador" }
            };
        }

        /// <summary>
        /// Linear search over a fresh copy of the list using case-sensitive ordinal == comparison:
        /// "D" gives "Desahucio", while "d", null or an unknown code fall through to the empty
        /// string.
        /// </summary>
        public static string TextoDeCausa(string codigo) {
            foreach (var c in CausasDisponibles()) {
                if (c.Codigo == codigo) return c.Texto;
            }
            // Returns an empty string rather than null, so callers can display or concatenate the
            // result without a null check.
            return "";
        }

        /// <summary>
        /// Pide al servidor el cálculo sugerido del finiquito para las fechas
        /// del vínculo laboral y la causa indicadas. Devuelve la primera fila
        /// del resultado o null si no hay datos.
        /// </summary>
        public DataRow CalcularSugerido(int codempresa, string codempleado,
                                        DateTime fechaEntrada, DateTime fechaSalida, string codCausa) {
            // A new DBDatos is created per call; nothing is cached between calls on this instance.
            DBDatos bd = new DBDatos();
            // Null employee or cause codes are sent as empty strings rather than DBNull, so the SP
            // always receives a value; the same ?? "" pattern applies to every string parameter in
            // this class.
            var p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){    Value = codempresa},
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5){ Value = codempleado ?? ""},
                new SqlParameter("@fechaEntrada", SqlDbType.Date){ Value = fechaEntrada},
                new SqlParameter("@fechaSalida", SqlDbType.Date){  Value = fechaSalida},
                new SqlParameter("@codCausa", SqlDbType.VarChar, 2){ Value = codCausa ?? ""}
            };
            DataTable tabla = bd.EjecutarSPTablaPropagaError("spRhFinHist_Calcular", p, 60);
            // Only the first row is used; a null table or zero rows yields null, so callers must
            // check before reading columns.
            if (tabla == null || tabla.Rows.Count == 0) return null;
            return tabla.Rows[0];
        }

        /// <summary>
        /// Unlike CalcularSugerido, the table is returned as is, with no null or empty check, so
        /// callers handle both cases.
        /// </summary>
        public DataTable ListarPrestamos(int codempresa, string codempleado, int idacta) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){   Value = codempresa},
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5){ Value = codempleado ?? ""},
                new SqlParameter("@idacta", SqlDbType.Int){ Value = idacta}
            };
            return bd.EjecutarSPTablaPropagaError("spRhFinHist_ListarPrestamos", p, 60);
        }

        /// <summary>
        /// Lists records by company and employee; the whole table is passed through without
        /// inspecting rows.
        /// </summary>
        public DataTable ListarActas(int codempresa, string codempleado) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){   Value = codempresa},
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5){ Value = codempleado ?? ""}
            };
            return bd.EjecutarSPTablaPropagaError("spRhFinHist_ListarActas", p, 60);
        }

        /// <summary>
        /// Fetches one record by company and idacta. It follows the same first-row rule as
        /// CalcularSugerido and returns null when nothing comes back.
        /// </summary>
        public DataRow Obtener(int codempresa, int idacta) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){ Value = codempresa},
                new SqlParameter("@idacta", SqlDbType.Int){     Value = idacta}
            };
            DataTable tabla = bd.EjecutarSPTablaPropagaError("spRhFinHist_Obtener", p, 60);
            if (tabla == null || tabla.Rows.Count == 0) return null;
            return tabla.Rows[0];
        }

        /// <summary>
        /// Log entries for one record, returned as the raw table.
        /// </summary>
        public DataTable Bitacora(int codempresa, int idacta) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){ Value = codempresa},
                new SqlParameter("@idacta", SqlDbType.Int){     Value = idacta}
            };
            return bd.EjecutarSPTablaPropagaError("spRhFinHist_Bitacora", p, 60);
        }

        /// <summary>
        /// Uses the DataSet variant so that every result set the SP returns reaches the caller, who
        /// must know their order.
        /// </summary>
        public DataSet Combos(int codempresa) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){ Value = codempresa}
            };
            return bd.EjecutarSPDataSetPropagaError("spRhFinHist_Combos", p, 60);
        }

        // ---- Escritura ----

        /// <summary>
        /// Persiste la Relación Laboral del trabajador (fechas de ingreso y salida
        /// del vínculo + causa). Devuelve el idrelacion.
        /// </summary>
        /// <param name="reintento">
        /// True si el SP indicó que la operación `idoperacion` ya había
        /// sido procesada antes.
        /// </param>
        public int GuardarRelacion(Guid idoperacion, int idrelacion, int codempresa,
                                   string codempleado,
                                   DateTime fechaEntrada, DateTime fechaSalida,
                                   string codCausa, string causaTexto, string observacion,
                                   string usuario, string equipo, out bool reintento) {
            DBDatos bd = new DBDatos();
            // causaTexto is sent separately from codCausa, and nothing here checks that the two
            // agree with TextoDeCausa.
            var p = new SqlParameter[]{
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier){Value = idoperacion},
                new SqlParameter("@idrelacion", SqlDbType.Int){              Value = idrelacion},
                new SqlParameter("@codempresa", SqlDbType.Int){              Value = codempresa},
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5){      Value = codempleado ?? ""},
                new SqlParameter("@fechaEntrada", SqlDbType.Date){           Value = fechaEntrada},
                new SqlParameter("@fechaSalida", SqlDbType.Date){            Value = fechaSalida},
                new SqlParameter("@codCausa", SqlDbType.VarChar, 2){         Value = codCausa ?? ""},
                new SqlParameter("@causaTexto", SqlDbType.VarChar, 80){      Value = causaTexto ?? ""},
                new SqlParameter("@observacion", SqlDbType.VarChar, 250){    Value = observacion ?? ""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){         Value = usuario ?? ""},
                new SqlParameter("@equipo", SqlDbType.VarChar, 100){         Value = equipo ?? ""}
            };
            DataTable res = bd.EjecutarSPTablaPropagaError("spRhFinHist_GuardarRelacion", p, 60);
            // reintento is set before the empty check, so the out parameter is assigned on every
            // path, including the early return of 0.
            reintento = false;
            // A return of 0 means no row came back, and callers should not use it as a key.
            if (res == null || res.Rows.Count == 0) return 0;
            // The flag is optional: if the SP omits the reintento column it stays false, and only
            // a value of exactly 1 makes it true.
            if (res.Columns.Contains("reintento"))
                reintento = Convert.ToInt32(res.Rows[0]["reintento"]) == 1;
            // Unlike the Leer helpers, this read is unguarded: the SP must return an idrelacion
            // column with a non-null value, or Convert/DataRow throws.
            return Convert.ToInt32(res.Rows[0]["idrelacion"]);
        }

        /// <summary>
        /// Sends the settlement amounts, the loan code and its expected balance, plus the generar
        /// flag as a Bit, and returns the idacta from the first result row.
        /// </summary>
        public int GuardarActa(Guid idoperacion, int idrelacion, int codempresa,
                               string codempleado,
                               decimal aniosServicio, int diasTrabajadosMes,
                               decimal sueldo, decimal sueldoProporcional,
                               decimal decimoTercero, decimal decimoCuarto,
                               decimal vacaciones, decimal bonifDesahucio, decimal indemnizacion,
                               decimal otrosIngresos, decimal otrosDescuentos,
                               int codigoPrestamo, decimal saldoPrestamoEsperado,
                               bool generar, string usuario, string equipo,
                               out bool reintento) {
            DBDatos bd = new DBDatos();
            // aniosServicio uses Precision 9, Scale 4, which carries fractional years such as
            // 3.2575, while every money amount uses Precision 18, Scale 2.
            var p = new SqlParameter[]{
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier){Value = idoperacion},
                new SqlParameter("@idrelacion", SqlDbType.Int){              Value = idrelacion},
                new SqlParameter("@codempresa", SqlDbType.Int){              Value = codempresa},
                new SqlParameter("@codempleado", SqlDbType.VarChar, 5){      Value = codempleado ?? ""},
                new SqlParameter("@aniosServicio", SqlDbType.Decimal){       Precision = 9,  Scale = 4, Value = aniosServicio},
                new SqlParameter("@diasTrabajadosMes", SqlDbType.Int){       Value = diasTrabajadosMes},
                new SqlParameter("@sueldo", SqlDbType.Decimal){              Precision = 18, Scale = 2, Value = sueldo},
                new SqlParameter("@sueldoProporcional", SqlDbType.Decimal){  Precision = 18, Scale = 2, Value = sueldoProporcional},
                new SqlParameter("@decimoTercero", SqlDbType.Decimal){       Precision = 18, Scale = 2, Value = decimoTercero},
                new SqlParameter("@decimoCuarto", SqlDbType.Decimal){        Precision = 18, Scale = 2, Value = decimoCuarto},
                new SqlParameter("@vacaciones", SqlDbType.Decimal){          Precision = 18, Scale = 2, Value = vacaciones},
                new SqlParameter("@bonifDesahucio", SqlDbType.Decimal){      Precision = 18, Scale = 2, Value = bonifDesahucio},
                new SqlParameter("@indemnizacion", SqlDbType.Decimal){       Precision = 18, Scale = 2, Value = indemnizacion},
                new SqlParameter("@otrosIngresos", SqlDbType.Decimal){       Precision = 18, Scale = 2, Value = otrosIngresos},
                new SqlParameter("@otrosDescuentos", SqlDbType.Decimal){     Precision = 18, Scale = 2, Value = otrosDescuentos},
                new SqlParameter("@codigoPrestamo", SqlDbType.Int){          Value = codigoPrestamo},
                new SqlParameter("@saldoPrestamoEsperado", SqlDbType.Decimal){ Precision = 18, Scale = 2, Value = saldoPrestamoEsperado},
                new SqlParameter("@generar", SqlDbType.Bit){                 Value = generar},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){         Value = usuario ?? ""},
                new SqlParameter("@equipo", SqlDbType.VarChar, 100){         Value = equipo ?? ""}
            };
            DataTable res = bd.EjecutarSPTablaPropagaError("spRhFinHist_GuardarActa", p, 60);
            // Same result contract as GuardarRelacion: reintento is true only on a 1 in the
            // optional column, an empty result returns 0, and the idacta read is unguarded.
            reintento = false;
            if (res == null || res.Rows.Count == 0) return 0;
            if (res.Columns.Contains("reintento"))
                reintento = Convert.ToInt32(res.Rows[0]["reintento"]) == 1;
            return Convert.ToInt32(res.Rows[0]["idacta"]);
        }

        /// <summary>
        /// Cancels a record; motivo is capped at VarChar(250), like observacion.
        /// </summary>
        public void AnularActa(Guid idoperacion, int codempresa, int idacta, string motivo,
                               string usuario, string equipo) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier){Value = idoperacion},
                new SqlParameter("@codempresa", SqlDbType.Int){              Value = codempresa},
                new SqlParameter("@idacta", SqlDbType.Int){                  Value = idacta},
                new SqlParameter("@motivo", SqlDbType.VarChar, 250){         Value = motivo ?? ""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){         Value = usuario ?? ""},
                new SqlParameter("@equipo", SqlDbType.VarChar, 100){         Value = equipo ?? ""}
            };
            // The SP's result table is not read, and the method returns nothing.
            bd.EjecutarSPTablaPropagaError("spRhFinHist_AnularActa", p, 60);
        }

        /// <summary>
        /// Resultado de Contabilizar: datos del comprobante y la orden de pago generados.
        /// </summary>
        public class ResultadoPago {
            /// <summary>
            /// Copied from the idacta argument, so it is set even when the SP returns nothing.
            /// </summary>
            public int idacta;
            /// <summary>
            /// Initialised to the empty string, and LeerTexto also returns empty for a missing
            /// column, so an absent result leaves it empty rather than null.
            /// </summary>
            public string estado = "";
            public int numeroComprobante;
            public int codmovimientoBanco;
            public int codordenPago;
            public int nrocheque;
            public decimal liquidoPagado;
            public decimal saldoACobrar;
            public decimal totalDebe;
            public decimal totalHaber;
            /// <summary>
            /// True only when the chosen row has reintento equal to 1; otherwise false, including
            /// when the column is absent.
            /// </summary>
            public bool reintento;
        }

        /// <summary>
        /// Posts a record and reads back the voucher number, bank movement, payment order, cheque
        /// and totals. The DataSet variant is used because the result row may sit in any of several
        /// returned tables.
        /// </summary>
        public ResultadoPago Contabilizar(Guid idoperacion, int codempresa, int idacta,
                                          DateTime fecha, int ejercicio,
                                          string codtipocomprobante, string codcentrocostos,
                                          string codcuentabancaria, int nrocheque,
                                          decimal retencionIR,
                                          string usuario, string equipo) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier){Value = idoperacion},
                new SqlParameter("@codempresa", SqlDbType.Int){              Value = codempresa},
                new SqlParameter("@idacta", SqlDbType.Int){                  Value = idacta},
                new SqlParameter("@fecha", SqlDbType.Date){                  Value = fecha},
                new SqlParameter("@ejercicio", SqlDbType.Int){               Value = ejercicio},
                new SqlParameter("@codtipocomprobante", SqlDbType.VarChar, 5){ Value = codtipocomprobante ?? ""},
                new SqlParameter("@codcentrocostos", SqlDbType.VarChar, 5){   Value = codcentrocostos ?? ""},
                new SqlParameter("@codcuentabancaria", SqlDbType.VarChar, 6){ Value = codcuentabancaria ?? ""},
                new SqlParameter("@nrocheque", SqlDbType.Int){               Value = nrocheque},
                new SqlParameter("@retencionIR", SqlDbType.Decimal){         Precision = 18, Scale = 2, Value = retencionIR},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){         Value = usuario ?? ""},
                new SqlParameter("@equipo", SqlDbType.VarChar, 100){         Value = equipo ?? ""}
            };
            DataSet ds = bd.EjecutarSPDataSetPropagaError("spRhFinHist_Contabilizar", p, 60);
            // r starts with only idacta set, so a null DataSet yields zeros, an empty estado and
            // reintento false.
            var r = new ResultadoPago();
            r.idacta = idacta;
            if (ds == null) return r;

            // Se recorren las tablas de atrás hacia adelante y se toma la primera
            // con filas que trae la columna numeroComprobante.
            for (int i = ds.Tables.Count - 1; i >= 0; i--) {
                DataTable t = ds.Tables[i];
                if (t.Rows.Count == 0 || !t.Columns.Contains("numeroComprobante")) continue;
                // Only the first row of the chosen table is read; every column goes through a Leer
                // helper, so any the SP leaves out comes back as 0, 0M or empty.
                DataRow w = t.Rows[0];
                r.numeroComprobante   = LeerInt(w, "numeroComprobante");
                r.codmovimientoBanco  = LeerInt(w, "codmovimientoBanco");
                r.codordenPago        = LeerInt(w, "codordenPago");
                r.nrocheque           = LeerInt(w, "nrocheque");
                r.liquidoPagado       = LeerDecimal(w, "liquidoPagado");
                r.saldoACobrar        = LeerDecimal(w, "saldoACobrar");
                r.estado              = LeerTexto(w, "estado");
                r.totalDebe           = LeerDecimal(w, "totalDebe");
                r.totalHaber          = LeerDecimal(w, "totalHaber");
                r.reintento           = LeerInt(w, "reintento") == 1;
                // Stops at the first match counting from the end, so earlier tables that also
                // carry numeroComprobante are ignored.
                break;
            }
            return r;
        }

        /// <summary>
        /// Revierte la contabilización de un acta.
        /// </summary>
        public void Revertir(Guid idoperacion, int codempresa, int idacta, string motivo,
                             string usuario, string equipo) {
            DBDatos bd = new DBDatos();
            var p = new SqlParameter[]{
                new SqlParameter("@idoperacion", SqlDbType.UniqueIdentifier){Value = idoperacion},
                new SqlParameter("@codempresa", SqlDbType.Int){              Value = codempresa},
                new SqlParameter("@idacta", SqlDbType.Int){                  Value = idacta},
                new SqlParameter("@motivo", SqlDbType.VarChar, 250){         Value = motivo ?? ""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){         Value = usuario ?? ""},
                new SqlParameter("@equipo", SqlDbType.VarChar, 100){         Value = equipo ?? ""}
            };
            // As in AnularActa, the result table is not read.
            bd.EjecutarSPTablaPropagaError("spRhFinHist_Revertir", p, 60);
        }

        // ---- Helpers de lectura segura (los SP pueden omitir columnas) ----

        public static int LeerInt(DataRow r, string col) {
            // A null row, a missing column or a DB null all yield 0; any other value goes through
            // Convert.ToInt32, which throws if the value cannot be converted.
            if (r == null || !r.Table.Columns.Contains(col) || r[col] == DBNull.Value) return 0;
            return Convert.ToInt32(r[col]);
        }
        public static decimal LeerDecimal(DataRow r, string col) {
            // Same guard as LeerInt, returning 0M as the default.
            if (r == null || !r.Table.Columns.Contains(col) || r[col] == DBNull.Value) return 0M;
            return Convert.ToDecimal(r[col]);
        }
        public static string LeerTexto(DataRow r, string col) {
            // Same guard, returning the empty string so callers never receive null for absent
            // data.
            if (r == null || !r.Table.Columns.Contains(col) || r[col] == DBNull.Value) return "";
            return Convert.ToString(r[col]);
        }
        public static DateTime LeerFecha(DataRow r, string col, DateTime porDefecto) {
            // The caller chooses the fallback, since no single default date suits every column.
            if (r == null || !r.Table.Columns.Contains(col) || r[col] == DBNull.Value) return porDefecto;
            return Convert.ToDateTime(r[col]);
        }
    }
}
