/*
 * Adapts the discrepancy-by-entry service for callers that work with DataTables. Listar and
 * Reparar exist in async and blocking forms. Both call ServiceLocator.DescuadrePorAsiento and turn
 * the returned column/row DTO into a DataTable through ToDt, which uses Unwrap to convert each
 * cell from JSON into a plain .NET value. The document-level actions (recontabilizar, simular,
 * contabilizar asiento editado) pass their typed DTOs through unchanged. Null string arguments are
 * sent as empty strings.
 */
using System;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Espejo de la clase BLL DescuadrePorAsiento. Migrada a API.
    public class DescuadrePorAsiento
    {
        public async System.Threading.Tasks.Task<DataTable> ListarAsync(int anio, int mes, int codempresa, string seccion)
        {
            return ToDt(await ServiceLocator.DescuadrePorAsiento.Listar(anio, mes, codempresa, seccion).ConfigureAwait(false));
        }

        /// <summary>
        /// Packs the arguments into one input DTO. tipo_fix, usuario and codcuenta become "" when
        /// null, while diferencia stays null if not given. The server's answer comes back as a
        /// table, the same way Listar's does.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> RepararAsync(int numerocomprobante, int mes, int anio, int ejercicio,
            int codempresa, string tipo_fix, string usuario, decimal? diferencia, string codcuenta, bool forzar)
        {
            return ToDt(await ServiceLocator.DescuadrePorAsiento.Reparar(new DescuadrePorAsientoRepararInputDto
            {
                numerocomprobante = numerocomprobante,
                mes = mes,
                anio = anio,
                ejercicio = ejercicio,
                codempresa = codempresa,
                tipo_fix = tipo_fix ?? "",
                usuario = usuario ?? "",
                diferencia = diferencia,
                codcuenta = codcuenta ?? "",
                forzar = forzar
            }).ConfigureAwait(false));
        }

        // --------------------------------------------------------------
        // Wrappers síncronos para los llamadores que usan Listar y Reparar
        // de forma sincrónica. Llaman directamente a ServiceLocator y
        // esperan con .GetAwaiter().GetResult().
        // --------------------------------------------------------------
        public DataTable Listar(int anio, int mes, int codempresa, string seccion)
        {
            // GetAwaiter().GetResult() blocks the calling thread until the request finishes. It
            // rethrows the service's exception directly instead of wrapping it in an
            // AggregateException.
            return ToDt(ServiceLocator.DescuadrePorAsiento.Listar(anio, mes, codempresa, seccion).GetAwaiter().GetResult());
        }

        public DataTable Reparar(int numerocomprobante, int mes, int anio, int ejercicio,
            int codempresa, string tipo_fix, string usuario, decimal? diferencia, string codcuenta, bool forzar)
        {
            return ToDt(ServiceLocator.DescuadrePorAsiento.Reparar(new DescuadrePorAsientoRepararInputDto
            {
                numerocomprobante = numerocomprobante,
                mes = mes,
                anio = anio,
                ejercicio = ejercicio,
                codempresa = codempresa,
                tipo_fix = tipo_fix ?? "",
                usuario = usuario ?? "",
                diferencia = diferencia,
                codcuenta = codcuenta ?? "",
                forzar = forzar
            }).GetAwaiter().GetResult());
        }

        // Recontabilización de un documento con asiento desbalanceado.
        public System.Threading.Tasks.Task<DescuadreAccionResultDto> RecontabilizarDocumentoAsync(int codempresa, string origen, long nroorigen)
        {
            return ServiceLocator.DescuadrePorAsiento.RecontabilizarDocumento(new DescuadreDocumentoInputDto
            {
                codempresa = codempresa,
                origen = origen ?? "",
                nroorigen = nroorigen
            });
        }

        // Pre-editor del asiento desbalanceado. Delegan al servicio.
        public System.Threading.Tasks.Task<DescuadrePropuestaAsientoDto> SimularContabilizacionAsync(int codempresa, string origen, long nroorigen)
        {
            return ServiceLocator.DescuadrePorAsiento.SimularContabilizacion(new DescuadreDocumentoInputDto
            {
                codempresa = codempresa,
                origen = origen ?? "",
                nroorigen = nroorigen
            });
        }

        public System.Threading.Tasks.Task<DescuadreAccionResultDto> ContabilizarAsientoEditadoAsync(DescuadreAsientoEditadoInputDto input)
        {
            return ServiceLocator.DescuadrePorAsiento.ContabilizarAsientoEditado(input);
        }

        /// <summary>
        /// Builds a table whose columns are all typed object. A null DTO or null Columnas gives an
        /// empty table with no columns, and a null Filas gives the columns with no rows.
        /// </summary>
        private static DataTable ToDt(DescuadrePorAsientoTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;

            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object)); // AddDedup: tolera nombres repetidos.

            if (src.Filas != null)
            {
                foreach (var srcRow in src.Filas)
                {
                    var arr = new object[dt.Columns.Count];
                    // Each row array is sized to the column count. Extra cells in a source row are
                    // dropped, and if the row is short the remaining slots stay null.
                    for (int i = 0; i < dt.Columns.Count && i < srcRow.Count; i++)
                        arr[i] = Unwrap(srcRow[i]);
                    dt.Rows.Add(arr);
                }
            }
            // AcceptChanges marks the added rows as Unchanged, so callers that inspect GetChanges
            // or RowState do not see them as pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts a deserialized cell into a value the DataTable can hold. Null and JSON null
        /// become DBNull, strings stay strings (a null string becomes ""), and booleans become
        /// bool. Any value that is not a JsonElement is returned unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integral numbers become long and all others double. For example, 42
                        // yields 42L, while 42.5 fails TryGetInt64 and yields 42.5 as a double.
                        // The raw JSON text is the last fallback.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    // Objects and arrays are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
