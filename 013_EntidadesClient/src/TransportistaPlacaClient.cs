/*
 * Wraps a remote service for transport plates behind ITransportistaPlacaService. Each method
 * builds a relative URL under api/transportista-placa, escapes string query values, and sends a
 * GET or POST through one HttpClient. It then throws on a non-success status and reads the JSON
 * body, turning a null body into an empty list or a fallback string; Top1 alone treats 404 and 400
 * as no result. A separate internal static helper turns a list of column names and a list of row
 * value lists into a DataTable. It picks each column type from a caller resolver or from the first
 * non-null value, then converts every cell, including JsonElement cells, into that type before
 * accepting all changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para consumir el microservicio de Placas de Transportistas. Implementa
    /// <see cref="ITransportistaPlacaService"/>.
    /// </summary>
    public class TransportistaPlacaApiClient : ITransportistaPlacaService
    {
        /// <summary>
        /// Every request passes a path with no scheme or host, so this client must have a
        /// BaseAddress or each call throws InvalidOperationException.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Delegates to the other constructor with HttpFactory.Instance, so that value goes through
        /// the same null check.
        /// </summary>
        public TransportistaPlacaApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejecting a null client here makes a bad setup fail at construction instead of with a
        /// NullReferenceException on the first request.
        /// </summary>
        public TransportistaPlacaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// A null codPlaca is sent as an empty value, and escaping keeps the query intact: "AB 1"
        /// is sent as codPlaca=AB%201.
        /// </summary>
        public async Task<TransportistaPlacaDto> Top1(string codPlaca, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista-placa/top1?codPlaca={Uri.EscapeDataString(codPlaca ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 are checked before EnsureSuccessStatusCode so they yield null; every
            // other error status still throws HttpRequestException.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TransportistaPlacaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista-placa/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON number; any other body makes deserialization throw.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<TransportistaPlacaListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista-placa/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list so callers can iterate without a null check;
            // Cbo, CboCliente and Buscar follow the same pattern.
            return await resp.Content.ReadFromJsonAsync<List<TransportistaPlacaListaDto>>().ConfigureAwait(false) ?? new List<TransportistaPlacaListaDto>();
        }

        public async Task<List<TransportistaPlacaCboDto>> Cbo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista-placa/cbo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TransportistaPlacaCboDto>>().ConfigureAwait(false) ?? new List<TransportistaPlacaCboDto>();
        }

        public async Task<List<TransportistaPlacaCboClienteDto>> CboCliente(string codcliente, int codempresa)
        {
            // codcliente is escaped like codPlaca, so a space or ampersand in a client code cannot
            // split the query string.
            using var resp = await _http.GetAsync($"api/transportista-placa/cbo-cliente?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TransportistaPlacaCboClienteDto>>().ConfigureAwait(false) ?? new List<TransportistaPlacaCboClienteDto>();
        }

        public async Task<bool> ExisteReg(string codPlaca, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista-placa/existe?codPlaca={Uri.EscapeDataString(codPlaca ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista-placa/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes "0"; any non-null string is returned as the server sent it.
            return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "0";
        }

        public async Task<string> ObtenerCodPorPlaca(string placa, string codExcluir, int codempresa)
        {
            // placa and codExcluir are escaped separately and null becomes an empty value; a null
            // result becomes an empty string here, not "0" as in ObtenerUltnum.
            using var resp = await _http.GetAsync(
                $"api/transportista-placa/obtener-cod-por-placa?placa={Uri.EscapeDataString(placa ?? "")}&codExcluir={Uri.EscapeDataString(codExcluir ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "";
        }

        public async Task Agregar(TransportistaPlacaDto input)
        {
            // Only the status code is checked; any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/transportista-placa/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(TransportistaPlacaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/transportista-placa/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codPlaca, int codempresa)
        {
            // Deletion is a POST with both keys in the query string and a null body, not an HTTP
            // DELETE.
            using var resp = await _http.PostAsync($"api/transportista-placa/eliminar?codPlaca={Uri.EscapeDataString(codPlaca ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Búsqueda server-side. Retorna solo la lista de resultados.
        /// </summary>
        public async Task<List<TransportistaPlacaBuscarResultDto>> Buscar(TransportistaPlacaBuscarInputDto input)
        {
            // Unlike the other list methods, the filter travels as a JSON POST body rather than in
            // the query string.
            using var resp = await _http.PostAsJsonAsync("api/transportista-placa/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TransportistaPlacaBuscarResultDto>>().ConfigureAwait(false) ?? new List<TransportistaPlacaBuscarResultDto>();
        }
    }

    /// <summary>
    /// Materializa resultados remotos en un DataTable con columnas conocidas y tipos estables.
    /// </summary>
    internal static class TypedTableMaterializer
    {
        /// <summary>
        /// Tried first with RoundtripKind, so a trailing Z yields a Utc value and an offset yields
        /// a Local value; the F specifiers make fractional seconds optional.
        /// </summary>
        private static readonly string[] FormatosIso =
        {
            "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyyMMdd"
        };

        /// <summary>
        /// Tried only after the ISO formats fail, so a slash-separated value whose first field is
        /// 03 and second is 04 reads as day 3 of month 4.
        /// </summary>
        private static readonly string[] FormatosDiaPrimero =
        {
            "dd/MM/yyyy", "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss",
            "dd-MM-yyyy", "dd-MM-yyyy HH:mm", "dd-MM-yyyy HH:mm:ss"
        };

        /// <summary>
        /// Converts every cell to its column type while filling the table; a failed conversion
        /// stops the whole build with a DataException.
        /// </summary>
        internal static DataTable Build(
            IList<string> columns,
            IList<List<object>> rows,
            Func<string, Type> typeResolver,
            string tableName = null)
        {
            // A null or empty tableName yields a table created without a name.
            var table = string.IsNullOrEmpty(tableName) ? new DataTable() : new DataTable(tableName);

            // With null columns the result has no columns at all, and rows are ignored.
            if (columns == null)
                return table;

            for (var index = 0; index < columns.Count; index++)
            {
                var rawName = columns[index] ?? string.Empty;
                // typeResolver may be null; PaginationMetadataType fits this parameter, returning
                // int for four fixed names and object for every other name.
                var type = typeResolver?.Invoke(rawName);
                if (type == null)
                    type = InferUnmappedType(rows, index);

                table.Columns.AddDedup(rawName, type);
            }

            // Null rows yield a table that has its columns but no rows.
            if (rows == null)
            {
                table.AcceptChanges();
                return table;
            }

            foreach (var rawRow in rows)
            {
                var dataRow = table.NewRow();
                // A null row is still added, with each cell left at its column default.
                var rowValues = rawRow ?? new List<object>();
                // Extra values are dropped and missing trailing cells keep their default: with 3
                // columns, a 5-value row copies values 0 to 2 and a 1-value row fills only cell 0.
                var limit = Math.Min(table.Columns.Count, rowValues.Count);

                for (var index = 0; index < limit; index++)
                {
                    try
                    {
                        dataRow[index] = ConvertValue(rowValues[index], table.Columns[index].DataType);
                    }
                    catch (Exception ex) when (!(ex is DataException))
                    {
                        // Any conversion failure that is not already a DataException is rewrapped
                        // with the column name and target type, keeping the cause as its inner
                        // exception.
                        throw new DataException(
                            $"No se pudo convertir la columna '{table.Columns[index].ColumnName}' al tipo {table.Columns[index].DataType.Name}.",
                            ex);
                    }
                }

                table.Rows.Add(dataRow);
            }

            // Marks every added row Unchanged, so the returned table has no pending changes.
            table.AcceptChanges();
            return table;
        }

        internal static Type PaginationMetadataType(string name)
        {
            var normalized = Normalize(name);
            // Normalize trims and upper-cases the name first, so " totalPaginas " also maps to
            // int.
            return normalized is "TOTALREGISTROS" or "TOTALPAGINAS" or "PAGINAACTUAL" or "TAMANOPAGINA"
                ? typeof(int)
                : typeof(object);
        }

        internal static string Normalize(string name)
        {
            return (name ?? string.Empty).Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Only the first row with a non-null value in this column decides: a string or JSON string
        /// gives string, anything else gives object, and a column with no such value defaults to
        /// string.
        /// </summary>
        private static Type InferUnmappedType(IList<List<object>> rows, int columnIndex)
        {
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    if (row == null || columnIndex >= row.Count)
                        continue;

                    var value = row[columnIndex];
                    if (value == null || value == DBNull.Value)
                        continue;

                    if (value is JsonElement element)
                    {
                        if (element.ValueKind == JsonValueKind.Null || element.ValueKind == JsonValueKind.Undefined)
                            continue;

                        return element.ValueKind == JsonValueKind.String ? typeof(string) : typeof(object);
                    }

                    return value is string ? typeof(string) : typeof(object);
                }
            }

            return typeof(string);
        }

        private static DateTime ParseFecha(string texto)
        {
            // Null becomes empty and surrounding spaces are removed before any format is tried.
            var valor = (texto ?? string.Empty).Trim();

            if (DateTime.TryParseExact(
                    valor,
                    FormatosIso,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind,
                    out var iso))
            {
                return iso;
            }

            // DateTime.Parse se deja como ultimo recurso.
            if (DateTime.TryParseExact(
                    valor,
                    FormatosDiaPrimero,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var diaPrimero))
            {
                return diaPrimero;
            }

            // Last resort: invariant-culture general parsing, which throws FormatException when
            // nothing matches; Build rewraps that as a DataException.
            return DateTime.Parse(valor, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private static object ConvertValue(object value, Type targetType)
        {
            // null and DBNull both become DBNull, the value a DataRow stores for an empty cell.
            if (value == null || value == DBNull.Value)
                return DBNull.Value;

            if (value is JsonElement element)
                return ConvertJsonElement(element, targetType);

            // Values already of the target type pass through unchanged, as does any value bound
            // for an object column.
            if (targetType == typeof(object) || targetType.IsInstanceOfType(value))
                return value;

            // Blank text in a non-string column becomes DBNull, so "  " in an int column is an
            // empty cell rather than a conversion error.
            if (targetType != typeof(string) && value is string textValue && string.IsNullOrWhiteSpace(textValue))
                return DBNull.Value;
            if (targetType == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            if (targetType == typeof(int))
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(long))
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(decimal))
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(double))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(bool))
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(DateTime))
                return value is string text ? ParseFecha(text) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);

            // Any remaining type falls to Convert.ChangeType, which throws when the value cannot
            // be converted.
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }

        private static object ConvertJsonElement(JsonElement element, Type targetType)
        {
            if (element.ValueKind == JsonValueKind.Null || element.ValueKind == JsonValueKind.Undefined)
                return DBNull.Value;

            if (targetType == typeof(string))
                return element.ValueKind == JsonValueKind.String ? element.GetString() ?? string.Empty : element.ToString();
            if (targetType == typeof(int))
            {
                if (element.TryGetInt32(out var int32)) return int32;
                // A fractional number is read as decimal and truncated toward zero, so 7.9 gives 7
                // and -7.9 gives -7; a value outside int range throws OverflowException.
                if (element.TryGetDecimal(out var decimal32)) return decimal.ToInt32(decimal32);
            }
            if (targetType == typeof(long))
            {
                if (element.TryGetInt64(out var int64)) return int64;
                if (element.TryGetDecimal(out var decimal64)) return decimal.ToInt64(decimal64);
            }
            if (targetType == typeof(decimal))
                return element.TryGetDecimal(out var number) ? number : decimal.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
            if (targetType == typeof(double))
                return element.TryGetDouble(out var number) ? number : double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
            if (targetType == typeof(DateTime))
                return element.TryGetDateTime(out var date) ? date : ParseFecha(element.GetString() ?? string.Empty);
            if (targetType == typeof(bool))
            {
                if (element.ValueKind == JsonValueKind.True) return true;
                if (element.ValueKind == JsonValueKind.False) return false;
                // For bool columns, numbers map to 0 as false and any other int as true, so 2
                // gives true; a JSON string such as "true" falls to the exception below.
                if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out var numericBoolean))
                    return numericBoolean != 0;
            }
            if (targetType == typeof(object))
            {
                // Object columns get a natural CLR type: integers that fit long become long, other
                // numbers decimal or else double, date-like strings DateTime, other strings
                // string, and arrays or objects their raw JSON text.
                return element.ValueKind switch
                {
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number when element.TryGetInt64(out var int64) => int64,
                    JsonValueKind.Number when element.TryGetDecimal(out var number) => number,
                    JsonValueKind.Number => element.GetDouble(),
                    JsonValueKind.String when element.TryGetDateTime(out var date) => date,
                    JsonValueKind.String => element.GetString() ?? string.Empty,
                    _ => element.GetRawText()
                };
            }

            // Reached by any unsupported target type and by int, long or bool values that no
            // branch above returned.
            throw new InvalidCastException($"El valor JSON no es compatible con {targetType.Name}.");
        }
    }
}
