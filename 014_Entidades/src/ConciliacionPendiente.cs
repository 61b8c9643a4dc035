/*
 * Wraps the pending-reconciliation stored procedures for one company behind plain .NET types.
 * ModuloInstalado probes for the table and the counting procedure, and Resumen turns that
 * procedure's first row into a ConciliacionPendienteResumen. Listar and Detectar return the
 * procedures' tables unchanged, and Atender acts on one item by id. Each method creates its own
 * DBDatos, so no state is shared between calls. ModuloInstalado checks only the table and
 * spConciliacionPendienteContar_2, so a true result does not show that the listing, attending or
 * detecting procedures exist.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class ConciliacionPendiente
    {
        public ConciliacionPendiente()
        {
        }

        public bool ModuloInstalado()
        {
            // Any exception, such as a failed connection, is reported as not installed instead of
            // being thrown.
            try
            {
                // OBJECT_ID with 'U' or 'P' returns null when that table or procedure is absent,
                // so the query yields 1 only when both exist.
                DataRow fila = new DBDatos().RegistroTablaSilencioso("select case when OBJECT_ID('dbo.ConciliacionPendiente','U') is null or OBJECT_ID('dbo.spConciliacionPendienteContar_2','P') is null then 0 else 1 end");
                if (fila == null)
                {
                    return false;
                }
                // Any value other than 1 counts as not installed.
                return Convert.ToInt32(fila[0]) == 1;
            }
            catch
            {
                return false;
            }
        }

        public ConciliacionPendienteResumen Resumen(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataSet ds = objdatos.EjecutarSP("spConciliacionPendienteContar_2", new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            });
            ConciliacionPendienteResumen resumen = new ConciliacionPendienteResumen();
            // With no result row the summary keeps its defaults: zero counts, a 0 amount and
            // MasAntiguo at DateTime.MinValue.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return resumen;
            }
            DataRow fila = ds.Tables[0].Rows[0];
            // Each column is tested for DBNull before converting, because Convert.ToInt32 and
            // Convert.ToDecimal throw on DBNull.Value; a NULL column becomes 0 instead.
            resumen.Abiertos = fila["abiertos"] == DBNull.Value ? 0 : Convert.ToInt32(fila["abiertos"]);
            resumen.MontoAbierto = fila["monto_abierto"] == DBNull.Value ? 0m : Convert.ToDecimal(fila["monto_abierto"]);
            resumen.Clases = fila["clases"] == DBNull.Value ? 0 : Convert.ToInt32(fila["clases"]);
            // DateTime.MinValue stands for no date, so callers must test for it before showing or
            // comparing MasAntiguo.
            resumen.MasAntiguo = fila["mas_antiguo"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(fila["mas_antiguo"]);
            resumen.AbiertosAnioAbierto = fila["abiertos_2026"] == DBNull.Value ? 0 : Convert.ToInt32(fila["abiertos_2026"]);
            resumen.AbiertosAnioCerrado = fila["abiertos_cerrado"] == DBNull.Value ? 0 : Convert.ToInt32(fila["abiertos_cerrado"]);
            return resumen;
        }

        public DataTable Listar(int codempresa, bool soloAbiertos, string clase)
        {
            DBDatos objdatos = new DBDatos();
            SqlParameter parametroClase = new SqlParameter("@clase", SqlDbType.VarChar, 24);
            // A null, empty or whitespace-only class is sent as SQL NULL, so null and "  " reach
            // the procedure the same way.
            parametroClase.Value = string.IsNullOrWhiteSpace(clase) ? (object)DBNull.Value : clase;
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@soloAbiertos", SqlDbType.Bit) { Value = soloAbiertos ? 1 : 0 },
                parametroClase
            };
            // Filtering by open state and by class is left to the procedure; the table comes back
            // as it returns it.
            return objdatos.EjecutarSPTabla("spConciliacionPendienteListar_2", parametros);
        }

        public int Atender(long id, string usuario, string nota)
        {
            DBDatos objdatos = new DBDatos();
            DataSet ds = objdatos.EjecutarSP("spConciliacionPendienteAtender_2", new SqlParameter[]
            {
                new SqlParameter("@id", SqlDbType.BigInt) { Value = id },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@nota", SqlDbType.VarChar, 500) { Value = nota ?? "" }
            });
            // Returns 0 when the procedure produces no row, otherwise the first column of the
            // first row converted to int.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            return Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }

        public DataTable Detectar(int codempresa, DateTime desde, DateTime hasta, bool registrar)
        {
            DBDatos objdatos = new DBDatos();
            // @resumen is always sent as 0 here. Desde and hasta go as SmallDateTime, whose range
            // is narrower than DateTime's, so dates outside it fail when the command runs.
            return objdatos.EjecutarSPTabla("spConciliacionPendienteDetectar_2", new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@desde", SqlDbType.SmallDateTime) { Value = desde },
                new SqlParameter("@hasta", SqlDbType.SmallDateTime) { Value = hasta },
                new SqlParameter("@registrar", SqlDbType.Bit) { Value = registrar ? 1 : 0 },
                new SqlParameter("@resumen", SqlDbType.Bit) { Value = 0 }
            });
        }
    }
}
