/*
 * Reads and writes commission-rate records keyed by vendor, company and date, and offers each
 * operation in an awaitable form and a blocking form. Comision forwards every call to
 * ServiceLocator.Comision, an IComisionService, and ComisionApiClient implements that service over
 * HTTP. Only the add operation reads the instance properties, which it copies into a ComisionDto;
 * the other methods take their keys as parameters. Table results arrive as GalvefenTablaDto and
 * are rebuilt into a DataTable, with JsonElement cells turned back into CLR values on the way.
 */
using System;
using System.Data;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class Comision
    {
        public DateTime fecha { get; set; }
        public double tasa { get; set; }
        public string codvendedor { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// The defaults give a new instance a fecha of 1 January 1901 and an empty vendor code
        /// instead of null, so an add issued before the properties are set sends those values.
        /// </summary>
        public Comision() { fecha = new DateTime(1901, 1, 1); codvendedor = ""; }

        /// <summary>
        /// The listing goes through ToDtTipado, so each column is typed string or object and the
        /// rows come back in the unchanged state.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codvendedor, int codempresa)
            => ToDtTipado(await ServiceLocator.Comision.ObtenerTodosAsync(codvendedor, codempresa).ConfigureAwait(false));
        public async Task<double> ObtenerTasaAsync(DateTime fecha, string codvendedor, int codempresa)
            => await ServiceLocator.Comision.ObtenerTasaAsync(fecha, codvendedor, codempresa).ConfigureAwait(false);
        public async Task<int> ExisteAsync(DateTime fecha, string codvendedor, int codempresa)
            => await ServiceLocator.Comision.ExisteAsync(fecha, codvendedor, codempresa).ConfigureAwait(false);
        public async Task AgregarAsync()
            => await ServiceLocator.Comision.AgregarAsync(ToDto()).ConfigureAwait(false);
        public async Task EliminarAsync(string codvendedor, DateTime fecha, int codempresa)
            => await ServiceLocator.Comision.EliminarAsync(codvendedor, fecha, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The blocking forms wait on the same service task with GetAwaiter().GetResult(). The
        /// calling thread is held until the call ends, and a failure surfaces as its own exception
        /// rather than wrapped in an AggregateException.
        /// </summary>
        public DataTable ObtenerTodos(string codvendedor, int codempresa) => ToDtTipado(ServiceLocator.Comision.ObtenerTodosAsync(codvendedor, codempresa).GetAwaiter().GetResult());
        public double ObtenerTasa(DateTime fecha, string codvendedor, int codempresa) => ServiceLocator.Comision.ObtenerTasaAsync(fecha, codvendedor, codempresa).GetAwaiter().GetResult();
        public int Existe(DateTime fecha, string codvendedor, int codempresa) => ServiceLocator.Comision.ExisteAsync(fecha, codvendedor, codempresa).GetAwaiter().GetResult();
        public void Agregar() => ServiceLocator.Comision.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(string codvendedor, DateTime fecha, int codempresa) => ServiceLocator.Comision.EliminarAsync(codvendedor, fecha, codempresa).GetAwaiter().GetResult();

        private ComisionDto ToDto() => new ComisionDto { fecha = fecha, tasa = tasa, codvendedor = codvendedor, codempresa = codempresa };

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // Every column is typed object here. A row shorter than the column list leaves its
            // remaining cells unset, and cells past the last column are dropped.
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++) row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // Versión tipada: cada columna toma string si su primer valor no nulo es
        // string o si no tiene valores, y object en otro caso. Las celdas que
        // faltan o son nulas quedan como DBNull.Value, y la tabla se entrega con
        // AcceptChanges para que sus filas no figuren como agregadas.
        private static DataTable ToDtTipado(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            int nCols = dto.Columnas.Count;
            // Cells are unwrapped into plain arrays first, because a column's type can only be
            // chosen after looking down its rows. Cells missing from a short row stay null.
            var objs = new System.Collections.Generic.List<object[]>(dto.Filas.Count);
            foreach (var fila in dto.Filas)
            {
                var row = new object[nCols];
                for (int ci = 0; ci < nCols && ci < fila.Count; ci++) row[ci] = Unwrap(fila[ci]);
                objs.Add(row);
            }
            for (int ci = 0; ci < nCols; ci++)
            {
                // Only the first non-null value in a column decides its type, and later values are
                // not checked. For the values null, "A", null the column becomes string, and for
                // null, 5 it becomes object.
                bool any = false, isStr = false;
                foreach (var row in objs)
                {
                    var v = row[ci];
                    if (v == null) continue;
                    any = true;
                    isStr = v is string;
                    break;
                }
                dt.Columns.AddDedup(dto.Columnas[ci], (!any || isStr) ? typeof(string) : typeof(object));
            }
            foreach (var row in objs)
            {
                var dr = dt.NewRow();
                for (int ci = 0; ci < nCols; ci++) dr[ci] = row[ci] ?? (object)DBNull.Value;
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a JsonElement into a CLR value, and returns any other value as it is.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // A string that parses as a date comes back as a DateTime, and any other
                        // string stays a string.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integers are tried before double, so 5 becomes long 5 and 2.5 becomes
                        // double 2.5. A number that fits neither is kept as its raw JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind are returned as raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }

    /// <summary>
    /// All requests use relative paths under api/comision, so the HttpClient in use needs a base
    /// address.
    /// </summary>
    public class ComisionApiClient : IComisionService
    {
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// Without an argument, the shared HttpFactory.Instance client is used.
        /// </summary>
        public ComisionApiClient(System.Net.Http.HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(string codvendedor, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/comision/obtener-todos?codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        /// <summary>
        /// The date is sent as yyyy-MM-dd under the invariant culture, so any time of day is
        /// dropped. A null vendor code is sent as an empty string.
        /// </summary>
        public async Task<double> ObtenerTasaAsync(DateTime fecha, string codvendedor, int codempresa)
            => await _http.GetFromJsonAsync<double>(FormattableString.Invariant($"api/comision/obtener-tasa?fecha={fecha:yyyy-MM-dd}&codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&codempresa={codempresa}")).ConfigureAwait(false);
        public async Task<int> ExisteAsync(DateTime fecha, string codvendedor, int codempresa)
            => await _http.GetFromJsonAsync<int>(FormattableString.Invariant($"api/comision/existe?fecha={fecha:yyyy-MM-dd}&codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&codempresa={codempresa}")).ConfigureAwait(false);
        /// <summary>
        /// A non-success response throws HttpRequestException through EnsureSuccessStatusCode, and
        /// the GET methods get the same behaviour from GetFromJsonAsync.
        /// </summary>
        public async Task AgregarAsync(ComisionDto input)
            => (await _http.PostAsJsonAsync("api/comision/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        /// <summary>
        /// Deletion is a POST with no body, and all three keys travel in the query string.
        /// </summary>
        public async Task EliminarAsync(string codvendedor, DateTime fecha, int codempresa)
            => (await _http.PostAsync(FormattableString.Invariant($"api/comision/eliminar?codvendedor={Uri.EscapeDataString(codvendedor ?? "")}&fecha={fecha:yyyy-MM-dd}&codempresa={codempresa}"), null).ConfigureAwait(false)).EnsureSuccessStatusCode();
    }
}
