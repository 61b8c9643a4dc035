/*
 * Turns dashboard report queries into DataTables. DashBoard_db forwards each call to the service
 * behind ServiceLocator.DashBoard, which returns a DashBoardTablaDto of column names and rows.
 * ToDt rebuilds that DTO as a DataTable whose columns are all typed object, and Unwrap turns raw
 * JSON cell values into CLR types along the way. DashBoardApiClient implements the service
 * contract over HTTP: most reports are GET requests with query-string parameters, the CarVsCob
 * reports POST a DashBoardCarVsCobInputDto, and null or 404/400 GET responses become empty DTOs.
 * AddDedup renames repeated column names so the DataTable accepts them.
 */
using System;
using System.Data;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Each public method picks one ServiceLocator.DashBoard call and converts its DTO, so the
    /// column set and row order are whatever the service returns; only CarVsCob_FechaMinAsync skips
    /// the conversion.
    /// </summary>
    public class DashBoard_db
    {
        public Task<DataTable> DashContable_async(int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.DashContable(codempresa));
        }
        public Task<DataTable> KPI_ContabilidadDashboard(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.KPI_ContabilidadDashboard(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> CXC_GRID(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CXC_GRID(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> CXP_GRID(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CXP_GRID(fecha1, fecha2, codempresa));
        }
        /// <summary>
        /// Synchronous variant that blocks the calling thread through GetAwaiter().GetResult(); a
        /// service exception surfaces as itself, not wrapped in an AggregateException.
        /// </summary>
        public DataTable CXC_AGING(int codempresa)
        {
            return ToDt(ServiceLocator.DashBoard.CXC_AGING(codempresa).GetAwaiter().GetResult());
        }
        public DataTable CXP_AGING(int codempresa)
        {
            return ToDt(ServiceLocator.DashBoard.CXP_AGING(codempresa).GetAwaiter().GetResult());
        }
        public Task<DataTable> CXC_AGINGAsync(int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CXC_AGING(codempresa));
        }
        public Task<DataTable> CXP_AGINGAsync(int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CXP_AGING(codempresa));
        }
        public Task<DataTable> CXC_ClientesAsync(int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CXC_Clientes(codempresa));
        }
        public Task<DataTable> CXP_ProveedoresAsync(int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CXP_Proveedores(codempresa));
        }
        public Task<DataTable> BANCOS_MOV(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.BANCOS_MOV(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> BANCOS_SALDOS(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.BANCOS_SALDOS(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> CAJA_MOV(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CAJA_MOV(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> CAJA_ARQUEO(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CAJA_ARQUEO(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> EmpleadoResumen(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.EmpleadoResumen(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> EmpleadoMenos8H(DateTime fecha1, DateTime fecha2, int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.EmpleadoMenos8H(fecha1, fecha2, codempresa));
        }
        public Task<DataTable> CarVsCob_SucursalesAsync(int codempresa)
        {
            return ToDtAsync(ServiceLocator.DashBoard.CarVsCob_Sucursales(codempresa));
        }
        /// <summary>
        /// The service value is passed through unchanged, null included, with no table conversion.
        /// </summary>
        public Task<DateTime?> CarVsCob_FechaMinAsync(int codempresa)
        {
            return ServiceLocator.DashBoard.CarVsCob_FechaMin(codempresa);
        }
        public Task<DataTable> CarVsCob_ARAsync(int codempresa, DateTime desde, DateTime hasta,
            string sucCredito, string sucEfectivo, string agrupacion, bool porSucursal = false)
        {
            // All three CarVsCob reports build their input the same way, so a filter added to
            // BuildCarVsCobInput reaches AR, Cobros and Efectivo alike.
            var input = BuildCarVsCobInput(codempresa, desde, hasta, sucCredito, sucEfectivo, agrupacion, porSucursal);
            return ToDtAsync(ServiceLocator.DashBoard.CarVsCob_AR(input));
        }
        public Task<DataTable> CarVsCob_CobrosAsync(int codempresa, DateTime desde, DateTime hasta,
            string sucCredito, string sucEfectivo, string agrupacion, bool porSucursal = false)
        {
            var input = BuildCarVsCobInput(codempresa, desde, hasta, sucCredito, sucEfectivo, agrupacion, porSucursal);
            return ToDtAsync(ServiceLocator.DashBoard.CarVsCob_Cobros(input));
        }
        public Task<DataTable> CarVsCob_EfectivoAsync(int codempresa, DateTime desde, DateTime hasta,
            string sucCredito, string sucEfectivo, string agrupacion, bool porSucursal = false)
        {
            var input = BuildCarVsCobInput(codempresa, desde, hasta, sucCredito, sucEfectivo, agrupacion, porSucursal);
            return ToDtAsync(ServiceLocator.DashBoard.CarVsCob_Efectivo(input));
        }

        /// <summary>
        /// Null branch lists become empty strings, while agrupacion is copied as given, null
        /// included.
        /// </summary>
        private static DashBoardCarVsCobInputDto BuildCarVsCobInput(int codempresa, DateTime desde, DateTime hasta,
            string sucCredito, string sucEfectivo, string agrupacion, bool porSucursal)
        {
            return new DashBoardCarVsCobInputDto
            {
                codempresa = codempresa,
                desde = desde,
                hasta = hasta,
                sucursalesCredito = sucCredito ?? string.Empty,
                sucursalesEfectivo = sucEfectivo ?? string.Empty,
                agrupacion = agrupacion,
                porSucursal = porSucursal
            };
        }

        /// <summary>
        /// ConfigureAwait(false) lets ToDt run on whatever thread completes the request; the
        /// caller's own await still resumes on the caller's context.
        /// </summary>
        private static async Task<DataTable> ToDtAsync(Task<DashBoardTablaDto> task)
        {
            var dto = await task.ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// A null DTO yields a table with no columns and no rows. Because every column is typed
        /// object, each cell keeps the type Unwrap produced (long, double, DateTime, string or
        /// bool).
        /// </summary>
        private static DataTable ToDt(DashBoardTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Both bounds are checked, so a ragged row never throws: with 2 columns, a 3-value
                // row keeps its first 2 values, and a 1-value row leaves the second cell at its
                // DBNull default.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// With System.Text.Json, values deserialized into object arrive as JsonElement. Unwrap
        /// maps those to CLR values; any other value, and any JsonElement holding an object or an
        /// array, is returned unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = el.GetString();
                        // A string that parses as an ISO 8601 date, such as the
                        // yyyy-MM-ddTHH:mm:ss form, becomes a DateTime; any other string, for
                        // example "123", stays text.
                        if (el.TryGetDateTime(out var dt2)) return dt2;
                        return s;
                    case JsonValueKind.Number:
                        // Integral values become long (42 becomes 42L), and fractional ones fall
                        // through to double (3.5 becomes 3.5d). The raw JSON text is returned only
                        // when neither parse succeeds.
                        if (el.TryGetInt64(out var l)) return l;
                        if (el.TryGetDouble(out var d)) return d;
                        return el.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                }
            }
            return v;
        }
    }

    /// <summary>
    /// Each report method only builds a relative URL, so the HttpClient in use must carry a
    /// BaseAddress.
    /// </summary>
    public class DashBoardApiClient : Contracts.Services.IDashBoardService
    {
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the shared HttpFactory.Instance client; the other
        /// constructor takes any HttpClient and throws ArgumentNullException on null.
        /// </summary>
        public DashBoardApiClient() : this(HttpFactory.Instance) { }
        public DashBoardApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<DashBoardTablaDto> DashContable(int codempresa)
            => GetTabla("api/dashboard/dash-contable?codempresa=" + codempresa);

        /// <summary>
        /// Both dates go through Iso, so a fecha1 at 14:05:09 is sent as
        /// fecha1=yyyy-MM-ddT14%3A05%3A09.
        /// </summary>
        public Task<DashBoardTablaDto> KPI_ContabilidadDashboard(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/kpi-contabilidad?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CXC_GRID(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/cxc-grid?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CXP_GRID(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/cxp-grid?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CXC_AGING(int codempresa)
            => GetTabla("api/dashboard/cxc-aging?codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CXP_AGING(int codempresa)
            => GetTabla("api/dashboard/cxp-aging?codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CXC_Clientes(int codempresa)
            => GetTabla("api/dashboard/cxc-clientes?codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CXP_Proveedores(int codempresa)
            => GetTabla("api/dashboard/cxp-proveedores?codempresa=" + codempresa);

        public Task<DashBoardTablaDto> BANCOS_MOV(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/bancos-mov?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> BANCOS_SALDOS(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/bancos-saldos?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CAJA_MOV(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/caja-mov?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CAJA_ARQUEO(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/caja-arqueo?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> EmpleadoResumen(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/empleado-resumen?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> EmpleadoMenos8H(DateTime fecha1, DateTime fecha2, int codempresa)
            => GetTabla("api/dashboard/empleado-menos-8h?fecha1=" + Iso(fecha1)
                        + "&fecha2=" + Iso(fecha2) + "&codempresa=" + codempresa);

        public Task<DashBoardTablaDto> CarVsCob_Sucursales(int codempresa)
            => GetTabla("api/dashboard/carvscob-sucursales?codempresa=" + codempresa);

        /// <summary>
        /// Unlike GetTabla, a 404 or 400 here throws through EnsureSuccessStatusCode. A JSON null
        /// body returns null.
        /// </summary>
        public async Task<DateTime?> CarVsCob_FechaMin(int codempresa)
        {
            using (var resp = await _http.GetAsync("api/dashboard/carvscob-fechamin?codempresa=" + codempresa).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DateTime?>().ConfigureAwait(false);
            }
        }

        public Task<DashBoardTablaDto> CarVsCob_AR(DashBoardCarVsCobInputDto input)
            => PostTabla("api/dashboard/carvscob-ar", input);

        public Task<DashBoardTablaDto> CarVsCob_Cobros(DashBoardCarVsCobInputDto input)
            => PostTabla("api/dashboard/carvscob-cobros", input);

        public Task<DashBoardTablaDto> CarVsCob_Efectivo(DashBoardCarVsCobInputDto input)
            => PostTabla("api/dashboard/carvscob-efectivo", input);

        /// <summary>
        /// A 404 or 400 is treated as an empty result set and yields an empty DTO. Every other
        /// non-success status throws HttpRequestException. A body that deserializes to null also
        /// becomes an empty DTO, so callers never receive null.
        /// </summary>
        private async Task<DashBoardTablaDto> GetTabla(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // resultset vacio: la API responde 404/400 -> devolvemos tabla vacia
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                    || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    return new DashBoardTablaDto();
                }
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<DashBoardTablaDto>().ConfigureAwait(false);
                return dto ?? new DashBoardTablaDto();
            }
        }

        /// <summary>
        /// The filter object is posted as JSON. There is no 404/400 mapping here, so any
        /// non-success status throws HttpRequestException; a null body still becomes an empty DTO.
        /// </summary>
        private async Task<DashBoardTablaDto> PostTabla(string url, DashBoardCarVsCobInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync(url, input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<DashBoardTablaDto>().ConfigureAwait(false);
                return dto ?? new DashBoardTablaDto();
            }
        }

        /// <summary>
        /// The date is formatted in the invariant culture to whole seconds, which drops
        /// milliseconds, DateTimeKind and any offset. The result is then percent-escaped, so
        /// 14:05:09 travels as 14%3A05%3A09.
        /// </summary>
        private static string Iso(DateTime d)
            => Uri.EscapeDataString(d.ToString("yyyy-MM-ddTHH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture));
    }

    internal static class DataColumnDedupExtensions
    {
        /// <summary>
        /// Appends _2, _3 and so on until the name is unused. With Total already present, a second
        /// Total becomes Total_2 and a third becomes Total_3. Since i starts at 1 and is
        /// pre-incremented, _1 is never produced. A null name is treated as an empty string.
        /// </summary>
        public static DataColumn AddDedup(this DataColumnCollection cols, string name, Type type)
        {
            var baseName = name ?? "";
            var final = baseName;
            int i = 1;
            while (cols.Contains(final)) { final = baseName + "_" + (++i); }
            return cols.Add(final, type);
        }
    }
}
