/*
 * Wraps the api/contabilidad-continua endpoints for processes, monthly executions, proposals,
 * adjustments, entry templates and accruals. Reads go through TablaAsync or PlantillasAsync, which
 * deserialize GalvefenTablaDto payloads and turn them into typed DataTables with Tipar; each
 * column's type comes from fixed name sets. Writes go through PostAsync, which returns the
 * server's JSON value. Each request hands its response to AsegurarAsync first, so a non-2xx status
 * becomes an InvalidOperationException before the body is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ContabilidadContinuaApiClient
    {
        /// <summary>
        /// Static, so all instances share one client with a five-minute timeout. Only GenerarAsync
        /// and ConfirmarAsync use it, and they use it even when a different HttpClient was passed
        /// to the constructor.
        /// </summary>
        private static readonly HttpClient _httpLargo = HttpFactory.CreateClientWithTimeout(TimeSpan.FromMinutes(5));

        /// <summary>
        /// All paths are relative, so whichever HttpClient sends them must have a BaseAddress set.
        /// </summary>
        private const string Base = "api/contabilidad-continua/";
        private readonly HttpClient _http;

        public ContabilidadContinuaApiClient() : this(HttpFactory.Instance) { }
        public ContabilidadContinuaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<DataTable> ProcesosAsync(int codempresa) => TablaAsync(Base + "procesos?codempresa=" + codempresa);
        public Task<int> GuardarProcesoAsync(ContabilidadContinuaProcesoDto input) => PostAsync<int>(Base + "procesos", input);
        public Task<DataTable> EjecucionesAsync(int codempresa, int anio, int mes)
            => TablaAsync(Base + "ejecuciones?codempresa=" + codempresa + "&anio=" + anio + "&mes=" + mes);

        public Task<DataTable> PropuestaAsync(int codempresa, long idejecucion)
            => TablaAsync(Base + "ejecuciones/" + idejecucion.ToString(CultureInfo.InvariantCulture) + "/propuesta?codempresa=" + codempresa);

        public Task<ContabilidadContinuaResultadoDto> GenerarAsync(ContabilidadContinuaGenerarInputDto input)
            => PostAsync<ContabilidadContinuaResultadoDto>(Base + "ejecuciones/generar", input, _httpLargo);

        public Task<ContabilidadContinuaResultadoDto> ConfirmarAsync(ContabilidadContinuaAccionInputDto input)
            => PostAsync<ContabilidadContinuaResultadoDto>(Base + "ejecuciones/confirmar", input, _httpLargo);

        public Task<int> DescartarAsync(ContabilidadContinuaAccionInputDto input)
            => PostAsync<int>(Base + "ejecuciones/descartar", input);

        public Task<int> AjustarDepreciacionAsync(ContabilidadContinuaAjusteDepreciacionInputDto input)
            => PostAsync<int>(Base + "ejecuciones/ajustar-depreciacion", input);

        public Task<int> AjustarLineaAsync(ContabilidadContinuaAjusteLineaInputDto input)
            => PostAsync<int>(Base + "ejecuciones/ajustar-linea", input);

        /// <summary>
        /// Expects a JSON array of tables and always returns exactly two DataTables, built from
        /// elements 0 and 1 of the reply. A missing array or a missing element yields an empty
        /// table, and any elements past the second are ignored.
        /// </summary>
        public async Task<DataTable[]> PlantillasAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync(Base + "plantillas?codempresa=" + codempresa).ConfigureAwait(false))
            {
                await AsegurarAsync(resp).ConfigureAwait(false);
                var dto = await resp.Content.ReadFromJsonAsync<List<GalvefenTablaDto>>().ConfigureAwait(false);
                return new DataTable[]
                {
                    Tipar(dto != null && dto.Count > 0 ? dto[0] : null),
                    Tipar(dto != null && dto.Count > 1 ? dto[1] : null)
                };
            }
        }

        public Task<int> GuardarPlantillaAsync(PlantillaAsientoDto input) => PostAsync<int>(Base + "plantillas", input);

        public Task<DataTable> DevengosAsync(int codempresa) => TablaAsync(Base + "devengos?codempresa=" + codempresa);
        public Task<int> MarcarDevengoAsync(ComprobanteDevengoInputDto input) => PostAsync<int>(Base + "devengos", input);

        /// <summary>
        /// A non-null http argument overrides the instance client. GenerarAsync and ConfirmarAsync
        /// pass the long-timeout client here.
        /// </summary>
        private async Task<T> PostAsync<T>(string url, object body, HttpClient http = null)
        {
            using (var resp = await (http ?? _http).PostAsJsonAsync(url, body).ConfigureAwait(false))
            {
                await AsegurarAsync(resp).ConfigureAwait(false);
                return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            }
        }

        private async Task<DataTable> TablaAsync(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                await AsegurarAsync(resp).ConfigureAwait(false);
                var dto = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
                return Tipar(dto);
            }
        }

        /// <summary>
        /// When the server's detail text is non-blank, it becomes the exception message. Otherwise
        /// the message carries only the numeric status; for example, a 409 gives "El servidor
        /// rechazo la operacion (409).".
        /// </summary>
        private static async Task AsegurarAsync(HttpResponseMessage resp)
        {
            if (resp.IsSuccessStatusCode)
                return;
            string detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? "El servidor rechazo la operacion (" + (int)resp.StatusCode + ")."
                : detalle);
        }

        // ---------- Tipado de GalvefenTablaDto ----------
        private static readonly HashSet<string> Decimales = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "total", "calculado", "ajustado", "monto", "debe", "haber", "porcentaje" };
        private static readonly HashSet<string> Largos = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "idejecucion" };
        private static readonly HashSet<string> Enteros = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "anio", "mes", "numerocomprobante", "intentos", "diaEjecucion", "periododep", "registro", "mesInicio", "numeroCuotas", "cuotasGeneradas", "orden", "numeroReverso" };
        private static readonly HashSet<string> Fechas = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "fechaAsiento", "fechaGeneracion", "fechaConfirmacion", "fecha", "vigenteDesde", "vigenteHasta", "fechaReverso", "fechaMarca" };
        private static readonly HashSet<string> Logicos = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "activo", "activa", "contabilizada" };

        /// <summary>
        /// The sets are checked in order and the first match wins. Lookups ignore case, so a column
        /// named "Total" or "TOTAL" becomes decimal. A column that appears in no set stays string.
        /// </summary>
        private static Type TipoDe(string columna)
        {
            if (Decimales.Contains(columna)) return typeof(decimal);
            if (Largos.Contains(columna)) return typeof(long);
            if (Enteros.Contains(columna)) return typeof(int);
            if (Fechas.Contains(columna)) return typeof(DateTime);
            if (Logicos.Contains(columna)) return typeof(bool);
            return typeof(string);
        }

        /// <summary>
        /// Always returns a table; it is empty with no columns when the DTO or its column list is
        /// null. A repeated column name makes Columns.Add throw DuplicateNameException.
        /// </summary>
        private static DataTable Tipar(GalvefenTablaDto dto)
        {
            var table = new DataTable("Tabla");
            if (dto == null || dto.Columnas == null)
                return table;

            var tipos = new Type[dto.Columnas.Count];
            for (int i = 0; i < dto.Columnas.Count; i++)
            {
                tipos[i] = TipoDe(dto.Columnas[i]);
                table.Columns.Add(dto.Columnas[i], tipos[i]);
            }

            if (dto.Filas != null)
            {
                foreach (var fila in dto.Filas)
                {
                    var row = table.NewRow();
                    // Cells are matched to columns by position. A short row leaves its trailing
                    // cells at DBNull, and cells beyond the column count are dropped.
                    for (int i = 0; i < tipos.Length && i < fila.Count; i++)
                        row[i] = Convertir(fila[i], tipos[i]) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
            }
            // Marks every loaded row as Unchanged, so RowState and GetChanges afterwards reflect
            // only the caller's own edits.
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// Turns one cell into the CLR type chosen by TipoDe. Every value goes through an
        /// invariant-culture string except booleans from JSON. Tipar stores a null result as
        /// DBNull.
        /// </summary>
        private static object Convertir(object v, Type t)
        {
            // null nativo o JsonElement(Null|Undefined) -> DBNull.Value.
            if (v == null) return null;
            string s;
            if (v is JsonElement je)
            {
                if (je.ValueKind == JsonValueKind.Null || je.ValueKind == JsonValueKind.Undefined)
                    return null;
                // For JSON input, a bool column takes true only from the JSON literal true; every
                // other non-null kind gives false.
                if (t == typeof(bool)) return je.ValueKind == JsonValueKind.True;
                // Strings are taken without quotes, while numbers and other kinds use their raw
                // JSON text; for example, 1.5E2 stays "1.5E2" for the parse below.
                s = je.ValueKind == JsonValueKind.String ? je.GetString() : je.GetRawText();
            }
            else
            {
                s = Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (t == typeof(string)) return s;
            if (t == typeof(decimal))
                return decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (t == typeof(long))
                return (long)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (t == typeof(int))
                return (int)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            // RoundtripKind takes the DateTime kind from the text: a trailing Z gives a Utc
            // DateTime, and no zone gives Unspecified.
            if (t == typeof(DateTime))
                return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // Reached only for non-JSON values, where "1" or "true" in any casing counts as true.
            if (t == typeof(bool))
                return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            return s;
        }
    }
}
