/*
 * Holds one detalle_ajuste row as mutable properties and reaches the data through
 * ServiceLocator.DetalleAjuste. Every query returns a DataTable built from the service's list of
 * column-to-value dictionaries. The blocking methods call GetAwaiter().GetResult() on the same
 * service tasks that the Async methods await, so both follow one data path and errors surface as
 * the original exception. The inserts copy the current properties into a DetalleAjusteAgregarDto,
 * converting the double amounts to decimal. DicListToDtTipado builds the tables, using Unwrap to
 * turn JsonElement values back into .NET values and the first non-null value per column to pick
 * the column type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de la tabla <c>detalle_ajuste</c>.
    /// Métodos legacy síncronos con nombres preservados (llaman la API vía ServiceLocator),
    /// más equivalentes async.
    /// </summary>
    public class DetalleAjuste
    {
        /// <summary>
        /// cantidad, costo and total are stored as double and cast to decimal only when the insert
        /// DTO is built. A NaN or a value outside decimal's range makes that cast throw
        /// OverflowException.
        /// </summary>
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codajuste { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// The string fields start empty, so a freshly constructed object never sends null text in
        /// the insert DTO.
        /// </summary>
        public string codtipoajuste { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string codimp { get; set; } = "";
        public string codmedida { get; set; } = "";
        public string codalmacen { get; set; } = "";

        public DetalleAjuste() { }

        // --------- Legacy sync -> delegan a ServiceLocator.DetalleAjuste ---------
        public DataTable ObtenerTodosParaBuscar(int codcompra, int codempresa)
            => DicListToDtTipado(ServiceLocator.DetalleAjuste.ObtenerTodosParaBuscar(codcompra, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocks the calling thread until the service task finishes, then converts the list with
        /// the same helper as the Async twin.
        /// </summary>
        public DataTable ObtenerTodos(int codajuste, int codempresa)
            => DicListToDtTipado(ServiceLocator.DetalleAjuste.ObtenerTodos(codajuste, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// almacen and codempresa come from the arguments, but the codajuste sent to the service is
        /// this object's codajuste property, so that property must be set before calling.
        /// ObtenerExistenciasAsync behaves the same way.
        /// </summary>
        public DataTable ObtenerExistencias(string almacen, int codempresa)
            => DicListToDtTipado(ServiceLocator.DetalleAjuste.ObtenerExistencias(almacen, codajuste, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// The DTO is filled from the properties at call time, so changes made to this object
        /// afterwards do not affect the stored row.
        /// </summary>
        public void Agregar(DateTime fecemis2, string estado, string usuario)
            => ServiceLocator.DetalleAjuste.Agregar(new DetalleAjusteAgregarDto
            {
                codtipoajuste = codtipoajuste, codarticulo = codarticulo,
                cantidad = (decimal)cantidad, costo = (decimal)costo, total = (decimal)total,
                registro = registro, codajuste = codajuste, codempresa = codempresa,
                codalmacen = codalmacen, codmedida = codmedida,
                fecemis2 = fecemis2, estado = estado, usuario = usuario
            }).GetAwaiter().GetResult();

        /// <summary>
        /// The keys come from the arguments; this object's codajuste and codempresa properties play
        /// no part here.
        /// </summary>
        public void Eliminar(int codajuste, int codempresa)
            => ServiceLocator.DetalleAjuste.Eliminar(codajuste, codempresa).GetAwaiter().GetResult();

        // --------- Async ---------
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codcompra, int codempresa)
            => DicListToDtTipado(await ServiceLocator.DetalleAjuste.ObtenerTodosParaBuscar(codcompra, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosAsync(int codajuste, int codempresa)
            => DicListToDtTipado(await ServiceLocator.DetalleAjuste.ObtenerTodos(codajuste, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerExistenciasAsync(string almacen, int codempresa)
            => DicListToDtTipado(await ServiceLocator.DetalleAjuste.ObtenerExistencias(almacen, codajuste, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Builds the same DTO as Agregar and awaits the call instead of blocking on it.
        /// </summary>
        public async Task AgregarAsync(DateTime fecemis2, string estado, string usuario)
            => await ServiceLocator.DetalleAjuste.Agregar(new DetalleAjusteAgregarDto
            {
                codtipoajuste = codtipoajuste, codarticulo = codarticulo,
                cantidad = (decimal)cantidad, costo = (decimal)costo, total = (decimal)total,
                registro = registro, codajuste = codajuste, codempresa = codempresa,
                codalmacen = codalmacen, codmedida = codmedida,
                fecemis2 = fecemis2, estado = estado, usuario = usuario
            }).ConfigureAwait(false);

        public async Task EliminarAsync(int codajuste, int codempresa)
            => await ServiceLocator.DetalleAjuste.Eliminar(codajuste, codempresa).ConfigureAwait(false);

        // --------- helpers ---------
        // Variante sin tipos: todas las columnas como object.
        private static DataTable DicListToDt(List<Dictionary<string, object>> lista)
        {
            var dt = new DataTable();
            if (lista == null || lista.Count == 0) return dt;

            foreach (var col in lista[0].Keys)
                dt.Columns.AddDedup(col, typeof(object));

            foreach (var row in lista)
            {
                var dr = dt.NewRow();
                foreach (var kv in row)
                {
                    if (dt.Columns.Contains(kv.Key))
                        dr[kv.Key] = Unwrap(kv.Value) ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        // Variante con tipos inferidos de la PRIMERA fila no-null por columna.
        private static DataTable DicListToDtTipado(List<Dictionary<string, object>> lista)
        {
            // A null or empty list gives a table with no columns, because the schema comes from
            // the first dictionary.
            var dt = new DataTable();
            if (lista == null || lista.Count == 0) return dt;

            // Column names and their order come only from the first dictionary. Keys found only in
            // later rows are dropped, and a later row that lacks a key gets null in that column.
            var cols = new List<string>(lista[0].Keys);
            int n = cols.Count;
            var rows = new List<object[]>();
            foreach (var row in lista)
            {
                // Each row is unwrapped into a positional array first, so the type pass below can
                // scan whole columns before any DataColumn exists.
                var arr = new object[n];
                for (int i = 0; i < n; i++)
                    arr[i] = row.TryGetValue(cols[i], out var v) ? Unwrap(v) : null;
                rows.Add(arr);
            }

            for (int i = 0; i < n; i++)
            {
                bool found = false, isString = false;
                foreach (var rr in rows)
                {
                    var v = rr[i];
                    if (v == null) continue;
                    found = true;
                    isString = v is string;
                    break;
                }
                // Only the first non-null value decides the type. If that value is a string, or
                // the column has no non-null value at all, the column is string; otherwise it is
                // object. For example, [null, 12, 7.5] unwraps to a first non-null long 12, giving
                // an object column that keeps each value's own type. A JSON string that Unwrap
                // turned into a DateTime also gives an object column.
                var type = (isString || !found) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(cols[i], type);
            }

            foreach (var rr in rows)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < n; i++)
                    dr[i] = rr[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // AcceptChanges marks all added rows Unchanged, so the table starts with no pending
            // changes.
            dt.AcceptChanges();
            return dt;
        }

        // Preserva valores ya tipados (string/número/bool) y solo desenvuelve JsonElement
        // derivando el tipo .NET con TryGet (System.Text.Json no deriva tipo en ToString()).
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Only JsonElement values are converted; a value that is already a string, number or
            // bool is passed through at the end unchanged.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        {
                            var s = je.GetString();
                            // A string that TryGetDateTime accepts in ISO 8601 form comes back as
                            // DateTime. Any other text stays a string.
                            if (je.TryGetDateTime(out var dt)) return dt;
                            return s;
                        }
                    case System.Text.Json.JsonValueKind.Number:
                        // Integral numbers are tried as long first, so 5 gives 5L, while 2.5 fails
                        // TryGetInt64 and gives the double 2.5. A number too large even for a
                        // finite double falls back to its raw JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:  return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null:
                        return null;
                }
            }
            // JSON objects and arrays have no case above, so they fall through and are returned as
            // the original JsonElement.
            return v;
        }
    }
}
