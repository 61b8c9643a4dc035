/*
 * Turns report queries into calls on ServiceLocator.Consultas and hands the results back as
 * DataTable or DataSet objects. Each public method builds an input DTO from its arguments, then
 * either awaits or blocks on the facade call. The returned GalvefenTablaDto goes through
 * ToDataTable, which maps every JSON cell to a CLR value through Unwrap. Overloads that take a raw
 * SQL fragment never send it; they only look for known substrings to set filter flags or pull out
 * quoted values, and date strings go through ParseFecha. CobrosPorDocumento also retypes two
 * result tables with TiparColumnas and links them by IdDoc. The class keeps no state, so its
 * methods can be called in any order.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de Consultas.cs (desktop). Cada metodo llama al facade
    /// <see cref="ServiceLocator.Consultas"/> con un DTO y reconstruye el
    /// <see cref="DataTable"/> desde el <see cref="GalvefenTablaDto"/> que el API
    /// devuelve -> el llamador no cambia. Las sobrecargas no-async usan
    /// <c>GetAwaiter().GetResult()</c> (no <c>.Result</c> -> evita la
    /// excepcion agregada de tarea cancelada).
    /// </summary>
    public class Consultas
    {
        #region DataTable (async + sync anidadas)

        public async Task<DataTable> ObtenerStockUnAlmacenConsultaAsync(string codalmacen, int codempresa, string SqlQuery)
        {
            // Filter code sent to the service. 0 means no stock filter, and it stays 0 when
            // SqlQuery is null or holds none of the three conditions.
            int filtroStock = 0;
            // The checks run in order and the first match wins. Each is an ordinal, case-sensitive
            // substring test, so spacing must match exactly: a query holding "al.stockactual > 0"
            // yields 2, while "al.stockactual>0" leaves 0.
            if (SqlQuery != null)
                if (SqlQuery.Contains("al.stockactual < 0")) filtroStock = 1;
                else if (SqlQuery.Contains("al.stockactual > 0")) filtroStock = 2;
                else if (SqlQuery.Contains("al.stockactual = 0")) filtroStock = 3;

            // ConfigureAwait(false) lets the table conversion run off the caller's context. The
            // table comes back after AcceptChanges, so its rows are in the Unchanged state.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerStockUnAlmacenConsulta(new ConsultasStockInputDto
            {
                codalmacen = codalmacen,
                codempresa = codempresa,
                filtroStock = filtroStock
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosConsultaCompAsync(string codproveedor, string fecemis, string fecven, int codempresa)
        {
            // Both date strings go through ParseFecha, so an empty or unparsable value becomes the
            // 1901 base date instead of raising an error.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerTodosConsultaComp(new ConsultasFechaProveedorInputDto
            {
                codproveedor = codproveedor,
                fecemis = ParseFecha(fecemis),
                fecven = ParseFecha(fecven),
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerConsultaDocumentosTransporteAsync(string placa, string fecemis, string fecven, int codempresa)
        {
            // Uses the same date handling as the purchase query. placa is sent exactly as given,
            // null included.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerConsultaDocumentosTransporte(new ConsultasTransporteInputDto
            {
                placa = placa,
                fecemis = ParseFecha(fecemis),
                fecven = ParseFecha(fecven),
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosConsultaFactAsync(string strsql, string codcliente, string fecemis, string fecven, int codempresa)
        {
            // Only two flags and two quoted values are read from strsql; the fragment itself is
            // never forwarded. When strsql is null, both flags stay false and both values stay
            // empty strings.
            bool soloFactura = false;
            bool soloNotas = false;
            string codvendedor = "";
            string ruccliente = "";
            if (strsql != null)
            {
                // The two flags are set independently, so a fragment that contains both length
                // tests sends both as true.
                if (strsql.Contains("len(numeroplanillaexp)=17")) soloFactura = true;
                if (strsql.Contains("len(numeroplanillaexp)<=10")) soloNotas = true;
                // Each value is the text between the marker and the next single quote. For
                // "codvendedor='V7' and x" that is V7. A missing marker or a missing closing quote
                // gives an empty string.
                codvendedor = ExtraerEntreComillas(strsql, "codvendedor='");
                ruccliente = ExtraerEntreComillas(strsql, "ruccliente='");
            }

            // Unlike the typed overloads, this one does not coalesce codcliente, so a null
            // argument reaches the DTO as null.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerTodosConsultaFact(new ConsultasFactInputDto
            {
                soloFactura = soloFactura,
                soloNotas = soloNotas,
                codvendedor = codvendedor,
                ruccliente = ruccliente,
                codcliente = codcliente,
                fecemis = ParseFecha(fecemis),
                fecven = ParseFecha(fecven),
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> Retenciones15PorcAsync(string fecemis, string codsucursal, int codempresa)
        {
            // fecemis is the only date here, and it is parsed with the same fallbacks as in the
            // range queries.
            return ToDataTable(await ServiceLocator.Consultas.Retenciones15Porc(new ConsultasSucursalInputDto
            {
                fecemis = ParseFecha(fecemis),
                codsucursal = codsucursal,
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> FacturasObmetroAsync(string fecemis, string codsucursal, int codempresa)
        {
            // Uses the same DTO shape and date handling as Retenciones15Porc; only the facade
            // method differs.
            return ToDataTable(await ServiceLocator.Consultas.FacturasObmetro(new ConsultasSucursalInputDto
            {
                fecemis = ParseFecha(fecemis),
                codsucursal = codsucursal,
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        // --------- strongly-typed (bool/DateTime) ---------

        public async Task<DataTable> ObtenerTodosConsultaFactAsync(bool soloFactura, bool soloNotas, string codvendedor,
            string ruccliente, string codcliente, DateTime fecemis, DateTime fecven, int codempresa)
        {
            // Null text arguments become empty strings, and the DateTime values are sent
            // unchanged, so the 1901 fallback never applies on this path.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerTodosConsultaFact(new ConsultasFactInputDto
            {
                soloFactura = soloFactura,
                soloNotas = soloNotas,
                codvendedor = codvendedor ?? "",
                ruccliente = ruccliente ?? "",
                codcliente = codcliente ?? "",
                fecemis = fecemis,
                fecven = fecven,
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosConsultaCompAsync(string codproveedor, DateTime fecemis, DateTime fecven, int codempresa)
        {
            // Only codproveedor is null-coalesced; the two dates are passed through as given.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerTodosConsultaComp(new ConsultasFechaProveedorInputDto
            {
                codproveedor = codproveedor ?? "",
                fecemis = fecemis,
                fecven = fecven,
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerStockUnAlmacenConsultaAsync(string codalmacen, int codempresa, int filtroStock)
        {
            // filtroStock is sent without a range check, whereas the string overload only ever
            // produces 0 to 3.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerStockUnAlmacenConsulta(new ConsultasStockInputDto
            {
                codalmacen = codalmacen,
                codempresa = codempresa,
                filtroStock = filtroStock
            }).ConfigureAwait(false));
        }

        // --------- nested sync wrappers ---------

        public DataTable ObtenerStockUnAlmacenConsulta(string codalmacen, int codempresa, string SqlQuery)
        {
            // Repeats the substring test of the async string overload, so both produce the same
            // filter code for the same query text.
            int filtroStock = 0;
            if (SqlQuery != null)
                if (SqlQuery.Contains("al.stockactual < 0")) filtroStock = 1;
                else if (SqlQuery.Contains("al.stockactual > 0")) filtroStock = 2;
                else if (SqlQuery.Contains("al.stockactual = 0")) filtroStock = 3;

            // Blocks the calling thread until the facade task ends, then converts the result
            // exactly as the async overload does.
            return ToDataTable(ServiceLocator.Consultas.ObtenerStockUnAlmacenConsulta(new ConsultasStockInputDto
            {
                codalmacen = codalmacen,
                codempresa = codempresa,
                filtroStock = filtroStock
            }).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosConsultaComp(string codproveedor, string fecemis, string fecven, int codempresa)
        {
            // Blocking twin of ObtenerTodosConsultaCompAsync with string dates, parsed through
            // ParseFecha.
            return ToDataTable(ServiceLocator.Consultas.ObtenerTodosConsultaComp(new ConsultasFechaProveedorInputDto
            {
                codproveedor = codproveedor,
                fecemis = ParseFecha(fecemis),
                fecven = ParseFecha(fecven),
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable ObtenerConsultaDocumentosTransporte(string placa, string fecemis, string fecven, int codempresa)
        {
            // Blocking twin of the transport query, with the same ParseFecha fallbacks.
            return ToDataTable(ServiceLocator.Consultas.ObtenerConsultaDocumentosTransporte(new ConsultasTransporteInputDto
            {
                placa = placa,
                fecemis = ParseFecha(fecemis),
                fecven = ParseFecha(fecven),
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosConsultaFact(string strsql, string codcliente, string fecemis, string fecven, int codempresa)
        {
            bool soloFactura = false;
            bool soloNotas = false;
            string codvendedor = "";
            string ruccliente = "";
            if (strsql != null)
            {
                if (strsql.Contains("len(numeroplanillaexp)=17")) soloFactura = true;
                if (strsql.Contains("len(numeroplanillaexp)<=10")) soloNotas = true;
                codvendedor = ExtraerEntreComillas(strsql, "codvendedor='");
                // Same extraction rules as in the async string overload: first occurrence only,
                // and an empty string when there is no closing quote.
                ruccliente = ExtraerEntreComillas(strsql, "ruccliente='");
            }

            // codcliente is not coalesced here either, so null passes through.
            return ToDataTable(ServiceLocator.Consultas.ObtenerTodosConsultaFact(new ConsultasFactInputDto
            {
                soloFactura = soloFactura,
                soloNotas = soloNotas,
                codvendedor = codvendedor,
                ruccliente = ruccliente,
                codcliente = codcliente,
                fecemis = ParseFecha(fecemis),
                fecven = ParseFecha(fecven),
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable Retenciones15Porc(string fecemis, string codsucursal, int codempresa)
        {
            // Blocking twin of Retenciones15PorcAsync.
            return ToDataTable(ServiceLocator.Consultas.Retenciones15Porc(new ConsultasSucursalInputDto
            {
                fecemis = ParseFecha(fecemis),
                codsucursal = codsucursal,
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable FacturasObmetro(string fecemis, string codsucursal, int codempresa)
        {
            // Blocking twin of FacturasObmetroAsync.
            return ToDataTable(ServiceLocator.Consultas.FacturasObmetro(new ConsultasSucursalInputDto
            {
                fecemis = ParseFecha(fecemis),
                codsucursal = codsucursal,
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosConsultaFact(bool soloFactura, bool soloNotas, string codvendedor,
            string ruccliente, string codcliente, DateTime fecemis, DateTime fecven, int codempresa)
        {
            // Null text arguments become empty strings; the dates are sent as given.
            return ToDataTable(ServiceLocator.Consultas.ObtenerTodosConsultaFact(new ConsultasFactInputDto
            {
                soloFactura = soloFactura,
                soloNotas = soloNotas,
                codvendedor = codvendedor ?? "",
                ruccliente = ruccliente ?? "",
                codcliente = codcliente ?? "",
                fecemis = fecemis,
                fecven = fecven,
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosConsultaComp(string codproveedor, DateTime fecemis, DateTime fecven, int codempresa)
        {
            // Only codproveedor is coalesced to an empty string.
            return ToDataTable(ServiceLocator.Consultas.ObtenerTodosConsultaComp(new ConsultasFechaProveedorInputDto
            {
                codproveedor = codproveedor ?? "",
                fecemis = fecemis,
                fecven = fecven,
                codempresa = codempresa
            }).GetAwaiter().GetResult());
        }

        public DataTable ObtenerStockUnAlmacenConsulta(string codalmacen, int codempresa, int filtroStock)
        {
            // filtroStock is passed straight through, with no translation from SQL text.
            return ToDataTable(ServiceLocator.Consultas.ObtenerStockUnAlmacenConsulta(new ConsultasStockInputDto
            {
                codalmacen = codalmacen,
                codempresa = codempresa,
                filtroStock = filtroStock
            }).GetAwaiter().GetResult());
        }

        // --------- strongly-typed async (TablaDto primitive) ---------

        public async Task<DataTable> ObtenerTodosConsultaFactTablaAsync(bool soloFactura, bool soloNotas, string codvendedor,
            string ruccliente, string codcliente, DateTime fecemis, DateTime fecven, int codempresa)
        {
            // Builds the same request as the typed ObtenerTodosConsultaFactAsync overload; only
            // the method name differs.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerTodosConsultaFact(new ConsultasFactInputDto
            {
                soloFactura = soloFactura,
                soloNotas = soloNotas,
                codvendedor = codvendedor ?? "",
                ruccliente = ruccliente ?? "",
                codcliente = codcliente ?? "",
                fecemis = fecemis,
                fecven = fecven,
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosConsultaCompTablaAsync(string codproveedor, DateTime fecemis, DateTime fecven, int codempresa)
        {
            // Same request as the typed ObtenerTodosConsultaCompAsync overload.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerTodosConsultaComp(new ConsultasFechaProveedorInputDto
            {
                codproveedor = codproveedor ?? "",
                fecemis = fecemis,
                fecven = fecven,
                codempresa = codempresa
            }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerStockUnAlmacenConsultaTablaAsync(string codalmacen, int codempresa, int filtroStock)
        {
            // Same request as the int-filter ObtenerStockUnAlmacenConsultaAsync overload.
            return ToDataTable(await ServiceLocator.Consultas.ObtenerStockUnAlmacenConsulta(new ConsultasStockInputDto
            {
                codalmacen = codalmacen,
                codempresa = codempresa,
                filtroStock = filtroStock
            }).ConfigureAwait(false));
        }

        public DataSet CobrosPorDocumento(int codempresa, string codcliente)
        {
            // codcliente is trimmed, and null is sent as an empty string. A null reply is replaced
            // by an empty CobrosPorDocumentoDto, so the code below always has an object to read.
            var r = ServiceLocator.Consultas.CobrosPorDocumento(new CobrosPorDocumentoInputDto
            {
                codempresa = codempresa,
                codcliente = (codcliente ?? "").Trim()
            }).GetAwaiter().GetResult() ?? new CobrosPorDocumentoDto();

            var ds = new DataSet();
            // In Documentos, IdDoc and Numero become int, Valor, Cobrado and Saldo become decimal,
            // and the two dates become DateTime. Any other column that arrives becomes string.
            var tDoc = TiparColumnas(ToDataTable(r.Documentos), "Documentos",
                new[] { "IdDoc", "Numero" }, new[] { "Valor", "Cobrado", "Saldo" }, new[] { "FechaEmision", "FechaVenc" });
            // In Cobros, Anulado is typed as int along with the two ids, so a JSON true or false
            // in that column is converted to 1 or 0.
            var tCob = TiparColumnas(ToDataTable(r.Cobros), "Cobros",
                new[] { "IdDoc", "CodCobro", "Anulado" }, new[] { "MontoAplicado", "TotalCobro" }, new[] { "FechaCobro" });
            ds.Tables.Add(tDoc);
            ds.Tables.Add(tCob);
            // When the reply is empty, both tables have no columns, so the relation is skipped and
            // the DataSet just holds two empty tables.
            if (tDoc.Columns.Contains("IdDoc") && tCob.Columns.Contains("IdDoc"))
                ds.Relations.Add(new DataRelation("Cobros", tDoc.Columns["IdDoc"], tCob.Columns["IdDoc"], false));
            return ds;
        }

        public int? IdDocumccFactura(int codempresa, int codfactura)
        {
            // Blocks on the facade and returns its nullable id unchanged; null comes straight from
            // the facade call.
            return ServiceLocator.Consultas.IdDocumccFactura(new IdDocumccFacturaInputDto
            {
                codempresa = codempresa,
                codfactura = codfactura
            }).GetAwaiter().GetResult();
        }

        #endregion

        // ------------------------------ helpers locales ------------------------------

        /// <summary>Copia la tabla con columnas tipadas: enteros -> int, montos -> decimal, fechas -> DateTime,
        /// el resto -> string. AcceptChanges al final.</summary>
        private static DataTable TiparColumnas(DataTable src, string nombre, string[] enteros, string[] montos, string[] fechas)
        {
            var dt = new DataTable(nombre);
            // Names and column order are copied from src; only the type is chosen. The lists are
            // checked in the order enteros, montos, fechas, so a name that appears in several
            // lists takes the type of the first.
            foreach (DataColumn c in src.Columns)
            {
                Type tipo;
                if (Array.IndexOf(enteros, c.ColumnName) >= 0) tipo = typeof(int);
                else if (Array.IndexOf(montos, c.ColumnName) >= 0) tipo = typeof(decimal);
                else if (Array.IndexOf(fechas, c.ColumnName) >= 0) tipo = typeof(DateTime);
                else tipo = typeof(string);
                dt.Columns.Add(c.ColumnName, tipo);
            }

            // Invariant culture keeps number and date text conversion independent of the machine's
            // regional settings.
            var inv = CultureInfo.InvariantCulture;
            foreach (DataRow r in src.Rows)
            {
                var row = dt.NewRow();
                foreach (DataColumn c in src.Columns)
                {
                    var v = r[c];
                    // A null or DBNull cell stays DBNull whatever the target type.
                    if (v == null || v == DBNull.Value)
                    {
                        row[c.ColumnName] = DBNull.Value;
                        continue;
                    }
                    var tipo = dt.Columns[c.ColumnName].DataType;
                    // A double is turned into decimal through its "R" text, so 0.1 becomes "0.1"
                    // and then 0.1m, keeping the digits the double prints. A DateTime is kept as
                    // is, and other date values are parsed with RoundtripKind so a trailing Z or
                    // an offset sets the Kind. Text that does not parse, or a number out of range
                    // such as a long above Int32.MaxValue, throws out of the method.
                    if (tipo == typeof(int))
                        row[c.ColumnName] = Convert.ToInt32(v, inv);
                    else if (tipo == typeof(decimal))
                        row[c.ColumnName] = v is double d
                            ? decimal.Parse(d.ToString("R", inv), inv)
                            : Convert.ToDecimal(v, inv);
                    else if (tipo == typeof(DateTime))
                        row[c.ColumnName] = v is DateTime f
                            ? f
                            : DateTime.Parse(Convert.ToString(v, inv), inv, DateTimeStyles.RoundtripKind);
                    else
                        row[c.ColumnName] = Convert.ToString(v, inv);
                }
                dt.Rows.Add(row);
            }
            // AcceptChanges marks every copied row Unchanged, so the new table reports no pending
            // changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Reconstruye el DataTable desde las columnas y filas del DTO (columnas object),
        /// AcceptChanges al final.</summary>
        private static DataTable ToDataTable(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            // A null DTO or a null column list gives an empty table with no columns, which the
            // IdDoc check in CobrosPorDocumento depends on.
            if (t == null || t.Columnas == null) { dt.AcceptChanges(); return dt; }
            // Every column is typed object, so each cell keeps whatever CLR type Unwrap chose for
            // it.
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (t.Filas != null)
                foreach (var f in t.Filas)
                {
                    // The array is sized to the column count. Extra cells in a row are dropped,
                    // and a short row leaves its trailing slots null.
                    var row = new object[t.Columnas.Count];
                    for (int i = 0; i < row.Length && i < f.Count; i++) row[i] = Unwrap(f[i]);
                    dt.Rows.Add(row);
                }
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object o)
        {
            // Null is mapped to DBNull so it can be stored as a DataRow cell.
            if (o == null) return DBNull.Value;
            // Cells deserialized into object by System.Text.Json arrive as JsonElement; values of
            // any other type pass through unchanged.
            if (o is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String: return je.GetString();
                    case JsonValueKind.Number:
                        // Numbers take the narrowest type that fits: 42 becomes int, 3000000000
                        // becomes long and 2.5 becomes double. Anything else falls back to its raw
                        // JSON text.
                        if (je.TryGetInt32(out var i)) return i;
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return DBNull.Value;
                    // Objects, arrays and undefined values are returned as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return o;
        }

        /// <summary>yyyyMMdd -> cultura local -> formato invariante -> fecha base 1901-01-01.</summary>
        private static DateTime ParseFecha(string s)
        {
            // Null or empty input returns the 1901 base date instead of failing.
            if (string.IsNullOrEmpty(s)) return new DateTime(1901, 1, 1);
            // Eight-digit year-month-day text is tried first, so it is never read through a
            // culture-specific format.
            if (DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var f))
                return f;
            // The current culture is tried before the invariant one, so the same text can give
            // different dates on machines with different regional settings.
            if (DateTime.TryParse(s, out var f3)) return f3;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var f2))
                return f2;
            // Text that no format accepts gets the same 1901 base date as empty input.
            return new DateTime(1901, 1, 1);
        }

        private static string ExtraerEntreComillas(string source, string marker)
        {
            // Only the first occurrence of marker counts, compared ordinally and case-sensitively.
            int i = source.IndexOf(marker, StringComparison.Ordinal);
            if (i < 0) return "";
            // start points just past the marker, which itself ends with the opening quote. A
            // closing quote right after it therefore gives an empty string.
            int start = i + marker.Length;
            int end = source.IndexOf('\'', start);
            if (end < 0) return "";
            return source.Substring(start, end - start);
        }
    }
}
