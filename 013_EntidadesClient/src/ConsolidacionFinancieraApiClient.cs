/*
 * Wraps HTTP calls to the financial consolidation API. Read methods send GETs with query strings
 * built from their arguments, and write methods POST JSON bodies carrying an idempotency key.
 * Tabular responses come back as column names and rows of raw JSON cells, and ToDataTable rebuilds
 * them as a typed DataTable. Column types come from ResolverTipo, which goes by column name, and
 * Unwrap converts each cell to its column's type. Non-success replies from GET endpoints throw,
 * while write endpoints return the server's result object when one can be read.
 */
using System;
using System.Threading.Tasks;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Globalization;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class ConsolidacionFinancieraApiClient
    {
        /// <summary>
        /// Every request path is relative, so the injected client needs a BaseAddress; otherwise
        /// HttpClient throws InvalidOperationException on send.
        /// </summary>
        private readonly HttpClient _http;

        public ConsolidacionFinancieraApiClient() : this(HttpFactory.LongInstance) { }

        public ConsolidacionFinancieraApiClient(HttpClient http)
        {
            // A null client is rejected here, so no later call has to check it.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ConsolidacionFinancieraConfiguracionDto> ConfiguracionAsync(int codEmpresaActual)
        {
            using var response = await _http.GetAsync($"api/consolidacion-financiera/configuracion?codEmpresaActual={codEmpresaActual}").ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            // An empty or JSON null body yields a default DTO rather than null, so callers need no
            // null check.
            return await response.Content.ReadFromJsonAsync<ConsolidacionFinancieraConfiguracionDto>().ConfigureAwait(false) ?? new ConsolidacionFinancieraConfiguracionDto();
        }

        public Task<DataTable> DiagnosticoAsync(int codEmpresaActual, string estadoFinanciero)
        {
            // A null estadoFinanciero is sent as an empty parameter value, and other values are
            // percent-escaped so characters such as & or spaces cannot split the query.
            return ObtenerTablaAsync($"api/consolidacion-financiera/diagnostico?codEmpresaActual={codEmpresaActual}&estadoFinanciero={Uri.EscapeDataString(estadoFinanciero ?? "")}", TablaConsolidada.Diagnostico);
        }

        public Task<DataTable> BalanceAsync(int codEmpresaActual, DateTime fechaIni, DateTime fechaFin)
        {
            return ObtenerReporteAsync("balance-general", codEmpresaActual, fechaIni, fechaFin);
        }

        public Task<DataTable> EstadoResultadosAsync(int codEmpresaActual, DateTime fechaIni, DateTime fechaFin)
        {
            return ObtenerReporteAsync("estado-resultados", codEmpresaActual, fechaIni, fechaFin);
        }

        public Task<DataTable> DetalleAsync(int codEmpresaActual, DateTime fechaIni, DateTime fechaFin, string estadoFinanciero, string codigoDestino)
        {
            // Dates are written in invariant yyyy-MM-dd form, so the time of day is dropped and
            // the client's culture cannot change the digits or separators.
            var ruta = $"api/consolidacion-financiera/reportes/detalle?codEmpresaActual={codEmpresaActual}&fechaIni={fechaIni.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&fechaFin={fechaFin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&estadoFinanciero={Uri.EscapeDataString(estadoFinanciero ?? "")}&codigoDestino={Uri.EscapeDataString(codigoDestino ?? "")}";
            return ObtenerTablaAsync(ruta, TablaConsolidada.Detalle);
        }

        public async Task<List<ConsolidacionFinancieraAjusteDto>> AjustesAsync(int codEmpresaActual)
        {
            using var response = await _http.GetAsync($"api/consolidacion-financiera/ajustes?codEmpresaActual={codEmpresaActual}").ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            // As with the configuration call, a null body becomes an empty list.
            return await response.Content.ReadFromJsonAsync<List<ConsolidacionFinancieraAjusteDto>>().ConfigureAwait(false) ?? new List<ConsolidacionFinancieraAjusteDto>();
        }

        public Task<ConsolidacionFinancieraOperacionResultDto> GuardarConfiguracionAsync(ConsolidacionFinancieraGuardarConfiguracionDto input, string idempotencyKey)
            => EnviarEscrituraAsync("api/consolidacion-financiera/configuracion/guardar", input, idempotencyKey);

        public Task<ConsolidacionFinancieraOperacionResultDto> GuardarMapeosAsync(ConsolidacionFinancieraGuardarMapeosDto input, string idempotencyKey)
            => EnviarEscrituraAsync("api/consolidacion-financiera/mapeos/guardar", input, idempotencyKey);

        public Task<ConsolidacionFinancieraOperacionResultDto> GuardarAjusteAsync(ConsolidacionFinancieraAjusteDto input, string idempotencyKey)
            => EnviarEscrituraAsync("api/consolidacion-financiera/ajustes/guardar", input, idempotencyKey);

        /// <summary>
        /// Key creation is delegated to IdempotencyKeyHelper; the returned string is what callers
        /// pass as idempotencyKey to the Guardar methods.
        /// </summary>
        public static string NuevaClaveIdempotencia() => IdempotencyKeyHelper.NewKey();

        /// <summary>
        /// Shared by the balance and income statement calls, which differ only in the path segment
        /// in reporte.
        /// </summary>
        private Task<DataTable> ObtenerReporteAsync(string reporte, int codEmpresaActual, DateTime fechaIni, DateTime fechaFin)
        {
            var ruta = $"api/consolidacion-financiera/reportes/{reporte}?codEmpresaActual={codEmpresaActual}&fechaIni={fechaIni.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&fechaFin={fechaFin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
            return ObtenerTablaAsync(ruta, TablaConsolidada.Reporte);
        }

        private async Task<DataTable> ObtenerTablaAsync(string ruta, TablaConsolidada tipo)
        {
            using var response = await _http.GetAsync(ruta).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            // A null DTO, as from a JSON null body, is passed on and becomes an empty table with
            // no columns.
            var dto = await response.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            return ToDataTable(dto, tipo);
        }

        private async Task<ConsolidacionFinancieraOperacionResultDto> EnviarEscrituraAsync<T>(string ruta, T input, string idempotencyKey)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, ruta);
            request.Content = JsonContent.Create(input);
            // The key is attached before sending, so every POST from this method carries it.
            IdempotencyKeyHelper.ApplyExact(request, idempotencyKey);

            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            // On failure the body is first read as a result object, so server codes and messages
            // reach the caller instead of an exception. Only a null result falls through to
            // EnsureSuccessStatusCode, which then throws. A body that is not valid JSON makes
            // ReadFromJsonAsync throw instead.
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadFromJsonAsync<ConsolidacionFinancieraOperacionResultDto>().ConfigureAwait(false);
                if (error != null) return error;
                response.EnsureSuccessStatusCode();
            }
            // A successful reply with a null body becomes a failed result coded RESPUESTA_VACIA,
            // so callers always get an object to inspect.
            return await response.Content.ReadFromJsonAsync<ConsolidacionFinancieraOperacionResultDto>().ConfigureAwait(false)
                ?? new ConsolidacionFinancieraOperacionResultDto { Success = false, Code = "RESPUESTA_VACIA", Error = "El servidor no devolvio el resultado de la operacion." };
        }

        /// <summary>
        /// Tags each table request by endpoint kind and is passed down to the type resolution.
        /// </summary>
        private enum TablaConsolidada
        {
            Reporte,
            Diagnostico,
            Detalle
        }

        private static DataTable ToDataTable(GalvefenTablaDto dto, TablaConsolidada tipo)
        {
            // Columns are added in the DTO's order, so cell i of each row lands in column i. A
            // repeated column name makes Columns.Add throw.
            var table = new DataTable();
            if (dto == null) return table;

            foreach (var c in dto.Columnas) table.Columns.Add(c, ResolverTipo(c, tipo));
            foreach (var fila in dto.Filas)
            {
                var r = table.NewRow();
                // Rows shorter than the column list leave the remaining cells DBNull, and extra
                // cells past the last column are ignored.
                for (int i = 0; i < table.Columns.Count && i < fila.Count; i++)
                {
                    var v = Unwrap(fila[i], table.Columns[i].DataType);
                    // DataTable cannot store null, so missing values become DBNull.Value.
                    r[i] = v ?? DBNull.Value;
                }
                table.Rows.Add(r);
            }
            // Marks all rows Unchanged, so the table does not report them as pending additions.
            table.AcceptChanges();
            return table;
        }

        private static Type ResolverTipo(string nombre, TablaConsolidada tipo)
        {
            // Names are trimmed and upper-cased before matching, so " saldo " maps to decimal. A
            // null or unknown name gets string.
            switch ((nombre ?? "").Trim().ToUpperInvariant())
            {
                case "GRUPOEMPRESARIALID":
                case "CODEMPRESA":
                case "NIVEL":
                case "ORDEN":
                case "ORDENCOLUMNA":
                    return typeof(int);
                case "NODOID":
                case "NODOPADREID":
                    return typeof(long);
                case "SALDO":
                case "HABER":
                case "SALDOCIERRE":
                case "SALDOANTERIOR":
                case "MOVIMIENTOPERIODO":
                case "DIFERENCIACONTROLORESULTADO":
                    return typeof(decimal);
                case "ESCUENTAPADRE":
                case "TIENEMOVIMIENTO":
                    return typeof(bool);
                case "FECHA":
                    return typeof(DateTime);
                case "DEBE":
                    return typeof(decimal);
                default:
                    return typeof(string);
            }
        }

        private static object Unwrap(object value, Type destino)
        {
            if (value == null) return null;
            object cur = value;
            // JSON cells are read by their kind first. If no typed read applies, the code falls
            // back to the string value or raw JSON text, and that text goes through Convert below.
            if (value is JsonElement je)
            {
                // A JSON null maps to null, which the caller stores as DBNull, before any typed
                // read is tried.
                if (je.ValueKind == JsonValueKind.Null || je.ValueKind == JsonValueKind.Undefined) return null;
                if (destino == typeof(decimal) && je.TryGetDecimal(out var dec)) return dec;
                if (destino == typeof(int) && je.TryGetInt32(out var i)) return i;
                if (destino == typeof(long) && je.TryGetInt64(out var l)) return l;
                // Only literal true/false take this path. A JSON string "true" falls through as
                // text, and Convert.ToBoolean turns it into true.
                if (destino == typeof(bool) && (je.ValueKind == JsonValueKind.True || je.ValueKind == JsonValueKind.False)) return je.GetBoolean();
                if (destino == typeof(DateTime) && je.TryGetDateTime(out var dt)) return dt;
                // String cells contribute their unquoted value and any other kind its raw text, so
                // the number 1500.75 in a string column becomes "1500.75".
                cur = je.ValueKind == JsonValueKind.String ? je.GetString() : je.GetRawText();
            }
            // Non-JSON values arrive here unchanged and are converted with the invariant culture,
            // so a comma is never read as a decimal separator.
            if (destino == typeof(string)) return Convert.ToString(cur, CultureInfo.InvariantCulture) ?? "";
            if (destino == typeof(decimal)) return Convert.ToDecimal(cur, CultureInfo.InvariantCulture);
            if (destino == typeof(int)) return Convert.ToInt32(cur, CultureInfo.InvariantCulture);
            if (destino == typeof(long)) return Convert.ToInt64(cur, CultureInfo.InvariantCulture);
            if (destino == typeof(bool)) return Convert.ToBoolean(cur, CultureInfo.InvariantCulture);
            if (destino == typeof(DateTime)) return Convert.ToDateTime(cur, CultureInfo.InvariantCulture);
            return cur;
        }
    }
}
