/*
 * Wraps the cash-reconciliation service from ServiceLocator.ConciliacionCaja and reshapes its DTO
 * results into DataTable and DataSet objects. Each operation has an async form that awaits the
 * service and a blocking form that waits on the same call with GetAwaiter().GetResult(), which
 * rethrows the service's exception unwrapped. Tabular results pass through ToDt, which names
 * columns from the DTO and converts each cell with Unwrap. A null codcaja is always sent to the
 * service as an empty string.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // ==============================================================
    //  CAPA DE COMPATIBILIDAD (DataTable). AUTO-CONTENIDA: NO usa
    //  Entidades.Contracts.Services.IConciliacionCajaService como tipo de campo.
    // ==============================================================
    public class ConciliacionCaja
    {
        /// <summary>
        /// Builds a fixed two-column table instead of using ToDt because the service returns a
        /// typed list here. A null list gives the two columns with no rows, and null codes or names
        /// are stored as empty strings.
        /// </summary>
        public async Task<DataTable> CajasActivasAsync(int codempresa)
        {
            var c = ServiceLocator.ConciliacionCaja;
            var l = await c.CajasActivas(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            if (l != null)
                foreach (var r in l)
                    dt.Rows.Add(r.codcaja ?? "", r.nombre ?? "");
            // AcceptChanges leaves each added row in the Unchanged state, so a freshly loaded
            // table reports no pending edits through GetChanges or RowState.
            dt.AcceptChanges(); return dt;
        }
        public async Task<DataTable> ResumenDiarioAsync(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return ToDt(await c.ResumenDiario(codempresa, codcaja ?? "", desde, hasta).ConfigureAwait(false));
        }
        public async Task<DataSet> DetalleDiaAsync(int codempresa, string codcaja, DateTime fecha)
        {
            var c = ServiceLocator.ConciliacionCaja;
            var d = await c.DetalleDia(codempresa, codcaja ?? "", fecha).ConfigureAwait(false);
            var ds = new DataSet();
            // A null detail DTO still yields two empty tables named MovCaja and Mayor, because
            // ToDt returns an empty table for null input.
            var t1 = ToDt(d?.MovCaja); t1.TableName = "MovCaja"; ds.Tables.Add(t1);
            var t2 = ToDt(d?.Mayor); t2.TableName = "Mayor"; ds.Tables.Add(t2);
            return ds;
        }
        public async Task<DataTable> HuerfanosAsync(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return ToDt(await c.Huerfanos(codempresa, codcaja ?? "", desde, hasta).ConfigureAwait(false));
        }

        /// <summary>
        /// This is the one call that returns the service DTO as it is, not as a table.
        /// </summary>
        public async Task<ConciliacionCajaMovimientoResumenDto> ObtenerMovimientoResumenAsync(int codempresa, int codmovimiento)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return await c.ObtenerMovimientoResumen(codempresa, codmovimiento).ConfigureAwait(false);
        }
        public async Task<DataTable> CorregirFechaAsync(int codempresa, int codmovimiento, DateTime fechaNueva, bool sincronizar, bool aplicar)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return ToDt(await c.CorregirFecha(codempresa, codmovimiento, fechaNueva, sincronizar, aplicar).ConfigureAwait(false));
        }

        public DataTable CajasActivas(int codempresa)
        {
            var c = ServiceLocator.ConciliacionCaja;
            var l = c.CajasActivas(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            if (l != null)
                foreach (var r in l)
                    dt.Rows.Add(r.codcaja ?? "", r.nombre ?? "");
            dt.AcceptChanges(); return dt;
        }
        public DataTable ResumenDiario(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return ToDt(c.ResumenDiario(codempresa, codcaja ?? "", desde, hasta).GetAwaiter().GetResult());
        }
        public DataSet DetalleDia(int codempresa, string codcaja, DateTime fecha)
        {
            var c = ServiceLocator.ConciliacionCaja;
            var d = c.DetalleDia(codempresa, codcaja ?? "", fecha).GetAwaiter().GetResult();
            var ds = new DataSet();
            var t1 = ToDt(d?.MovCaja); t1.TableName = "MovCaja"; ds.Tables.Add(t1);
            var t2 = ToDt(d?.Mayor); t2.TableName = "Mayor"; ds.Tables.Add(t2);
            return ds;
        }
        public DataTable Huerfanos(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return ToDt(c.Huerfanos(codempresa, codcaja ?? "", desde, hasta).GetAwaiter().GetResult());
        }

        public ConciliacionCajaMovimientoResumenDto ObtenerMovimientoResumen(int codempresa, int codmovimiento)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return c.ObtenerMovimientoResumen(codempresa, codmovimiento).GetAwaiter().GetResult();
        }
        public DataTable CorregirFecha(int codempresa, int codmovimiento, DateTime fechaNueva, bool sincronizar, bool aplicar)
        {
            var c = ServiceLocator.ConciliacionCaja;
            return ToDt(c.CorregirFecha(codempresa, codmovimiento, fechaNueva, sincronizar, aplicar).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Copies a column-name and row-list DTO into a table whose columns are all typed object. A
        /// null DTO or a null column list gives a table with no columns, and a null row list gives
        /// the columns with no rows.
        /// </summary>
        private static DataTable ToDt(ConciliacionCajaTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var r in src.Filas)
            {
                var arr = new object[dt.Columns.Count];
                // Values are matched to columns by position and clipped to the shorter of the two.
                // With three columns, a two-value row leaves the third slot null, and a four-value
                // row drops its fourth value.
                for (int i = 0; i < dt.Columns.Count && i < r.Count; i++) arr[i] = Unwrap(r[i]);
                dt.Rows.Add(arr);
            }
            dt.AcceptChanges(); return dt;
        }
        /// <summary>
        /// Converts a deserialized cell to a DataTable value. C# null and JSON null both become
        /// DBNull.Value, JSON booleans become bool, and any value that is not a JsonElement passes
        /// through unchanged.
        /// </summary>
        private static object Unwrap(object? v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Number:
                        // Integers are tried first so that whole numbers keep exact long values:
                        // 42 becomes long 42, while 2.5 fails TryGetInt64 and becomes double 2.5.
                        // A number that fits neither falls back to its raw JSON text.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.String:
                        // A string that parses as a date and time becomes a DateTime, so dates
                        // sent as ISO text come back as dates. Any other string is returned as
                        // text, with a null result mapped to an empty string.
                        if (je.TryGetDateTime(out DateTime dt)) return dt;
                        return je.GetString() ?? "";
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
