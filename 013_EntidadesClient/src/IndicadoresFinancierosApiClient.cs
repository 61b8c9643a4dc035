/*
 * Reads and saves financial-indicator data and the results dashboard over HTTP, and turns the
 * server's table DTOs into typed DataTables. The server sends each table as a list of column names
 * plus rows of object values. Tipar uses the column name to pick a column type and Convertir
 * parses each cell with invariant culture. Report queries run on a shared static client with a
 * long timeout, while the classification read and both saves use the instance client. Every
 * request goes through AsegurarAsync, which turns a failed status into an
 * InvalidOperationException.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de indicadores financieros. Consume y devuelve DataTable para
    /// reutilizar los formularios existentes.
    /// </summary>
    public class IndicadoresFinancierosApiClient
    {
        /// <summary>
        /// One static client is created when the type initializes and is shared by every instance.
        /// Its 10-minute timeout applies to the dashboard, indicator and account queries.
        /// </summary>
        private static readonly HttpClient _httpLargo =
            HttpFactory.CreateClientWithTimeout(TimeSpan.FromMinutes(10));

        /// <summary>
        /// Used only for the classification read and the two saves.
        /// </summary>
        private readonly HttpClient _http;

        public IndicadoresFinancierosApiClient() : this(HttpFactory.Instance) { }
        public IndicadoresFinancierosApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Each month becomes its own repeated parameter; for example meses [1, 2] appends
        /// &amp;meses=1&amp;meses=2, and null or empty adds nothing. The DTO is returned as
        /// deserialized, so a JSON null body yields null.
        /// </summary>
        public Task<DashboardResultadosDto> DashboardResultadosAsync(
            int codempresa,
            DateTime desde,
            DateTime hasta,
            CancellationToken ct,
            IReadOnlyList<int> meses = null)
        {
            string url = "api/contabilidad/dashboard-resultados?codempresa=" + codempresa +
                         "&desde=" + desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                         "&hasta=" + hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (meses != null)
                foreach (int mes in meses)
                    url += "&meses=" + mes.ToString(CultureInfo.InvariantCulture);
            return GetAsync<DashboardResultadosDto>(_httpLargo, url,
                "No se pudo consultar el dashboard de resultados", ct);
        }

        /// <summary>
        /// Always returns exactly three tables, named Indicadores0 to Indicadores2. If the server
        /// sends only two, the third is an empty table, and any tables past the third are ignored.
        /// </summary>
        public async Task<DataTable[]> IndicadoresAsync(int codempresa, DateTime desde, DateTime hasta, CancellationToken ct = default)
        {
            string url = "api/indicadores-financieros?codempresa=" + codempresa +
                         "&desde=" + desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                         "&hasta=" + hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            var tablas = await GetAsync<List<GalvefenTablaDto>>(_httpLargo, url,
                    "No se pudieron calcular los indicadores", ct)
                .ConfigureAwait(false);

            var salida = new DataTable[3];
            for (int i = 0; i < salida.Length; i++)
                salida[i] = Tipar(tablas != null && i < tablas.Count ? tablas[i] : null, "Indicadores" + i);
            return salida;
        }

        /// <summary>
        /// The indicator name is escaped, and a null name is sent as an empty value.
        /// </summary>
        public async Task<DataTable> CuentasAsync(
            int codempresa, int anio, int mes, string indicador, CancellationToken ct = default)
        {
            string url = "api/indicadores-financieros/cuentas?codempresa=" + codempresa +
                         "&anio=" + anio + "&mes=" + mes +
                         "&indicador=" + Uri.EscapeDataString(indicador ?? "");
            var dto = await GetAsync<GalvefenTablaDto>(_httpLargo, url,
                "No se pudieron leer las cuentas del indicador", ct).ConfigureAwait(false);
            return Tipar(dto, "Cuentas");
        }

        /// <summary>
        /// This read has no cancellation. The first server table becomes Clasificacion and the
        /// second becomes Manual. A missing table becomes an empty one.
        /// </summary>
        public async Task<DataTable[]> ClasificacionAsync(int codempresa)
        {
            var tablas = await GetAsync<List<GalvefenTablaDto>>(_http,
                    "api/indicadores-financieros/clasificacion?codempresa=" + codempresa,
                    "No se pudo leer la clasificacion de cuentas", CancellationToken.None)
                .ConfigureAwait(false);

            return new[]
            {
                Tipar(tablas != null && tablas.Count > 0 ? tablas[0] : null, "Clasificacion"),
                Tipar(tablas != null && tablas.Count > 1 ? tablas[1] : null, "Manual")
            };
        }

        /// <summary>
        /// Returns the int that the server sends in the response body.
        /// </summary>
        public Task<int> GuardarClaseAsync(IndicadorCuentaClaseInputDto input)
        {
            return PostInt("api/indicadores-financieros/clasificacion", input,
                "No se pudo guardar la clase de la cuenta");
        }

        public Task<int> GuardarUmbralAsync(IndicadorUmbralInputDto input)
        {
            return PostInt("api/indicadores-financieros/umbral", input,
                "No se pudo guardar el umbral");
        }

        /// <summary>
        /// Static and parameterized by client, so the long-timeout and instance clients share one
        /// path. The token covers both the request and deserialization, and the result can be null.
        /// </summary>
        private static async Task<T> GetAsync<T>(
            HttpClient http, string url, string contexto, CancellationToken ct)
        {
            using HttpResponseMessage resp = await http.GetAsync(url, ct).ConfigureAwait(false);
            await AsegurarAsync(resp, contexto).ConfigureAwait(false);
            return await resp.Content.ReadFromJsonAsync<T>(cancellationToken: ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Always uses the instance client, and no cancellation token is passed.
        /// </summary>
        private async Task<int> PostInt(string url, object body, string contexto)
        {
            using HttpResponseMessage resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            await AsegurarAsync(resp, contexto).ConfigureAwait(false);
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// A blank server detail falls back to the context plus the numeric status, for example "No
        /// se pudo guardar el umbral (500).".
        /// </summary>
        private static async Task AsegurarAsync(HttpResponseMessage resp, string contexto)
        {
            if (resp.IsSuccessStatusCode)
                return;

            string detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? contexto + " (" + (int)resp.StatusCode + ")."
                : detalle);
        }

        /// <summary>Tipa las columnas conocidas; el resto queda textual.</summary>
        private static readonly HashSet<string> Decimales = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "valor", "verde", "amarillo", "verdeDefecto", "amarilloDefecto",
            "efectivo", "cxc", "inventario", "activoCorriente", "activoNoCorriente", "activoTotal",
            "cxp", "pasivoCorriente", "pasivoNoCorriente", "pasivoTotal",
            "patrimonioContable", "patrimonioTotal", "ventas", "otrosIngresos", "costoVentas",
            "gastosOperativos", "gastosFinancieros", "utilidadMes", "utilidadAcumulada",
            "saldo", "movimientoMes", "acumuladoAnio"
        };

        /// <summary>
        /// Like the other column sets, matching ignores case, so "MES" and "mes" both map to int.
        /// </summary>
        private static readonly HashSet<string> Enteros = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "anio", "mes", "diasMes", "orden"
        };

        private static readonly HashSet<string> Fechas = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "corte", "fecha"
        };

        private static readonly HashSet<string> Logicos = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "personalizado"
        };

        /// <summary>
        /// Sets are checked in order decimal, int, DateTime, bool. Any name not found in a set
        /// stays string.
        /// </summary>
        private static Type TipoDe(string columna)
        {
            if (Decimales.Contains(columna)) return typeof(decimal);
            if (Enteros.Contains(columna)) return typeof(int);
            if (Fechas.Contains(columna)) return typeof(DateTime);
            if (Logicos.Contains(columna)) return typeof(bool);
            return typeof(string);
        }

        /// <summary>
        /// A null DTO or null column list gives an empty table that keeps its name. Duplicate
        /// column names make Columns.Add throw. Cells past the column count are ignored, and a
        /// short row leaves its trailing cells DBNull.
        /// </summary>
        private static DataTable Tipar(GalvefenTablaDto dto, string nombre)
        {
            var tabla = new DataTable(nombre);
            if (dto == null || dto.Columnas == null) return tabla;

            var tipos = new Type[dto.Columnas.Count];
            for (int i = 0; i < dto.Columnas.Count; i++)
            {
                tipos[i] = TipoDe(dto.Columnas[i]);
                tabla.Columns.Add(dto.Columnas[i], tipos[i]);
            }

            if (dto.Filas != null)
            {
                foreach (List<object> fila in dto.Filas)
                {
                    DataRow row = tabla.NewRow();
                    for (int c = 0; c < tipos.Length && c < fila.Count; c++)
                        row[c] = Convertir(fila[c], tipos[c]) ?? DBNull.Value;
                    tabla.Rows.Add(row);
                }
            }

            // AcceptChanges marks the loaded rows Unchanged, so they are not reported as added
            // rows.
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Cells usually arrive as JsonElement because the rows are deserialized as object. Parse
        /// failures throw FormatException, or OverflowException for out-of-range ints, and this
        /// aborts the whole table.
        /// </summary>
        private static object Convertir(object v, Type t)
        {
            if (v == null) return null;

            string s;
            if (v is System.Text.Json.JsonElement je)
            {
                if (je.ValueKind == System.Text.Json.JsonValueKind.Null ||
                    je.ValueKind == System.Text.Json.JsonValueKind.Undefined) return null;
                // For a JsonElement, only a JSON true gives true; a string "true" or the number 1
                // gives false here. The string and "1" rule further down applies only to cells
                // that are not JsonElement.
                if (t == typeof(bool))
                    return je.ValueKind == System.Text.Json.JsonValueKind.True;
                // String elements are unquoted through GetString, and other kinds keep their raw
                // JSON text, so the number 12.50 becomes "12.50".
                s = je.ValueKind == System.Text.Json.JsonValueKind.String
                    ? je.GetString()
                    : je.GetRawText();
            }
            else
            {
                s = Convert.ToString(v, CultureInfo.InvariantCulture);
            }

            if (t == typeof(string)) return s;
            if (t == typeof(decimal))
                return decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (t == typeof(int))
                return (int)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (t == typeof(DateTime))
                return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(bool))
                return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            return s;
        }
    }
}
