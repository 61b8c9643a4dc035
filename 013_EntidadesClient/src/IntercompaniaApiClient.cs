/*
 * Reads intercompany settings, group destination accounts and transfers from the HTTP API, turning
 * each tabular JSON payload into a typed DataTable, and posts account, permission, policy and
 * transfer writes. Every call checks the status through AsegurarAsync before reading the body, so
 * a failed response surfaces as InvalidOperationException rather than as a deserialization error.
 * Tabular payloads go through Tipar, which picks each column's .NET type from fixed,
 * case-insensitive name sets via TipoDe and converts every cell with Convertir. Columns whose
 * names are in none of the sets stay strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de la API de intercompania. Los resultados llegan como
    /// DataTable para mantener el mismo contrato de uso que las clases de capa de datos.
    /// </summary>
    public class IntercompaniaApiClient
    {
        private readonly HttpClient _http;

        public IntercompaniaApiClient() : this(HttpFactory.Instance) { }
        public IntercompaniaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// Expects a JSON array of tables and always yields exactly five DataTables, padding with
        /// empty ones when the server sends fewer.
        /// </summary>
        public async Task<DataTable[]> ConfiguracionAsync(int codempresa)
            => await TablasAsync($"api/intercompania/configuracion?codempresa={codempresa}", 5, "No se pudo leer la parametrizacion intercompania").ConfigureAwait(false);

        public async Task<DataTable[]> DestinosAsync(int codempresa)
            => await TablasAsync($"api/transferencia-intercompania/destinos?codempresa={codempresa}", 2, "No se pudieron leer las cuentas de las empresas del grupo").ConfigureAwait(false);

        public async Task<DataTable> TransferenciasAsync(int codempresa, DateTime desde, DateTime hasta)
        {
            // Both dates are sent as invariant yyyy-MM-dd, so any time of day is dropped and the
            // machine's culture cannot change the query.
            string url = $"api/transferencia-intercompania?codempresa={codempresa}&desde={desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&hasta={hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                await AsegurarAsync(resp, "No se pudieron leer las transferencias").ConfigureAwait(false);
                var dto = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
                return Tipar(dto, "Transferencias");
            }
        }

        public Task<int> GuardarCuentaAsync(IntercompaniaCuentaInputDto input) => PostIntAsync("api/intercompania/cuentas", input, "No se pudieron guardar las cuentas intercompania");
        public Task<int> GuardarPermisoAsync(CuentaBancariaUsuarioInputDto input) => PostIntAsync("api/intercompania/permiso-cuenta-bancaria", input, "No se pudo guardar el permiso de la cuenta bancaria");
        public Task<int> GuardarPoliticaAsync(CuentaBancariaPoliticaInputDto input) => PostIntAsync("api/intercompania/politica-cuenta-bancaria", input, "No se pudo guardar la politica");

        public async Task<TransferenciaIntercompaniaResultDto> RegistrarTransferenciaAsync(TransferenciaIntercompaniaInputDto input, string claveIdempotente)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/transferencia-intercompania") { Content = JsonContent.Create(input) })
            {
                // The key comes from the caller instead of being generated here, so a retry that
                // passes the same key sends the same key again.
                IdempotencyKeyHelper.ApplyExact(req, claveIdempotente);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    await AsegurarAsync(resp, "No se pudo registrar la transferencia").ConfigureAwait(false);
                    // A JSON null body yields a null result rather than an exception.
                    return await resp.Content.ReadFromJsonAsync<TransferenciaIntercompaniaResultDto>().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// The result length is set by cantidad, not by the server. With cantidad 5 and three
        /// tables returned, entries 3 and 4 are empty tables named Tabla3 and Tabla4, and a sixth
        /// server table would be ignored. A null list gives only empty tables.
        /// </summary>
        private async Task<DataTable[]> TablasAsync(string url, int cantidad, string contexto)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                await AsegurarAsync(resp, contexto).ConfigureAwait(false);
                var lista = await resp.Content.ReadFromJsonAsync<List<GalvefenTablaDto>>().ConfigureAwait(false);
                var resultado = new DataTable[cantidad];
                for (int i = 0; i < cantidad; i++)
                    resultado[i] = Tipar(lista != null && i < lista.Count ? lista[i] : null, "Tabla" + i);
                return resultado;
            }
        }

        /// <summary>
        /// Serves the three Guardar methods; the response body must be a bare JSON integer,
        /// otherwise ReadFromJsonAsync throws.
        /// </summary>
        private async Task<int> PostIntAsync(string url, object body, string contexto)
        {
            using (var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false))
            {
                await AsegurarAsync(resp, contexto).ConfigureAwait(false);
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        private static async Task AsegurarAsync(HttpResponseMessage resp, string contexto)
        {
            if (resp.IsSuccessStatusCode) return;
            var detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            // A non-blank server detail replaces the local context entirely. Without one, a 500
            // from ConfiguracionAsync reads "No se pudo leer la parametrizacion intercompania
            // (500)."
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle) ? $"{contexto} ({(int)resp.StatusCode})." : detalle);
        }

        // Tipos de columna del contrato.
        private static readonly HashSet<string> Decimales = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "monto", "saldo" };
        private static readonly HashSet<string> Enteros = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "codempresa", "codempresaRelacionada", "idTransferencia", "codempresaOrigen", "codmovimientoOrigen", "numerocomprobanteOrigen", "codempresaDestino", "codmovimientoDestino", "numerocomprobanteDestino" };
        private static readonly HashSet<string> Fechas = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "fecha", "fechaRegistro", "fechaAnulacion" };
        private static readonly HashSet<string> Logicos = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "activo", "relacionadaParametrizada", "habilitada", "parametrizada", "origenAnulado", "destinoAnulado", "anulada", "eliminarEnConsolidacion" };

        /// <summary>
        /// The sets share no names, so the order of the checks never changes the outcome. Matching
        /// ignores case, so "MONTO" is decimal too, and any unlisted name falls back to string.
        /// </summary>
        private static Type TipoDe(string columna)
            => Decimales.Contains(columna) ? typeof(decimal)
             : Enteros.Contains(columna) ? typeof(int)
             : Fechas.Contains(columna) ? typeof(DateTime)
             : Logicos.Contains(columna) ? typeof(bool)
             : typeof(string);

        private static DataTable Tipar(GalvefenTablaDto dto, string nombre)
        {
            var tabla = new DataTable(nombre);
            // A missing DTO or column list still returns a table with the requested name, just
            // without columns or rows.
            if (dto == null || dto.Columnas == null) return tabla;
            var tipos = new Type[dto.Columnas.Count];
            for (int i = 0; i < dto.Columnas.Count; i++) { tipos[i] = TipoDe(dto.Columnas[i]); tabla.Columns.Add(dto.Columnas[i], tipos[i]); }
            if (dto.Filas != null)
                foreach (var fila in dto.Filas)
                {
                    var row = tabla.NewRow();
                    // Values past the column count are ignored, and columns past a short row keep
                    // their default DBNull; a null conversion is stored explicitly as
                    // DBNull.Value.
                    for (int i = 0; i < tipos.Length && i < fila.Count; i++) row[i] = Convertir(fila[i], tipos[i]) ?? (object)DBNull.Value;
                    tabla.Rows.Add(row);
                }
            // Leaves every loaded row Unchanged, so GetChanges reports nothing pending to callers.
            tabla.AcceptChanges();
            return tabla;
        }

        private static object Convertir(object v, Type t)
        {
            if (v == null) return null;
            string s;
            if (v is JsonElement je)
            {
                if (je.ValueKind == JsonValueKind.Null || je.ValueKind == JsonValueKind.Undefined) return null;
                // For a JsonElement, only a literal JSON true gives true in a bool column; a
                // number 1 or a string "true" gives false here, while non-JSON values use the
                // string rule further down.
                if (t == typeof(bool)) return je.ValueKind == JsonValueKind.True;
                // Strings are unwrapped and other kinds use their raw JSON text, so the number
                // 12.50 becomes "12.50" before parsing.
                s = je.ValueKind == JsonValueKind.String ? je.GetString() : je.GetRawText();
            }
            else s = Convert.ToString(v, CultureInfo.InvariantCulture);
            if (t == typeof(string)) return s;
            if (t == typeof(decimal)) return decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            // Integers go through decimal, so 12.0 or 1e3 parse. The cast truncates toward zero,
            // so 12.7 becomes 12, and a value outside the int range throws OverflowException.
            if (t == typeof(int)) return (int)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            // RoundtripKind keeps the zone implied by the text: a trailing Z gives Utc, an offset
            // is converted to Local, and no zone gives Unspecified. A malformed value throws
            // FormatException and fails the whole table.
            if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(bool)) return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            return s;
        }
    }
}
