/*
 * Wraps the service that links purchase orders to remissions, reached through ServiceLocator, for
 * callers that expect ADO.NET types. Each call comes in two forms, an async method and a blocking
 * twin. Each method builds an input DTO from its arguments, then awaits or blocks on the service
 * call. For tabular results, ToDt turns the returned column/row DTO into a DataTable, passing
 * every cell through Unwrap so JSON elements become plain values. Write calls are skipped silently
 * when the order code is not positive. The class keeps no state, so one instance can serve any
 * number of calls.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Data;

namespace Entidades.Client
{
    public class OrdenCompraRemisionVinculo
    {
        /// <summary>
        /// Returns without calling the service when codOrden is zero or negative or the list is
        /// null, but an empty list is still sent. The sequence is copied into a new List, so it is
        /// enumerated once, here, before the request goes out.
        /// </summary>
        public async System.Threading.Tasks.Task VincularOrdenAsync(int codempresa, int codOrden, IEnumerable<long> codsRemision, string usuario)
        {
            if (codOrden <= 0 || codsRemision == null) return;
            await ServiceLocator.OrdenCompraRemisionVinculo
                .VincularOrden(new VincularOrdenInputDto { Codempresa = codempresa, Codorden = codOrden, CodsRemision = new List<long>(codsRemision), Usuario = usuario })
                .ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task DesvincularPorOrdenAsync(int codempresa, int codOrden)
        {
            // A non-positive order code is ignored rather than sent, so nothing is unlinked and no
            // error is raised.
            if (codOrden <= 0) return;
            await ServiceLocator.OrdenCompraRemisionVinculo
                .DesvincularPorOrden(new DesvincularPorOrdenInputDto { Codempresa = codempresa, Codorden = codOrden })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the write methods, this has no guard on codOrden. It always returns a DataTable,
        /// because ToDt returns an empty table for a null reply.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ListarPorOrdenAsync(int codempresa, int codOrden)
        {
            var resultado = await ServiceLocator.OrdenCompraRemisionVinculo
                .ListarPorOrden(new ListarPorOrdenInputDto { Codempresa = codempresa, Codorden = codOrden })
                .ConfigureAwait(false);
            return ToDt(resultado);
        }

        public async System.Threading.Tasks.Task<int> ObtenerCodordenVinculadaAsync(int codempresa, long codremision)
        {
            return await ServiceLocator.OrdenCompraRemisionVinculo
                .ObtenerCodordenVinculada(new CodordenVinculadaInputDto { Codempresa = codempresa, Codremision = codremision })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns only the first row of the converted table, or null when the reply has no rows or
        /// no columns; any further rows are dropped.
        /// </summary>
        public async System.Threading.Tasks.Task<DataRow> ObtenerInfoParaDescripcionOCAsync(int codempresa, long codremision)
        {
            var resultado = await ServiceLocator.OrdenCompraRemisionVinculo
                .ObtenerInfoParaDescripcionOC(new InfoDescripcionOCInputDto { Codempresa = codempresa, Codremision = codremision })
                .ConfigureAwait(false);
            var tabla = ToDt(resultado);
            return tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
        }

        /// <summary>
        /// Blocking twin of VincularOrdenAsync with the same guard. GetAwaiter().GetResult()
        /// rethrows the service's exception itself rather than wrapping it in an
        /// AggregateException.
        /// </summary>
        public void VincularOrden(int codempresa, int codOrden, IEnumerable<long> codsRemision, string usuario)
        {
            if (codOrden <= 0 || codsRemision == null) return;
            ServiceLocator.OrdenCompraRemisionVinculo
                .VincularOrden(new VincularOrdenInputDto { Codempresa = codempresa, Codorden = codOrden, CodsRemision = new List<long>(codsRemision), Usuario = usuario })
                .GetAwaiter().GetResult();
        }

        public void DesvincularPorOrden(int codempresa, int codOrden)
        {
            if (codOrden <= 0) return;
            ServiceLocator.OrdenCompraRemisionVinculo
                .DesvincularPorOrden(new DesvincularPorOrdenInputDto { Codempresa = codempresa, Codorden = codOrden })
                .GetAwaiter().GetResult();
        }

        public DataTable ListarPorOrden(int codempresa, int codOrden)
        {
            var resultado = ServiceLocator.OrdenCompraRemisionVinculo
                .ListarPorOrden(new ListarPorOrdenInputDto { Codempresa = codempresa, Codorden = codOrden })
                .GetAwaiter().GetResult();
            return ToDt(resultado);
        }

        public int ObtenerCodordenVinculada(int codempresa, long codremision)
        {
            return ServiceLocator.OrdenCompraRemisionVinculo
                .ObtenerCodordenVinculada(new CodordenVinculadaInputDto { Codempresa = codempresa, Codremision = codremision })
                .GetAwaiter().GetResult();
        }

        public DataRow ObtenerInfoParaDescripcionOC(int codempresa, long codremision)
        {
            var resultado = ServiceLocator.OrdenCompraRemisionVinculo
                .ObtenerInfoParaDescripcionOC(new InfoDescripcionOCInputDto { Codempresa = codempresa, Codremision = codremision })
                .GetAwaiter().GetResult();
            var tabla = ToDt(resultado);
            return tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
        }

        /// <summary>
        /// A null DTO or null column list gives a table with no columns, and a null row list gives
        /// columns but no rows. Rows are copied by position: cells past the column count are
        /// dropped, and missing trailing cells stay null in the array given to Rows.Add. For
        /// example, columns [a, b] and the row [1] give one row with a = 1 and b left at its column
        /// default. AcceptChanges marks the rows as unchanged rather than added.
        /// </summary>
        private static DataTable ToDt(OrdenCompraRemisionVinculoTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas) DataColumnDedupExtensions.AddDedup(dt.Columns, c, typeof(object)); // todas object, no 'dato was of wrong type'
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var fila in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    values[i] = Unwrap(fila[i]);
                dt.Rows.Add(values);
            }
            dt.AcceptChanges();
            return dt;
        }

        // Los valores pueden llegar como System.Text.Json.JsonElement:
        // se convierten al tipo nativo (o DBNull.Value si son nulos).
        private static object Unwrap(object v)
        {
            // Both a null reference and a JSON null become DBNull.Value, the marker a DataTable
            // uses for an empty cell. A JSON string never comes back as null here.
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // An integer that fits a long comes back as long (42 becomes 42L); 3.5
                        // fails that test and becomes a double. A number neither accepts is kept
                        // as its raw JSON text, and objects and arrays also fall through to raw
                        // text.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    default: return je.GetRawText();
                }
            }
            // Values that are not a JsonElement are passed through unchanged.
            return v;
        }
    }
}
