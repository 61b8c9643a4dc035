/*
 * Adapts the fortnightly payroll accounting service, taken from ServiceLocator, into ADO.NET
 * shapes. The period list becomes one column-typed DataTable. Each posting, closing or reversal
 * becomes a DataSet holding one object-typed table per returned GalvefenTablaDto. Every operation
 * exists as an async method and as a synchronous wrapper that blocks on the same service call. All
 * cell values pass through Unwrap, which turns JsonElement values into CLR primitives before they
 * reach a DataRow.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhRolQuincenaContabilidad
    {
        public async Task<DataTable> ObtenerPeriodosAsync(int codempresa, int anio)
        {
            // The service is read from ServiceLocator on every call, so replacing it takes effect
            // on the next call.
            var dto = await ServiceLocator.RhRolQuincenaContabilidad.ObtenerPeriodosAsync(codempresa, anio).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataSet> ContabilizarQ1Async(int codRolQuincena, int ejercicio, string usuario)
        {
            var tablas = await ServiceLocator.RhRolQuincenaContabilidad.ContabilizarQ1Async(codRolQuincena, ejercicio, usuario)
                                             .ConfigureAwait(false);
            return TablasToDataSet(tablas);
        }

        public async Task<DataSet> CerrarMesV2Async(int codempresa, int mes, int anio, string usuario)
        {
            var tablas = await ServiceLocator.RhRolQuincenaContabilidad.CerrarMesV2Async(codempresa, mes, anio, usuario)
                                             .ConfigureAwait(false);
            return TablasToDataSet(tablas);
        }

        public async Task<DataSet> RevertirCierreV2Async(int codempresa, int mes, int anio, string usuario)
        {
            var tablas = await ServiceLocator.RhRolQuincenaContabilidad.RevertirCierreV2Async(codempresa, mes, anio, usuario)
                                             .ConfigureAwait(false);
            return TablasToDataSet(tablas);
        }

        public async Task<DataSet> RevertirQ1Async(int codRolQuincena, string usuario)
        {
            var tablas = await ServiceLocator.RhRolQuincenaContabilidad.RevertirQ1Async(codRolQuincena, usuario)
                                             .ConfigureAwait(false);
            return TablasToDataSet(tablas);
        }


        // ---------------- Compat sync (wrappers delegando al servicio) ----------------

        public DataTable ObtenerPeriodos(int codempresa, int anio)
        {
            // GetAwaiter().GetResult() blocks the calling thread and rethrows the service's
            // original exception rather than an AggregateException.
            var dto = ServiceLocator.RhRolQuincenaContabilidad.ObtenerPeriodosAsync(codempresa, anio).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataSet ContabilizarQ1(int codRolQuincena, int ejercicio, string usuario)
        {
            var tablas = ServiceLocator.RhRolQuincenaContabilidad.ContabilizarQ1Async(codRolQuincena, ejercicio, usuario)
                                       .GetAwaiter().GetResult();
            return TablasToDataSet(tablas);
        }

        public DataSet CerrarMesV2(int codempresa, int mes, int anio, string usuario)
        {
            var tablas = ServiceLocator.RhRolQuincenaContabilidad.CerrarMesV2Async(codempresa, mes, anio, usuario)
                                       .GetAwaiter().GetResult();
            return TablasToDataSet(tablas);
        }

        public DataSet RevertirCierreV2(int codempresa, int mes, int anio, string usuario)
        {
            var tablas = ServiceLocator.RhRolQuincenaContabilidad.RevertirCierreV2Async(codempresa, mes, anio, usuario)
                                       .GetAwaiter().GetResult();
            return TablasToDataSet(tablas);
        }

        public DataSet RevertirQ1(int codRolQuincena, string usuario)
        {
            var tablas = ServiceLocator.RhRolQuincenaContabilidad.RevertirQ1Async(codRolQuincena, usuario)
                                       .GetAwaiter().GetResult();
            return TablasToDataSet(tablas);
        }

        /// <summary>
        /// Works in two passes: all cells are unwrapped first so each column's type can be chosen
        /// from real values, and then the rows are written into the typed columns.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            // The column count comes from Columnas. A source row shorter than that leaves its
            // trailing cells null, and cells beyond it are dropped.
            var nCols = src.Columnas.Count;
            var rows = new List<object[]>();
            foreach (var srcRow in src.Filas)
            {
                var row = new object[nCols];
                for (int i = 0; i < nCols && i < srcRow.Count; i++)
                    row[i] = Unwrap(srcRow[i]);
                rows.Add(row);
            }

            // Inferencia: string si la primera fila no-null es string o si no hay ninguna.
            for (int i = 0; i < nCols; i++)
            {
                bool hasNonNull = false;
                bool isStr = false;
                foreach (var r in rows)
                {
                    if (r[i] != null) { hasNonNull = true; isStr = r[i] is string; break; }
                }
                // For example, a column holding [null, 'abc'] becomes string, [null, 12L] becomes
                // object, and an all-null column becomes string. Text that Unwrap turned into a
                // DateTime makes its column object.
                Type t = (isStr || !hasNonNull) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[i], t);
            }

            foreach (var r in rows)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < nCols; i++)
                    dr[i] = r[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Marks the loaded rows Unchanged, so callers get a table with no pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Every column is typed object and AcceptChanges is not called, so the rows stay in the
        /// Added state. Long rows are clipped to the column count, and short rows leave the
        /// remaining cells DBNull.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;

            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            foreach (var srcRow in dto.Filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < srcRow.Count && i < dt.Columns.Count; i++)
                    dr[i] = Unwrap(srcRow[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// A null list gives an empty DataSet; otherwise the tables are added in list order through
        /// ToDt, not the typed ToDtTipado.
        /// </summary>
        private static DataSet TablasToDataSet(List<GalvefenTablaDto> tablas)
        {
            var ds = new DataSet();
            if (tablas != null)
                foreach (var t in tablas) ds.Tables.Add(ToDt(t));
            return ds;
        }

        /// <summary>
        /// Values that are not JsonElement pass through unchanged; JSON null becomes CLR null so
        /// callers can map it to DBNull.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        {
                            var s = je.GetString();
                            // A string that TryGetDateTime accepts as an ISO 8601 date-time
                            // becomes a DateTime; any other text stays a string.
                            return je.TryGetDateTime(out var dtp) ? (object)dtp : s;
                        }
                    case JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes long 42, while 4.5 fails
                        // TryGetInt64 and becomes double 4.5. A number that neither call accepts
                        // falls back to its raw text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects and arrays are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
