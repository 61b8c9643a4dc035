/*
 * Exposes human-resources reports as DataTables or JSON strings, in both async and blocking forms.
 * Most reports forward to ServiceLocator.RhReportes and turn the returned table DTO into a
 * DataTable through ToDt, which unwraps JsonElement cells into plain CLR values. Clock (Reloj)
 * reports first try the api/rhreloj routes through HttpFactory.Instance. A null reply or a
 * SIN_CREDENCIAL or SIN_MIGRACION state makes the helper return null, and callers that have a
 * legacy URL then fetch it through HttpFactoryReloj.Instance. Any other state except OK throws, so
 * a fallback happens only for those cases. The blocking wrappers wait on the same async calls with
 * GetAwaiter().GetResult().
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente RhReportes por API: wrappers async y sincrónicos (DataTable).
    /// </summary>
    public class RhReportes
    {
        /// <summary>
        /// Shared by the api/rhreloj reads so that response property names bind regardless of
        /// letter case. It is created once and reused because JsonSerializerOptions caches metadata
        /// per instance.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonReloj = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// El Reloj no tiene camino nuevo para el reporte: debe caer en el backend legado,
        /// no mostrar un error.
        /// </summary>
        private static bool RelojSinCaminoNuevo(string estado)
        {
            // The comparison is exact and case-sensitive, unlike the one in ExigirOk. A state of
            // sin_migracion in lower case is therefore not treated as a fallback and reaches
            // ExigirOk, which throws.
            return estado == "SIN_CREDENCIAL" || estado == "SIN_MIGRACION";
        }

        private static string RutaReloj(string ruta, int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            // Dates are written as yyyy-MM-dd with the invariant culture, so the time of day is
            // dropped and culture settings cannot change the query. For example, ruta
            // pines-por-estado and codempresa 7 give
            // api/rhreloj/pines-por-estado?codempresa=7&fechaIni=…&fechaFin=….
            return $"api/rhreloj/{ruta}?codempresa={codempresa}" +
                   "&fechaIni=" + fechaIni.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                   "&fechaFin=" + fechaFin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static void ExigirOk(string estado, string mensaje)
        {
            // The check is case-insensitive, so ok and Ok also pass. A null or blank Mensaje is
            // replaced by a generic message, so the exception always carries text.
            if (!string.Equals(estado, "OK", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(string.IsNullOrWhiteSpace(mensaje) ? "No se pudo armar el reporte del reloj." : mensaje);
        }

        private static async Task<DataTable> TablaRelojAsync(string ruta, int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            var dto = await HttpFactory.Instance.GetFromJsonAsync<RhRelojTablaDto>(
                RutaReloj(ruta, codempresa, fechaIni, fechaFin), _jsonReloj).ConfigureAwait(false);
            // Null here tells the caller to fall back, not that an error occurred. It covers both
            // an empty reply and the two no-new-path states, and it must be returned before
            // ExigirOk runs, because ExigirOk would throw for those states.
            if (dto == null || RelojSinCaminoNuevo(dto.Estado)) return null;
            ExigirOk(dto.Estado, dto.Mensaje);
            return ToDt(dto);
        }

        private static async Task<string> DashboardHorariosRelojAsync(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            var dto = await HttpFactory.Instance.GetFromJsonAsync<RhRelojDashboardHorariosDto>(
                RutaReloj("dashboard-horarios", codempresa, fechaIni, fechaFin), _jsonReloj).ConfigureAwait(false);
            if (dto == null || RelojSinCaminoNuevo(dto.Estado)) return null;
            ExigirOk(dto.Estado, dto.Mensaje);
            // Only parametros and dias are serialized again, so Estado and Mensaje never reach the
            // caller, who gets a JSON string just as on the legacy path.
            return JsonSerializer.Serialize(new { parametros = dto.parametros, dias = dto.dias });
        }

        private static async Task<string> DashboardAsistenciaRelojAsync(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            var dto = await HttpFactory.Instance.GetFromJsonAsync<RhRelojDashboardAsistenciaDto>(
                RutaReloj("dashboard-asistencia", codempresa, fechaIni, fechaFin), _jsonReloj).ConfigureAwait(false);
            if (dto == null || RelojSinCaminoNuevo(dto.Estado)) return null;
            ExigirOk(dto.Estado, dto.Mensaje);
            // Only the filas content is serialized, so the caller's JSON carries no state or
            // message fields.
            return JsonSerializer.Serialize(dto.filas);
        }

        // ---- Correccion de horas ----

        public async Task<RhRelojTablaDto> CorregirHorasPreviewAsync(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status. Unlike
            // TablaRelojAsync, this method does not check Estado: the DTO is returned as-is,
            // including SIN_CREDENCIAL or error states, and the caller decides what to show.
            var dto = await HttpFactory.Instance.GetFromJsonAsync<RhRelojTablaDto>(
                RutaReloj("corregir-horas", codempresa, fechaIni, fechaFin), _jsonReloj).ConfigureAwait(false);
            // An empty body becomes a synthetic SIN_CONEXION DTO, so callers never receive null.
            return dto ?? new RhRelojTablaDto { Estado = "SIN_CONEXION", Mensaje = "Respuesta vacia." };
        }

        public async Task<RhRelojTablaDto> CorregirHorasAplicarAsync(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            // A hand-built request is used instead of PostAsJsonAsync so that the message can be
            // passed to IdempotencyKeyHelper before it is sent.
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/rhreloj/corregir-horas/aplicar"))
            {
                // Only the date part of each bound is sent, because .Date truncates the time to
                // midnight.
                req.Content = System.Net.Http.Json.JsonContent.Create(new RhRelojCorregirHorasInputDto
                {
                    codempresa = codempresa,
                    fechaIni = fechaIni.Date,
                    fechaFin = fechaFin.Date
                });
                // This call must come before SendAsync, since whatever it adds has to travel with
                // this request. An HttpRequestMessage cannot be sent a second time.
                IdempotencyKeyHelper.Apply(req);
                using (var resp = await HttpFactory.Instance.SendAsync(req).ConfigureAwait(false))
                {
                    // Error statuses throw here, so the SIN_CONEXION fallback below only covers a
                    // successful reply whose body deserializes to null.
                    resp.EnsureSuccessStatusCode();
                    var dto = await resp.Content.ReadFromJsonAsync<RhRelojTablaDto>(_jsonReloj).ConfigureAwait(false);
                    return dto ?? new RhRelojTablaDto { Estado = "SIN_CONEXION", Mensaje = "Respuesta vacia." };
                }
            }
        }

        /// <summary>
        /// This report has no legacy fallback. When the clock has no new path, the null from
        /// TablaRelojAsync is returned to the caller unchanged.
        /// </summary>
        public async Task<DataTable> PinesPorEstadoAsync(int codempresa, DateTime fechaIni, DateTime fechaFin)
            => await TablaRelojAsync("pines-por-estado", codempresa, fechaIni, fechaFin).ConfigureAwait(false);

        /// <summary>
        /// These async wrappers convert whatever table DTO the service returns; a null result
        /// becomes an empty DataTable with no columns.
        /// </summary>
        public async Task<DataTable> ListaEmpleadosAsync(int codempresa, string status, string area, string cargo)
            => ToDt(await ServiceLocator.RhReportes.ListaEmpleadosAsync(codempresa, status, area, cargo).ConfigureAwait(false));

        public async Task<DataTable> SueldosEmpleadosActivosAsync(int codempresa)
            => ToDt(await ServiceLocator.RhReportes.SueldosEmpleadosActivosAsync(codempresa).ConfigureAwait(false));

        public async Task<DataTable> AreasDisponiblesAsync(int codempresa)
            => ToDt(await ServiceLocator.RhReportes.AreasDisponiblesAsync(codempresa).ConfigureAwait(false));

        public async Task<DataTable> CargosDisponiblesAsync(int codempresa)
            => ToDt(await ServiceLocator.RhReportes.CargosDisponiblesAsync(codempresa).ConfigureAwait(false));

        public async Task<string> DashboardAsistenciaJsonAsync(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            // Camino nativo del Reloj; la URL legada queda de respaldo.
            var reloj = await DashboardAsistenciaRelojAsync(codempresa, fecha1, fecha2).ConfigureAwait(false);
            // The legacy dashboard URL is queried only when the native helper returns null.
            if (reloj != null) return reloj;
            // The legacy URL names its bounds fecha1 and fecha2, and FormattableString.Invariant
            // keeps the date format independent of culture.
            var url = $"api/dashboard/asistencia?codempresa={codempresa}" +
                      FormattableString.Invariant($"&fecha1={fecha1:yyyy-MM-dd}&fecha2={fecha2:yyyy-MM-dd}");
            // The legacy body is returned raw, without parsing, through the separate
            // HttpFactoryReloj client.
            using (var resp = await HttpFactoryReloj.Instance.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        public async Task<string> MarcacionesConHorarioJsonAsync(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            // Camino nativo del Reloj; la URL legada queda de respaldo.
            var reloj = await DashboardHorariosRelojAsync(codempresa, fecha1, fecha2).ConfigureAwait(false);
            // This follows the same fallback order as DashboardAsistenciaJsonAsync, using the
            // horarios route and the legacy marcaciones/conhorario URL.
            if (reloj != null) return reloj;
            var url = $"api/marcaciones/conhorario?codempresa={codempresa}" +
                      FormattableString.Invariant($"&fecha1={fecha1:yyyy-MM-dd}&fecha2={fecha2:yyyy-MM-dd}");
            using (var resp = await HttpFactoryReloj.Instance.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        public async Task<DataTable> SueldoMatrizAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.RhReportes.SueldoMatrizAsync(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> BeneficiosLeyAsync(int codempresa, int anio, string codempleado)
            => ToDt(await ServiceLocator.RhReportes.BeneficiosLeyAsync(codempresa, anio, codempleado).ConfigureAwait(false));

        public async Task<DataTable> SalarioDignoAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.RhReportes.SalarioDignoAsync(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ConsultaPrestamosAsync(int codempresa, string codempleado, string estado)
            => ToDt(await ServiceLocator.RhReportes.ConsultaPrestamosAsync(codempresa, codempleado, estado).ConfigureAwait(false));

        public async Task<DataTable> ConsultaCuotasPrestamoAsync(int codempresa, int codigoPrestamo)
            => ToDt(await ServiceLocator.RhReportes.ConsultaCuotasPrestamoAsync(codempresa, codigoPrestamo).ConfigureAwait(false));

        public async Task<DataTable> MovimientoOriginalPrestamoAsync(int codempresa, int codigoPrestamo)
            => ToDt(await ServiceLocator.RhReportes.MovimientoOriginalPrestamoAsync(codempresa, codigoPrestamo).ConfigureAwait(false));

        public async Task<DataTable> FaltasMultasAsync(int codempresa, DateTime desde, DateTime hasta, string codempleado)
            => ToDt(await ServiceLocator.RhReportes.FaltasMultasAsync(codempresa, desde, hasta, codempleado).ConfigureAwait(false));

        public async Task<DataTable> ConsultaAdelantosAsync(int codempresa, DateTime fechaini, DateTime fechafin, string estado)
            => ToDt(await ServiceLocator.RhReportes.ConsultaAdelantosAsync(codempresa, fechaini, fechafin, estado).ConfigureAwait(false));

        #region Wrappers sincrónicos (DataTable)

        /// <summary>
        /// These blocking versions wait on the same service calls; GetAwaiter().GetResult()
        /// rethrows the original exception rather than an AggregateException.
        /// </summary>
        public DataTable ListaEmpleados(int codempresa, string status, string area, string cargo)
            => ToDt(ServiceLocator.RhReportes.ListaEmpleadosAsync(codempresa, status, area, cargo).GetAwaiter().GetResult());

        public DataTable SueldosEmpleadosActivos(int codempresa)
            => ToDt(ServiceLocator.RhReportes.SueldosEmpleadosActivosAsync(codempresa).GetAwaiter().GetResult());

        public DataTable AreasDisponibles(int codempresa)
            => ToDt(ServiceLocator.RhReportes.AreasDisponiblesAsync(codempresa).GetAwaiter().GetResult());

        public DataTable CargosDisponibles(int codempresa)
            => ToDt(ServiceLocator.RhReportes.CargosDisponiblesAsync(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Listado de marcaciones del Reloj: nativo si migrado, si no el reporte legado con la misma firma.
        /// </summary>
        public DataTable ListadoMarcaciones(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            const string urlLegado = "api/reportes/horas/listadoMarcaciones";
            // The native clock listing is tried first; the legacy report is requested only when
            // TablaRelojAsync returns null.
            var reloj = TablaRelojAsync("reportes/listado", codempresa, fechaIni, fechaFin).GetAwaiter().GetResult();
            if (reloj != null) return reloj;
            // The legacy query uses fechaIni and fechaFin, the same names as the native route, and
            // its reply is converted through GetDataTableFromReloj.
            return GetDataTableFromReloj($"{urlLegado}?codempresa={codempresa}" +
                FormattableString.Invariant($"&fechaIni={fechaIni:yyyy-MM-dd}&fechaFin={fechaFin:yyyy-MM-dd}"));
        }

        /// <summary>Horas extras del Reloj: nativo si migrado, si no el reporte legado con la misma firma.</summary>
        public DataTable HorasExtrasReloj(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            const string urlLegado = "api/reportes/horas/horasExtrasReloj";
            // This uses the same fallback rule as ListadoMarcaciones, with the native
            // reportes/horas-extras route.
            var reloj = TablaRelojAsync("reportes/horas-extras", codempresa, fechaIni, fechaFin).GetAwaiter().GetResult();
            if (reloj != null) return reloj;
            return GetDataTableFromReloj($"{urlLegado}?codempresa={codempresa}" +
                FormattableString.Invariant($"&fechaIni={fechaIni:yyyy-MM-dd}&fechaFin={fechaFin:yyyy-MM-dd}"));
        }

        /// <summary>Entradas y salidas del Reloj: nativo si migrado, si no el reporte legado con la misma firma.</summary>
        public DataTable ListadoMarcaciones3(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            const string urlLegado = "api/reportes/horas/listadoMarcaciones3";
            // This uses the same fallback rule, with the native reportes/entradas-salidas route.
            var reloj = TablaRelojAsync("reportes/entradas-salidas", codempresa, fechaIni, fechaFin).GetAwaiter().GetResult();
            if (reloj != null) return reloj;
            return GetDataTableFromReloj($"{urlLegado}?codempresa={codempresa}" +
                FormattableString.Invariant($"&fechaIni={fechaIni:yyyy-MM-dd}&fechaFin={fechaFin:yyyy-MM-dd}"));
        }

        /// <summary>
        /// Dashboard de asistencia del Reloj. Si el Reloj no tiene camino nuevo cae a la URL
        /// legada con la misma firma.
        /// </summary>
        public string DashboardAsistenciaJson(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            // This is the blocking twin of DashboardAsistenciaJsonAsync; the native attempt and
            // any legacy request both block the calling thread until they finish.
            var reloj = DashboardAsistenciaRelojAsync(codempresa, fecha1, fecha2).GetAwaiter().GetResult();
            if (reloj != null) return reloj;
            var url = $"api/dashboard/asistencia?codempresa={codempresa}" +
                      FormattableString.Invariant($"&fecha1={fecha1:yyyy-MM-dd}&fecha2={fecha2:yyyy-MM-dd}");
            using (var resp = HttpFactoryReloj.Instance.GetAsync(url).GetAwaiter().GetResult())
            {
                resp.EnsureSuccessStatusCode();
                return resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Marcaciones con horario del Reloj. Si el Reloj no tiene camino nuevo cae a la URL
        /// legada con la misma firma.
        /// </summary>
        public string MarcacionesConHorarioJson(int codempresa, DateTime fecha1, DateTime fecha2)
        {
            // This is the blocking twin of MarcacionesConHorarioJsonAsync, with the same fallback
            // order.
            var reloj = DashboardHorariosRelojAsync(codempresa, fecha1, fecha2).GetAwaiter().GetResult();
            if (reloj != null) return reloj;
            var url = $"api/marcaciones/conhorario?codempresa={codempresa}" +
                      FormattableString.Invariant($"&fecha1={fecha1:yyyy-MM-dd}&fecha2={fecha2:yyyy-MM-dd}");
            using (var resp = HttpFactoryReloj.Instance.GetAsync(url).GetAwaiter().GetResult())
            {
                resp.EnsureSuccessStatusCode();
                return resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        private static DataTable GetDataTableFromReloj(string urlRelativa)
        {
            // The legacy reply is read as text and parsed into the shared table DTO, so legacy and
            // native table reports both end in ToDt.
            using (var resp = HttpFactoryReloj.Instance.GetAsync(urlRelativa).GetAwaiter().GetResult())
            {
                // An error status throws before any parsing takes place.
                resp.EnsureSuccessStatusCode();
                var json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return ToDt(System.Text.Json.JsonSerializer.Deserialize<GalvefenTablaDto>(json));
            }
        }

        public DataTable SueldoMatriz(int codempresa, int anio)
            => ToDt(ServiceLocator.RhReportes.SueldoMatrizAsync(codempresa, anio).GetAwaiter().GetResult());

        public DataTable BeneficiosLey(int codempresa, int anio, string codempleado)
            => ToDt(ServiceLocator.RhReportes.BeneficiosLeyAsync(codempresa, anio, codempleado).GetAwaiter().GetResult());

        public DataTable SalarioDigno(int codempresa, int anio)
            => ToDt(ServiceLocator.RhReportes.SalarioDignoAsync(codempresa, anio).GetAwaiter().GetResult());

        public DataTable ConsultaPrestamos(int codempresa, string codempleado, string estado)
            => ToDt(ServiceLocator.RhReportes.ConsultaPrestamosAsync(codempresa, codempleado, estado).GetAwaiter().GetResult());

        public DataTable ConsultaCuotasPrestamo(int codempresa, int codigoPrestamo)
            => ToDt(ServiceLocator.RhReportes.ConsultaCuotasPrestamoAsync(codempresa, codigoPrestamo).GetAwaiter().GetResult());

        public DataTable MovimientoOriginalPrestamo(int codempresa, int codigoPrestamo)
            => ToDt(ServiceLocator.RhReportes.MovimientoOriginalPrestamoAsync(codempresa, codigoPrestamo).GetAwaiter().GetResult());

        public DataTable FaltasMultas(int codempresa, DateTime desde, DateTime hasta, string codempleado)
            => ToDt(ServiceLocator.RhReportes.FaltasMultasAsync(codempresa, desde, hasta, codempleado).GetAwaiter().GetResult());

        public DataTable ConsultaAdelantos(int codempresa, DateTime fechaini, DateTime fechafin, string estado)
            => ToDt(ServiceLocator.RhReportes.ConsultaAdelantosAsync(codempresa, fechaini, fechafin, estado).GetAwaiter().GetResult());

        #endregion

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO yields an empty table rather than null, so callers can always read
            // Columns and Rows.
            if (dto == null) return dt;
            // Every column is typed object, so a single column can hold any mix of the values
            // Unwrap returns: long, double, DateTime, bool or string.
            foreach (var c in dto.Columnas) DataColumnDedupExtensions.AddDedup(dt.Columns, c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Only as many cells are copied as both the row and the column list allow. A row
                // of 5 values against 3 columns keeps the first 3, and a row of 2 values leaves
                // the third column at its DBNull default.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>Convierte un JsonElement a tipos CLR estándar.</summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Values that are not JsonElement pass through unchanged.
            if (!(v is JsonElement je)) return v;
            switch (je.ValueKind)
            {
                case JsonValueKind.String:
                    var s = je.GetString();
                    // Any string that parses as an ISO 8601 date becomes a DateTime, so a text
                    // column can mix DateTime and string values from row to row.
                    if (je.TryGetDateTime(out var dt)) return dt;
                    return s;
                case JsonValueKind.Number:
                    // Integers that fit in 64 bits come back as long, so 42 gives 42L. A value
                    // such as 1.5 fails this check and continues to the double attempt.
                    if (je.TryGetInt64(out var l)) return l;
                    if (je.TryGetDouble(out var d)) return d;
                    // A number that fits neither type is kept as its raw JSON text.
                    return je.GetRawText();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                // A JSON null becomes null, and ToDt then stores it as DBNull.
                case JsonValueKind.Null: return null;
                // Objects and arrays are not converted and are kept as their raw JSON text.
                default: return je.GetRawText();
            }
        }
    }
}
