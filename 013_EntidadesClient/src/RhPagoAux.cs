/*
 * Turns RhPagoAux records into DataTables and sends writes, all through ServiceLocator.RhPagoAux.
 * Each query or command comes twice. The async form awaits the service. The blocking twin waits on
 * the same service call with GetAwaiter().GetResult(), so it throws the original exception rather
 * than an AggregateException. Query results arrive as a GalvefenTablaDto of column names and rows
 * of loosely typed cells. ToDtTipado unwraps JsonElement cells through Unwrap and picks each
 * column's type from the data. Write methods take no arguments, so set the properties first: ToDto
 * reads them at call time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhPagoAux
    {
        /// <summary>
        /// ConfigureAwait(false) lets ToDtTipado run on a pool thread, so the returned DataTable
        /// may be built off the caller's context.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.RhPagoAux
                .ObtenerTodosAsync(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerPorEmpleadoPeriodoAsync(string codempleado, int mes, int año, int codempresa)
            => ToDtTipado(await ServiceLocator.RhPagoAux
                .ObtenerPorEmpleadoPeriodoAsync(codempleado, mes, año, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerPorMovimientoAsync(int codmovimiento, int codempresa)
            => ToDtTipado(await ServiceLocator.RhPagoAux
                .ObtenerPorMovimientoAsync(codmovimiento, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerPorRangoFechaAsync(DateTime desde, DateTime hasta, int codempresa)
            => ToDtTipado(await ServiceLocator.RhPagoAux
                .ObtenerPorRangoFechaAsync(desde, hasta, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Takes the same five key values that EliminarAsync takes and reads no instance
        /// properties.
        /// </summary>
        public async Task<bool> ExisteAsync(string codempleado, int mes, int año, int codmovimiento, int codempresa)
            => await ServiceLocator.RhPagoAux
                .ExisteAsync(codempleado, mes, año, codmovimiento, codempresa).ConfigureAwait(false);

        /// <summary>
        /// ToDto takes a snapshot of the properties. A null codempleado becomes an empty string and
        /// any other value is trimmed. año travels as anio, and only the date part of fechapago is
        /// sent, so any time of day is dropped.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.RhPagoAux
                .AgregarAsync(ToDto()).ConfigureAwait(false);

        public async Task ActualizarAsync()
            => await ServiceLocator.RhPagoAux
                .ActualizarAsync(ToDto()).ConfigureAwait(false);

        public async Task UpsertAsync()
            => await ServiceLocator.RhPagoAux
                .UpsertAsync(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletes by the keys passed in, not by this object's properties.
        /// </summary>
        public async Task EliminarAsync(string codempleado, int mes, int año, int codmovimiento, int codempresa)
            => await ServiceLocator.RhPagoAux
                .EliminarAsync(codempleado, mes, año, codmovimiento, codempresa).ConfigureAwait(false);

        public async Task EliminarPorMovimientoAsync(int codmovimiento, int codempresa)
            => await ServiceLocator.RhPagoAux
                .EliminarPorMovimientoAsync(codmovimiento, codempresa).ConfigureAwait(false);

        public async Task EliminarTodosAsync(int codempresa)
            => await ServiceLocator.RhPagoAux
                .EliminarTodosAsync(codempresa).ConfigureAwait(false);

        // ========================= PROPIEDADES =========================
        public string codempleado { get; set; }
        public decimal valor { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int año { get; set; }
        public DateTime fechapago { get; set; }
        public int codmovimiento { get; set; }

        // ============================ FACHADA SYNC ============================
        public DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.RhPagoAux.ObtenerTodosAsync(codempresa)
                .GetAwaiter().GetResult());

        public DataTable ObtenerPorEmpleadoPeriodo(string codempleado, int mes, int año, int codempresa)
            => ToDtTipado(ServiceLocator.RhPagoAux.ObtenerPorEmpleadoPeriodoAsync(codempleado, mes, año, codempresa)
                .GetAwaiter().GetResult());

        public DataTable ObtenerPorMovimiento(int codmovimiento, int codempresa)
            => ToDtTipado(ServiceLocator.RhPagoAux.ObtenerPorMovimientoAsync(codmovimiento, codempresa)
                .GetAwaiter().GetResult());

        public DataTable ObtenerPorRangoFecha(DateTime desde, DateTime hasta, int codempresa)
            => ToDtTipado(ServiceLocator.RhPagoAux.ObtenerPorRangoFechaAsync(desde, hasta, codempresa)
                .GetAwaiter().GetResult());

        public bool Existe(string codempleado, int mes, int año, int codmovimiento, int codempresa)
            => ServiceLocator.RhPagoAux.ExisteAsync(codempleado, mes, año, codmovimiento, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Blocking variant: the DTO is built before the wait, so property changes made after the
        /// call starts do not affect it.
        /// </summary>
        public void Agregar()
            => ServiceLocator.RhPagoAux.AgregarAsync(ToDto())
                .GetAwaiter().GetResult();

        public void Actualizar()
            => ServiceLocator.RhPagoAux.ActualizarAsync(ToDto())
                .GetAwaiter().GetResult();

        public void Upsert()
            => ServiceLocator.RhPagoAux.UpsertAsync(ToDto())
                .GetAwaiter().GetResult();

        public void Eliminar(string codempleado, int mes, int año, int codmovimiento, int codempresa)
            => ServiceLocator.RhPagoAux.EliminarAsync(codempleado, mes, año, codmovimiento, codempresa)
                .GetAwaiter().GetResult();

        public void EliminarPorMovimiento(int codmovimiento, int codempresa)
            => ServiceLocator.RhPagoAux.EliminarPorMovimientoAsync(codmovimiento, codempresa)
                .GetAwaiter().GetResult();

        public void EliminarTodos(int codempresa)
            => ServiceLocator.RhPagoAux.EliminarTodosAsync(codempresa)
                .GetAwaiter().GetResult();

        // ========================= HELPERS =========================
        private RhPagoAuxDto ToDto() => new()
        {
            codempleado   = (codempleado ?? "").Trim(),
            valor         = valor,
            codempresa    = codempresa,
            mes           = mes,
            anio          = año,
            fechapago     = fechapago.Date,
            codmovimiento = codmovimiento
        };

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    dr[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Builds a DataTable whose column is string when its first non-null cell is a string or
        /// when it holds no non-null cell, and object otherwise. Rows are unwrapped into arrays
        /// first so that every column type can be chosen before any column is added.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            // A null source yields an empty table with no columns, not null.
            if (src == null) return dt;

            int cols = src.Columnas.Count;
            var rows = new List<object[]>();
            foreach (var row in src.Filas)
            {
                var arr = new object[cols];
                // Both bounds guard ragged rows: cells beyond the column count are dropped, and
                // missing cells stay null and are later stored as DBNull.
                for (int i = 0; i < cols && i < row.Count; i++)
                    arr[i] = Unwrap(row[i]);
                rows.Add(arr);
            }

            for (int i = 0; i < cols; i++)
            {
                // Only the first non-null cell decides, because the loop breaks right after it.
                // Cells null, "A7", 12 give a string column; cells null, 12, "A7" give an object
                // column.
                bool seenNonNull = false, seenString = false;
                foreach (var arr in rows)
                {
                    if (arr[i] == null) continue;
                    seenNonNull = true;
                    seenString = arr[i] is string;
                    break;
                }
                // An all-null column falls back to string. Because Unwrap turns date-like strings
                // into DateTime, a column of ISO 8601 timestamps becomes object, not string.
                var colType = (seenString || !seenNonNull) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[i], colType);
            }

            foreach (var arr in rows)
            {
                var dr = dt.NewRow();
                // Null cells become DBNull.Value, the DataTable form of a missing value.
                for (int i = 0; i < cols; i++) dr[i] = arr[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Marks every added row Unchanged, so RowState and GetChanges report no pending edits
            // to callers.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Maps a JsonElement to a plain CLR value; any other object, including null, is returned
        /// as is.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // A string that TryGetDateTime accepts, such as an ISO 8601 timestamp,
                        // comes back as DateTime; any other string stays a string.
                        return je.TryGetDateTime(out var d) ? d : (object)s;
                    case JsonValueKind.Number:
                        // Integers come back as long, so 42 gives 42L. 1.5 fails the Int64 try and
                        // gives the double 1.5. A number that neither try accepts falls back to
                        // its raw text.
                        if (je.TryGetInt64(out var l)) return (object)l;
                        if (je.TryGetDouble(out var dd)) return (object)dd;
                        return je.GetRawText();
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null:  return null;
                    // Objects, arrays and any other kind return their raw JSON text.
                    default:                  return je.GetRawText();
                }
            }
            return v;
        }
    }
}
