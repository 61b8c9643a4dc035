/*
 * Calls the api/busqueda-segura endpoints and turns their column-and-row payloads
 * (GalvefenTablaDto) into DataTable objects. Each operation has an async method, plus a
 * synchronous wrapper that blocks on it with GetAwaiter().GetResult(). ObtenerPaginadaLegacy
 * converts old-style filter strings through LegacyPaginadoFilterParser into the same input DTO.
 * ToDataTable builds the table with untyped columns and relies on Unwrap to turn JsonElement cells
 * into CLR values.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class BusquedaSeguraApiClient
    {
        private readonly HttpClient _http;

        public BusquedaSeguraApiClient(HttpClient http = null)
        {
            // A null argument falls back to the shared HttpFactory.Instance client instead of
            // throwing.
            _http = http ?? HttpFactory.Instance;
        }

        public BusquedaPaginadaSeguraResultDto ObtenerPaginada(BusquedaPaginadaSeguraInputDto input)
        {
            // Blocks the calling thread until the request finishes. The awaited steps inside use
            // ConfigureAwait(false), so their continuations do not resume on the caller's
            // synchronization context.
            return ObtenerPaginadaAsync(input).GetAwaiter().GetResult();
        }

        public DataTable ObtenerPaginada(BusquedaPaginadaSeguraInputDto input, out int totalPaginas)
        {
            var result = ObtenerPaginada(input);
            // A missing Tabla gives an empty DataTable, and a missing result gives zero pages.
            totalPaginas = result?.TotalPaginas ?? 0;
            return ToDataTable(result?.Tabla);
        }

        internal DataTable ObtenerPaginadaLegacy(
            string entidad,
            string strsql,
            string strsql2,
            string columnaCodigo,
            string columnaFecha,
            int codempresa,
            int pagina,
            int registrosPagina,
            out int totalPaginas)
        {
            // Parse yields Codigo, Fecha, FechaDesde, FechaHasta and Criterio from the legacy
            // filter strings and column names; Criterio is sent as Texto.
            var parsed = LegacyPaginadoFilterParser.Parse(strsql, strsql2, columnaCodigo, columnaFecha);
            var input = new BusquedaPaginadaSeguraInputDto
            {
                Entidad = entidad,
                Codempresa = codempresa,
                Pagina = pagina,
                RegistrosPagina = registrosPagina,
                Codigo = parsed.Codigo,
                Fecha = parsed.Fecha,
                FechaDesde = parsed.FechaDesde,
                FechaHasta = parsed.FechaHasta,
                Texto = parsed.Criterio
            };
            return ObtenerPaginada(input, out totalPaginas);
        }

        public async Task<BusquedaPaginadaSeguraResultDto> ObtenerPaginadaAsync(BusquedaPaginadaSeguraInputDto input)
        {
            // A null input sends a default DTO, so the body is never JSON null.
            using var response = await _http
                .PostAsJsonAsync("api/busqueda-segura/paginada", input ?? new BusquedaPaginadaSeguraInputDto())
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content
                .ReadFromJsonAsync<BusquedaPaginadaSeguraResultDto>()
                .ConfigureAwait(false) ?? new BusquedaPaginadaSeguraResultDto();
        }

        public async Task<DataTable> ObtenerArticuloRequisicionAsync(ArticuloRequisicionBusquedaSeguraInputDto input)
        {
            using var response = await _http
                .PostAsJsonAsync("api/busqueda-segura/articulo-requisicion", input ?? new ArticuloRequisicionBusquedaSeguraInputDto())
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            // A null payload still produces an empty DataTable through ToDataTable.
            return ToDataTable(await response.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false));
        }

        public DataTable ObtenerArticuloRequisicion(ArticuloRequisicionBusquedaSeguraInputDto input)
        {
            return ObtenerArticuloRequisicionAsync(input).GetAwaiter().GetResult();
        }

        public async Task<DataTable> ObtenerValoresTablaAsync(TablaValoresSegurosInputDto input)
        {
            using var response = await _http
                .PostAsJsonAsync("api/busqueda-segura/valores-tabla", input ?? new TablaValoresSegurosInputDto())
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return ToDataTable(await response.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false));
        }

        public DataTable ObtenerValoresTabla(TablaValoresSegurosInputDto input)
        {
            return ObtenerValoresTablaAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Every column is typed object. Cells past the column count are ignored, and missing
        /// trailing cells stay DBNull. For example, with columns [a, b], the row [1, 2, 3] drops
        /// the 3, and the row [1] leaves b as DBNull.
        /// </summary>
        public static DataTable ToDataTable(GalvefenTablaDto dto)
        {
            var table = new DataTable();
            if (dto == null) return table;

            foreach (var columna in dto.Columnas)
                table.Columns.AddDedup(columna, typeof(object));

            foreach (var fila in dto.Filas)
            {
                var dataRow = table.NewRow();
                for (int i = 0; i < fila.Count && i < table.Columns.Count; i++)
                    dataRow[i] = Unwrap(fila[i]) ?? DBNull.Value;
                table.Rows.Add(dataRow);
            }
            // Marks every added row as Unchanged, so the returned table reports no pending
            // changes.
            table.AcceptChanges();
            return table;
        }

        private static object Unwrap(object value)
        {
            // Values that are not JsonElement are returned unchanged.
            if (!(value is JsonElement element)) return value;
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    // A string that TryGetDateTime accepts (ISO 8601 form) becomes a DateTime; any
                    // other text stays a string.
                    return element.TryGetDateTime(out DateTime dt) ? (object)dt : element.GetString();
                case JsonValueKind.Number:
                    // Numbers take the narrowest type that fits: 42 becomes int, 5000000000
                    // becomes long, 1.5 becomes decimal, and 1e30 exceeds decimal's range and
                    // falls through to double.
                    if (element.TryGetInt32(out int i)) return i;
                    if (element.TryGetInt64(out long l)) return l;
                    if (element.TryGetDecimal(out decimal d)) return d;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                default:
                    // Objects and arrays come back as their raw JSON text.
                    return element.ToString();
            }
        }
    }
}
