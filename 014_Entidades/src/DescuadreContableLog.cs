/*
 * Records detected accounting mismatches in a database log through named stored procedures, and
 * later marks each record repaired or ignored, or lists the history. A caller fills the public
 * properties and calls Insertar, which stores the returned codlog on the same instance.
 * MarcarReparado and MarcarIgnorado send only that codlog plus user text, so they need a prior
 * successful Insertar or an assigned codlog. Every method swallows exceptions: Insertar returns 0,
 * the two marks do nothing, and Listar returns an empty DataTable.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Historial de descuadres contables detectados.
    /// Cada deteccion queda registrada para auditar el ciclo
    /// detectado/reparado/ignorado de cada incidencia.
    /// </summary>
    public class DescuadreContableLog
    {
        /// <summary>
        /// Values for familia. Insertar sends familia as VarChar(40), and the longest of these,
        /// such as ASIENTO_VS_DOCUMENTO, are 20 characters.
        /// </summary>
        public const string FAMILIA_ASIENTO_INTERNO     = "ASIENTO_INTERNO";
        public const string FAMILIA_ASIENTO_VS_DOCUMENTO = "ASIENTO_VS_DOCUMENTO";
        public const string FAMILIA_NC_SEGURO_CAJA      = "NC_SEGURO_CAJA";
        public const string FAMILIA_CAJA_VS_BANCO       = "CAJA_VS_BANCO";
        public const string FAMILIA_CANCEL_PAIR_DEV     = "CANCEL_PAIR_DEV";
        public const string FAMILIA_CAJA_SALDO          = "CAJA_SALDO";
        public const string FAMILIA_REVERSOS            = "REVERSOS";
        public const string FAMILIA_SALDO_CUENTA_PERIODO = "SALDO_CUENTA_PERIODO";
        public const string FAMILIA_COBRO_RECAUDACION   = "COBRO_RECAUDACION";
        public const string FAMILIA_CUENTA_BANCO        = "CUENTA_BANCO";
        public const string FAMILIA_PLAN_MONETARIO      = "PLAN_MONETARIO";

        /// <summary>
        /// Values for severidad, sent as VarChar(10). Insertar falls back to SEVERIDAD_MEDIA when
        /// severidad is null.
        /// </summary>
        public const string SEVERIDAD_ALTA = "ALTA";
        public const string SEVERIDAD_MEDIA = "MEDIA";
        public const string SEVERIDAD_BAJA = "BAJA";

        /// <summary>
        /// Values for estado. None of the shown methods send estado; the two mark methods pass only
        /// codlog and user text.
        /// </summary>
        public const string ESTADO_PENDIENTE = "PENDIENTE";
        public const string ESTADO_REPARADO = "REPARADO";
        public const string ESTADO_IGNORADO = "IGNORADO";

        /// <summary>
        /// Row id: it is 0 until Insertar reads it back, and it is the only key that MarcarReparado
        /// and MarcarIgnorado send.
        /// </summary>
        public int codlog { get; set; }
        public DateTime fechadeteccion { get; set; }
        public DateTime? fechareparacion { get; set; }

        public int codempresa { get; set; }
        public string familia { get; set; }
        public string subtipo { get; set; }
        public string origen { get; set; }
        public long? nroorigen { get; set; }
        public int? numerocomprobante { get; set; }
        public DateTime? fechadoc { get; set; }

        /// <summary>
        /// These amounts are sent exactly as set; Insertar does not derive diff from totalesperado
        /// and totalreal.
        /// </summary>
        public decimal? totalesperado { get; set; }
        public decimal? totalreal { get; set; }
        public decimal? diff { get; set; }

        public string severidad { get; set; }
        public string estado { get; set; }

        public string usuariodeteccion { get; set; }
        public string usuarioreparacion { get; set; }
        public string observaciones { get; set; }
        public string sugerencia { get; set; }
        /// <summary>
        /// sparametros is the only field sent as NVarChar with size -1, which is NVARCHAR(MAX); the
        /// other text fields go as VarChar with fixed lengths.
        /// </summary>
        public string sparametros { get; set; }
        public string auxiliard { get; set; }

        public DescuadreContableLog() { }

        /// <summary>Inserta un registro nuevo y devuelve el CodLog.</summary>
        public int Insertar()
        {
            try
            {
                // Each null nullable field is sent as DBNull so the procedure gets SQL NULL. The
                // exceptions are familia, which becomes an empty string, and severidad, which
                // becomes MEDIA.
                SqlParameter[] parametros = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                    new SqlParameter("@familia", SqlDbType.VarChar, 40) { Value = familia ?? "" },
                    new SqlParameter("@subtipo", SqlDbType.VarChar, 40) { Value = (object)subtipo ?? DBNull.Value },
                    new SqlParameter("@origen", SqlDbType.VarChar, 20) { Value = (object)origen ?? DBNull.Value },
                    new SqlParameter("@nroorigen", SqlDbType.BigInt) { Value = (object)nroorigen ?? DBNull.Value },
                    new SqlParameter("@numerocomprobante", SqlDbType.Int) { Value = (object)numerocomprobante ?? DBNull.Value },
                    new SqlParameter("@fechadoc", SqlDbType.DateTime) { Value = (object)fechadoc ?? DBNull.Value },
                    new SqlParameter("@totalesperado", SqlDbType.Decimal) { Value = (object)totalesperado ?? DBNull.Value },
                    new SqlParameter("@totalreal", SqlDbType.Decimal) { Value = (object)totalreal ?? DBNull.Value },
                    new SqlParameter("@diff", SqlDbType.Decimal) { Value = (object)diff ?? DBNull.Value },
                    new SqlParameter("@severidad", SqlDbType.VarChar, 10) { Value = severidad ?? SEVERIDAD_MEDIA },
                    new SqlParameter("@usuariodeteccion", SqlDbType.VarChar, 50) { Value = (object)usuariodeteccion ?? DBNull.Value },
                    new SqlParameter("@observaciones", SqlDbType.VarChar, 500) { Value = (object)observaciones ?? DBNull.Value },
                    new SqlParameter("@sugerencia", SqlDbType.VarChar, 500) { Value = (object)sugerencia ?? DBNull.Value },
                    new SqlParameter("@sparametros", SqlDbType.NVarChar, -1) { Value = (object)sparametros ?? DBNull.Value },
                    new SqlParameter("@auxiliard", SqlDbType.VarChar, 50) { Value = (object)auxiliard ?? DBNull.Value }
                };

                DataTable dt = new DBDatos().EjecutarSPTabla("spDescuadreContableLog_Insertar", parametros);
                // A null table, a table with no rows or a NULL codlog in the first row all fall
                // through to return 0, with codlog left unchanged.
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["codlog"] != DBNull.Value)
                {
                    codlog = Convert.ToInt32(dt.Rows[0]["codlog"]);
                    return codlog;
                }
            }
            catch
            {
                // No romper detectores principales si el log de auditoria falla.
                // Se maneja con try/catch silencioso — el log es informativo, no debe
                // bloquear operaciones contables criticas.
            }
            // A return of 0 means no id came back, from either an exception or an empty result.
            return 0;
        }

        /// <summary>Marca el descuadre como reparado por el usuario.</summary>
        public void MarcarReparado(string usuario, string obs)
        {
            try
            {
                // A null usuario is sent as DESCONOCIDO and a null obs as SQL NULL.
                SqlParameter[] parametros = new SqlParameter[]
                {
                    new SqlParameter("@codlog", SqlDbType.Int) { Value = codlog },
                    new SqlParameter("@usuarioreparacion", SqlDbType.VarChar, 50) { Value = usuario ?? "DESCONOCIDO" },
                    new SqlParameter("@observaciones", SqlDbType.VarChar, 500) { Value = (object)obs ?? DBNull.Value }
                };
                new DBDatos().EjecutarSPTabla("spDescuadreContableLog_MarcarReparado", parametros);
            }
            catch { }
        }

        /// <summary>Marca el descuadre como ignorado por el usuario.</summary>
        public void MarcarIgnorado(string usuario, string motivo)
        {
            try
            {
                // Here the user parameter is named @usuario rather than @usuarioreparacion, and a
                // null motivo is sent as an empty string, not NULL.
                SqlParameter[] parametros = new SqlParameter[]
                {
                    new SqlParameter("@codlog", SqlDbType.Int) { Value = codlog },
                    new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "DESCONOCIDO" },
                    new SqlParameter("@motivo", SqlDbType.VarChar, 500) { Value = motivo ?? "" }
                };
                new DBDatos().EjecutarSPTabla("spDescuadreContableLog_MarcarIgnorado", parametros);
            }
            catch { }
        }

        /// <summary>Lista el historial filtrado por empresa, familia y, opcionalmente, solo pendientes.</summary>
        public DataTable Listar(int codempresa, string familia, bool soloPendientes)
        {
            try
            {
                // The codempresa and familia arguments shadow the instance properties, so Listar
                // ignores whatever the instance holds. A null familia is sent as an empty string.
                SqlParameter[] parametros = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                    new SqlParameter("@familia", SqlDbType.VarChar, 40) { Value = familia ?? "" },
                    new SqlParameter("@soloPendientes", SqlDbType.Bit) { Value = soloPendientes }
                };
                // On an exception the caller gets a new DataTable with no columns, the same shape
                // it would see for an empty result without a schema.
                return new DBDatos().EjecutarSPTabla("spDescuadreContableLog_Listar", parametros);
            }
            catch { return new DataTable(); }
        }
    }
}
