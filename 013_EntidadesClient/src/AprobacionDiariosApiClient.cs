/*
 * Wraps the approval API's HTTP calls and turns each response into a DTO or a typed DataTable.
 * Every request goes through AsegurarAsync before its body is read, so a failed status raises an
 * InvalidOperationException instead of being parsed. Table endpoints return a GalvefenTablaDto.
 * Tipar builds its columns with types chosen by name from four fixed sets, and Convertir parses
 * each cell in the invariant culture. Only approval sends an idempotency key, both in the request
 * body and through IdempotencyKeyHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de la API de aprobacion de diarios: lee la politica, las solicitudes
    /// pendientes, sus lineas y los avisos, y manda la decision de aprobar o rechazar.
    /// </summary>
    public class AprobacionDiariosApiClient
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the other constructor, so the null check also covers the instance taken from
        /// HttpFactory.
        /// </summary>
        public AprobacionDiariosApiClient() : this(HttpFactory.Instance) { }

        public AprobacionDiariosApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // -------------------------------------------------------------- politica

        public async Task<AprobacionDiariosPoliticaDto> PoliticaAsync(int codempresa)
        {
            // codempresa is an int, so it is appended without escaping. The response is disposed
            // once the DTO has been read.
            using (HttpResponseMessage resp = await _http
                .GetAsync("api/aprobacion-diarios/politica?codempresa=" + codempresa)
                .ConfigureAwait(false))
            {
                // This check must come before reading the content; otherwise an error body would
                // be deserialized as the policy.
                await AsegurarAsync(resp, "No se pudo leer la politica de aprobacion").ConfigureAwait(false);
                return await resp.Content.ReadFromJsonAsync<AprobacionDiariosPoliticaDto>()
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null key means PostAsync adds no idempotency key to the request.
        /// </summary>
        public Task<int> GuardarPoliticaAsync(AprobacionDiariosPoliticaDto input) =>
            PostAsync<int>("api/aprobacion-diarios/politica", input, null,
                "No se pudo guardar la politica");

        // ---------------------------------------------------------- bandeja / consulta

        public Task<DataTable> SolicitudesAsync(int codempresa, string estado,
            DateTime desde, DateTime hasta, bool soloMias) =>
            TablaAsync("api/aprobacion-diarios/solicitudes?codempresa=" + codempresa
                + "&estado=" + Uri.EscapeDataString(estado ?? "")
                + "&desde=" + desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                + "&hasta=" + hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                + "&soloMias=" + (soloMias ? "true" : "false"),
                "No se pudieron leer las solicitudes");

        /// <summary>
        /// Both path and query values are ints, so plain concatenation yields a valid URL.
        /// </summary>
        public Task<DataTable> LineasAsync(int codempresa, int idPendiente) =>
            TablaAsync("api/aprobacion-diarios/solicitudes/" + idPendiente
                + "/lineas?codempresa=" + codempresa,
                "No se pudieron leer las lineas");

        /// <summary>
        /// Sent as a POST with an empty JSON object body, unlike the other table reads, which use
        /// GET.
        /// </summary>
        public Task<DataTable> AvisosAsync(int codempresa) =>
            PostTablaAsync("api/aprobacion-diarios/avisos?codempresa=" + codempresa,
                "No se pudieron leer los avisos");

        // -------------------------------------------------- aprobar / rechazar

        public Task<AsientoAtomicoResultDto> AprobarAsync(
            AprobacionDiarioDecisionInputDto input, string claveIdempotente)
        {
            // This writes into the caller's object, so the same key travels in the JSON body and
            // is also applied to the request by PostAsync.
            input.IdempotencyKey = claveIdempotente;
            return PostAsync<AsientoAtomicoResultDto>("api/aprobacion-diarios/aprobar", input,
                claveIdempotente, "No se pudo aprobar");
        }

        /// <summary>
        /// Rejection goes out with no idempotency key.
        /// </summary>
        public Task<int> RechazarAsync(AprobacionDiarioDecisionInputDto input) =>
            PostAsync<int>("api/aprobacion-diarios/rechazar", input, null,
                "No se pudo rechazar");

        // ------------------------------------------------------------ infraestructura

        private async Task<T> PostAsync<T>(string url, object body, string clave,
            string contexto)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = JsonContent.Create(body)
            })
            {
                // Only AprobarAsync passes a non-null key; every other POST skips this step.
                if (clave != null)
                {
                    IdempotencyKeyHelper.ApplyExact(req, clave);
                }

                // Both the request and the response are disposed when the deserialized value is
                // returned or an exception escapes.
                using (HttpResponseMessage resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    await AsegurarAsync(resp, contexto).ConfigureAwait(false);
                    return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
                }
            }
        }

        private async Task<DataTable> PostTablaAsync(string url, string contexto)
        {
            // An empty Dictionary<string, string> serializes as {}, so the body is an empty JSON
            // object.
            using (var req = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = JsonContent.Create(new Dictionary<string, string>())
            })
            using (HttpResponseMessage resp = await _http.SendAsync(req).ConfigureAwait(false))
            {
                await AsegurarAsync(resp, contexto).ConfigureAwait(false);
                return Tipar(await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false));
            }
        }

        private async Task<DataTable> TablaAsync(string url, string contexto)
        {
            using (HttpResponseMessage resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                await AsegurarAsync(resp, contexto).ConfigureAwait(false);
                return Tipar(await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Builds the error message from the server detail when ApiErrorHelper returns non-blank
        /// text. Otherwise it uses the context plus the numeric status; a 409 on approval becomes
        /// "No se pudo aprobar (409).".
        /// </summary>
        private static async Task AsegurarAsync(HttpResponseMessage resp, string contexto)
        {
            if (resp.IsSuccessStatusCode)
            {
                return;
            }

            string detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? contexto + " (" + (int)resp.StatusCode + ")."
                : detalle);
        }

        // ----------------------------------------------------------------- tipado

        private static readonly HashSet<string> Decimales = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        { "total", "debe", "haber" };

        /// <summary>
        /// All four sets compare names case-insensitively, so "IDPENDIENTE" still maps to int.
        /// </summary>
        private static readonly HashSet<string> Enteros = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        { "idPendiente", "lineas", "numerocomprobante", "registro" };

        private static readonly HashSet<string> Fechas = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        { "fecha", "fechaRegistro", "fechaDecision" };

        private static readonly HashSet<string> Logicos = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        { "avisado" };

        /// <summary>
        /// The sets are checked in order and the first match wins. A name found in none of them
        /// becomes a string column.
        /// </summary>
        private static Type TipoDe(string columna)
        {
            if (Decimales.Contains(columna))
            {
                return typeof(decimal);
            }

            if (Enteros.Contains(columna))
            {
                return typeof(int);
            }

            if (Fechas.Contains(columna))
            {
                return typeof(DateTime);
            }

            if (Logicos.Contains(columna))
            {
                return typeof(bool);
            }

            return typeof(string);
        }

        /// <summary>
        /// Returns an empty table named "Tabla" when the DTO or its column list is null. Column
        /// types are fixed per index before any row is read. A repeated column name makes
        /// Columns.Add throw.
        /// </summary>
        private static DataTable Tipar(GalvefenTablaDto dto)
        {
            var tabla = new DataTable("Tabla");
            if (dto == null || dto.Columnas == null)
            {
                return tabla;
            }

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
                    DataRow registro = tabla.NewRow();
                    // A row shorter than the column list leaves its remaining cells at their
                    // default. Values beyond the last column are ignored.
                    for (int i = 0; i < tipos.Length && i < fila.Count; i++)
                    {
                        // A null from Convertir is stored as DBNull.Value, the DataTable marker
                        // for an empty cell.
                        registro[i] = Convertir(fila[i], tipos[i]) ?? (object)DBNull.Value;
                    }

                    tabla.Rows.Add(registro);
                }
            }

            // Marks every added row as Unchanged, so later edits to the table register as changes
            // against the data from the server.
            tabla.AcceptChanges();
            return tabla;
        }

        private static object Convertir(object v, Type t)
        {
            if (v == null)
            {
                return null;
            }

            string texto;
            // Deserializing List<object> with System.Text.Json yields JsonElement cells; any other
            // object is read through Convert.ToString.
            if (v is System.Text.Json.JsonElement je)
            {
                if (je.ValueKind == System.Text.Json.JsonValueKind.Null
                    || je.ValueKind == System.Text.Json.JsonValueKind.Undefined)
                {
                    return null;
                }

                if (t == typeof(bool))
                {
                    // For a JsonElement, only a JSON true gives true. A string "true" or a number
                    // 1 returns false here, before the textual rule further down is reached.
                    return je.ValueKind == System.Text.Json.JsonValueKind.True;
                }

                // String elements yield their unquoted value. Numbers and other kinds yield their
                // raw JSON text, so 12.50 becomes "12.50".
                texto = je.ValueKind == System.Text.Json.JsonValueKind.String
                    ? je.GetString()
                    : je.GetRawText();
            }
            else
            {
                texto = Convert.ToString(v, CultureInfo.InvariantCulture);
            }

            if (t == typeof(string))
            {
                return texto;
            }

            if (t == typeof(decimal))
            {
                // NumberStyles.Float accepts a decimal point and an exponent, for example "1e2"
                // parses to 100.
                return decimal.Parse(texto, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            if (t == typeof(int))
            {
                // Parsing through decimal accepts "3.0" or "1e2". The cast drops any fraction, so
                // "2.9" becomes 2, and it throws OverflowException outside the int range.
                return (int)decimal.Parse(texto, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            if (t == typeof(DateTime))
            {
                // RoundtripKind keeps a trailing Z as DateTimeKind.Utc and converts an explicit
                // offset to local time. Text without an offset stays Unspecified.
                return DateTime.Parse(texto, CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind);
            }

            if (t == typeof(bool))
            {
                // Applies only to values that are not JsonElements. Convert.ToString(true) gives
                // "True", which matches here because the comparison ignores case.
                return texto == "1"
                    || string.Equals(texto, "true", StringComparison.OrdinalIgnoreCase);
            }

            return texto;
        }
    }
}
