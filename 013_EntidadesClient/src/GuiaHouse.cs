/*
 * Client-side facade for guía house operations: each method forwards to ServiceLocator.GuiaHouse
 * and adapts the result for callers that work with DataTable and DataSet. Table results arrive as
 * GalvefenTablaDto, a set of column names plus rows of values that may be JsonElement. They are
 * rebuilt in one of two ways: loosely, with object columns and values unwrapped by JSON kind, or,
 * for ConciliacionLibrasMaster, with column types chosen by column name. Invoice link and unlink
 * requests carry an idempotency key, and the two list queries replace a null reply with an empty
 * list. The synchronous variants block on the same service calls and share the converters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class GuiaHouse
    {
        /// <summary>
        /// Nombres de las tablas del DataSet de conciliación (se reconstruyen desde
        /// <see cref="GuiaMasterConciliacionLibrasDto"/>).
        /// </summary>
        public const string TablaConciliacionGuias = "Guias";
        /// <summary>
        /// The table names are public so callers can pick each table out of the returned DataSet by
        /// name.
        /// </summary>
        public const string TablaConciliacionDetalle = "Detalle";

        public async Task VincularFacturaAsync(List<int> idsGuiaHouse, int codfactura, int codempresa, string idempotencyKey = null)
        {
            // A null or empty id list returns without calling the service. A blank idempotencyKey
            // is replaced by a fresh Guid, so two calls without an explicit key never share one.
            if (idsGuiaHouse == null || idsGuiaHouse.Count == 0) return;
            await ServiceLocator.GuiaHouse.VincularFactura(new GuiaHouseVincularInputDto
            {
                Codempresa = codempresa,
                Codfactura = codfactura,
                Ids = idsGuiaHouse,
                IdempotencyKey = string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString() : idempotencyKey
            }).ConfigureAwait(false);
        }

        public async Task DesvincularFacturaAsync(int codfactura, int codempresa)
        {
            // A new key is generated on every call, so repeated unlinks of the same factura each
            // carry a different IdempotencyKey.
            await ServiceLocator.GuiaHouse.DesvincularFactura(new GuiaHouseDesvincularInputDto
            {
                Codempresa = codempresa,
                Codfactura = codfactura,
                IdempotencyKey = Guid.NewGuid().ToString()
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Cliente destino al facturar a la sucursal <paramref name="codempresaFactura"/>: el
        /// <c>CodCliente</c> devuelto por el servicio, o vacío si no hay resultado.
        /// </summary>
        public async Task<string> ObtenerClienteFacturacionAsync(int idAgencia, int codempresaFactura)
        {
            var dto = await ServiceLocator.GuiaHouse
                .ObtenerClienteFacturacion(idAgencia, codempresaFactura).ConfigureAwait(false);
            // A null DTO and a null CodCliente both yield an empty string, never null.
            return dto?.CodCliente ?? "";
        }

        /// <summary>
        /// Guías por facturar del período, devueltas como DataTable.
        /// </summary>
        public async Task<DataTable> ObtenerGuiasXfacturarAsync(int codempresa, DateTime fechaini, DateTime fechafin)
        {
            var dto = await ServiceLocator.GuiaHouse
                .ObtenerGuiasXfacturar(codempresa, fechaini, fechafin).ConfigureAwait(false);
            // Uses the loose conversion: the columns are object-typed and the cells keep the
            // runtime types that Unwrap produces.
            return ToDt(dto);
        }

        /// <summary>
        /// Conciliación de libras de Master: "Guias" y "Detalle". Devuelve siempre los dos
        /// DataTables para que el caller pueda escupir el Excel multi-hoja sin null checks; el reconstruido
        /// conserva los nombres de columna recibidos (ver <see cref="GuiaMasterConciliacionLibrasDto"/>).
        /// </summary>
        public async Task<DataSet> ObtenerConciliacionLibrasMasterAsync(int codempresa, DateTime desde, DateTime hasta)
        {
            var dto = await ServiceLocator.GuiaHouse
                .ObtenerConciliacionLibrasMaster(codempresa, desde, hasta).ConfigureAwait(false);
            return ToDsConciliacion(dto);
        }

        /// <summary>Estado de facturación por House, en bloque.</summary>
        public async Task<List<GuiaHouseEstadoConfirmacionDto>> ObtenerEstadoConfirmacionAsync(
            int codempresaFactura, int codempresaOrigen, List<int> ids)
        {
            // await binds tighter than ??, so a null list from the service is replaced by an empty
            // list rather than returned as null.
            return await ServiceLocator.GuiaHouse
                       .ObtenerEstadoConfirmacion(codempresaFactura, codempresaOrigen, ids)
                       .ConfigureAwait(false)
                   ?? new List<GuiaHouseEstadoConfirmacionDto>();
        }

        /// <summary>
        /// Guías (Houses) por facturar del <paramref name="idAgente"/> en el período.
        /// </summary>
        public async Task<List<GuiaHouseEstadoConfirmacionDto>> ObtenerPorFacturarAgenteAsync(
            int codempresaFactura, int codempresaOrigen, int idAgente, DateTime desde, DateTime hasta)
        {
            return await ServiceLocator.GuiaHouse
                       .ObtenerPorFacturarAgente(codempresaFactura, codempresaOrigen, idAgente, desde, hasta)
                       .ConfigureAwait(false)
                   ?? new List<GuiaHouseEstadoConfirmacionDto>();
        }

        // ─── Versiones sincrónicas (bloqueantes) ──────────────────────────────

        public void VincularFactura(List<int> idsGuiaHouse, int codfactura, int codempresa, string idempotencyKey = null)
        {
            if (idsGuiaHouse == null || idsGuiaHouse.Count == 0) return;
            ServiceLocator.GuiaHouse.VincularFactura(new GuiaHouseVincularInputDto
            {
                Codempresa = codempresa,
                Codfactura = codfactura,
                Ids = idsGuiaHouse,
                IdempotencyKey = string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString() : idempotencyKey
            }).GetAwaiter().GetResult();
        }

        public void DesvincularFactura(int codfactura, int codempresa)
        {
            ServiceLocator.GuiaHouse.DesvincularFactura(new GuiaHouseDesvincularInputDto
            {
                Codempresa = codempresa,
                Codfactura = codfactura,
                IdempotencyKey = Guid.NewGuid().ToString()
            }).GetAwaiter().GetResult();
        }

        public string ObtenerClienteFacturacion(int idAgencia, int codempresaFactura)
        {
            var dto = ServiceLocator.GuiaHouse
                .ObtenerClienteFacturacion(idAgencia, codempresaFactura).GetAwaiter().GetResult();
            return dto?.CodCliente ?? "";
        }

        public DataTable ObtenerGuiasXfacturar(int codempresa, DateTime fechaini, DateTime fechafin)
        {
            var dto = ServiceLocator.GuiaHouse
                .ObtenerGuiasXfacturar(codempresa, fechaini, fechafin).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataSet ObtenerConciliacionLibrasMaster(int codempresa, DateTime desde, DateTime hasta)
        {
            var dto = ServiceLocator.GuiaHouse
                .ObtenerConciliacionLibrasMaster(codempresa, desde, hasta).GetAwaiter().GetResult();
            return ToDsConciliacion(dto);
        }

        // ─── Conversores ──────────────────────────────────────────────────────

        /// <summary>
        /// Re-arma el DataSet con las dos tablas con columnas tipadas: AWB/Tipo/Estado/EstadoConciliacion/
        /// Sucursal como string; Emision como fecha; Houses y Facturas como enteros; demás, decimal.
        /// </summary>
        private static DataSet ToDsConciliacion(GuiaMasterConciliacionLibrasDto dto)
        {
            // Both tables are added even when dto is null. In that case each is an empty,
            // correctly named table with no columns.
            var ds = new DataSet("ConciliacionLibrasMaster");
            ds.Tables.Add(ToDtConciliacion(dto?.Guias, TablaConciliacionGuias));
            ds.Tables.Add(ToDtConciliacion(dto?.Detalle, TablaConciliacionDetalle));
            return ds;
        }

        /// <summary>
        /// The lookups ignore case, so a column sent as awb or EMISION still gets its intended
        /// type.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> ColumnasTexto =
            new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            { "AWB", "Tipo", "Estado", "EstadoConciliacion", "Sucursal" };

        /// <summary>
        /// Emision llega como texto de fecha, por lo que se tipa como FECHA acá.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> ColumnasFecha =
            new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            { "Emision" };

        private static readonly System.Collections.Generic.HashSet<string> ColumnasEntero =
            new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            { "Houses", "Facturas" };

        private static DataTable ToDtConciliacion(GalvefenTablaDto dto, string nombre)
        {
            var dt = new DataTable(nombre);
            // A missing table yields an empty named DataTable instead of null.
            if (dto == null) return dt;
            foreach (var col in dto.Columnas)
            {
                // The type is chosen by name, checking the text set first, then the date set, then
                // the integer set, and otherwise decimal. For example, columns AWB, Emision,
                // Houses and Total become string, DateTime, int and decimal. An unlisted column
                // holding non-numeric text therefore makes the conversion throw.
                var tipo = ColumnasTexto.Contains(col) ? typeof(string)
                    : ColumnasFecha.Contains(col) ? typeof(DateTime)
                    : ColumnasEntero.Contains(col) ? typeof(int)
                    : typeof(decimal);
                dt.Columns.Add(col, tipo);
            }
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Values are placed by position, so each row in Filas must follow the order of
                // Columnas. A short row leaves its remaining cells DBNull, and extra values beyond
                // the column count are ignored.
                for (var i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = ConvertirValor(fila[i], dt.Columns[i].DataType) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static object ConvertirValor(object v, Type tipo)
        {
            if (v == null) return null;
            var inv = CultureInfo.InvariantCulture;

            // Values that System.Text.Json deserialized into object arrive as JsonElement and take
            // this branch. Any other object falls through to the Convert calls at the end.
            if (v is JsonElement je)
            {
                if (je.ValueKind == JsonValueKind.Null || je.ValueKind == JsonValueKind.Undefined) return null;

                if (tipo == typeof(string))
                    return je.ValueKind == JsonValueKind.String ? je.GetString() : je.GetRawText();
                if (tipo == typeof(DateTime))
                    return DateTime.Parse(je.GetString(), inv, DateTimeStyles.RoundtripKind);
                if (tipo == typeof(int))
                    return je.ValueKind == JsonValueKind.Number ? je.GetInt32() : int.Parse(je.GetString(), inv);
                // decimal
                return je.ValueKind == JsonValueKind.Number ? je.GetDecimal() : decimal.Parse(je.GetString(), NumberStyles.Number, inv);
            }

            if (tipo == typeof(string)) return Convert.ToString(v, inv);
            if (tipo == typeof(DateTime)) return Convert.ToDateTime(v, inv);
            if (tipo == typeof(int)) return Convert.ToInt32(v, inv);
            // Anything that is not JSON converts through Convert with the invariant culture. This
            // last line covers every decimal column.
            return Convert.ToDecimal(v, inv);
        }

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // Every column is typed object, so each cell keeps whatever runtime type Unwrap
            // returns, and no column type is enforced.
            foreach (var col in dto.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                for (var i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return null;
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // Every JSON string is tried as a date first. Text in a form
                        // TryGetDateTime accepts, such as ISO 8601, becomes DateTime, and anything
                        // else stays a string.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integral numbers become long, others double, so 42 gives 42L and 42.5
                        // gives 42.5d. A number that fits neither falls back to its raw text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects and arrays come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            // Anything that is not a JsonElement, including null, passes through unchanged, and
            // the caller maps null to DBNull.
            return v;
        }
    }
}
