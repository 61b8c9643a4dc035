/*
 * Wraps the grupo-empresarial REST endpoints over one HttpClient: configuration, chat context,
 * company sheet and two master listings are read with GET, and a save is sent with POST carrying
 * an idempotency key. Listings arrive as GalvefenTablaDto (column names plus rows of JSON cells)
 * and ToDataTable turns them into a DataTable, unwrapping each cell through Unwrap. A column named
 * "logo" in any letter case is typed byte[] and its cells are decoded from base64. GuardarAsync
 * and LimpiarGuardarPendiente share the pending key and payload fields, and every read or write of
 * them happens under _guardarGate.
 */
namespace Entidades.Client
{
    using System;
    using System.Data;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using System.Threading.Tasks;
    using Entidades.Contracts.Dtos;

    public sealed class GrupoEmpresarialApiClient
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Lock object for _guardarKey and _guardarPayload, which concurrent GuardarAsync calls on
        /// the same client can touch together.
        /// </summary>
        private readonly object _guardarGate = new object();
        /// <summary>
        /// Key handed to the last save that has not yet received an HTTP response; null once that
        /// save is cleared.
        /// </summary>
        private string _guardarKey;
        /// <summary>
        /// Serialized input (with its key blanked) that _guardarKey belongs to; a save is matched
        /// to the pending key by ordinal string equality on this text.
        /// </summary>
        private string _guardarPayload;

        public GrupoEmpresarialApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public GrupoEmpresarialApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<GrupoEmpresarialConfiguracionDto> ConfiguracionAsync(int codempresa)
        {
            using var response = await _http
                .GetAsync($"api/grupo-empresarial/configuracion?codempresa={codempresa}")
                .ConfigureAwait(false);
            // Any non-2xx status throws HttpRequestException here, so callers get no DTO for
            // failed requests.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<GrupoEmpresarialConfiguracionDto>().ConfigureAwait(false);
        }

        public async Task<GrupoEmpresarialChatContextDto> ChatContextoAsync(int codempresa)
        {
            using var response = await _http
                .GetAsync($"api/grupo-empresarial/chat-contexto?codempresa={codempresa}")
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<GrupoEmpresarialChatContextDto>().ConfigureAwait(false);
        }

        public async Task<GrupoEmpresarialGuardarResultDto> GuardarAsync(GrupoEmpresarialGuardarInputDto input)
        {
            // The key is blanked before serializing so that the comparison covers only the data
            // fields; a caller reusing the same input object would otherwise carry the previous
            // key (set below) and never match.
            input.IdempotencyKey = string.Empty;
            var payload = JsonSerializer.Serialize(input);
            string idempotencyKey;
            lock (_guardarGate)
            {
                // A fresh key is made when none is pending or the data changed. A call whose
                // SendAsync threw never reaches the cleanup, so retrying with identical data sends
                // the same key again, e.g. a timed-out save with key K is resent as K.
                if (string.IsNullOrWhiteSpace(_guardarKey)
                    || !string.Equals(_guardarPayload, payload, StringComparison.Ordinal))
                {
                    _guardarKey = IdempotencyKeyHelper.NewKey();
                    _guardarPayload = payload;
                }
                idempotencyKey = _guardarKey;
            }

            using var request = new HttpRequestMessage(HttpMethod.Post, "api/grupo-empresarial/guardar");
            // The key is set on the body and on the request; only the serialized text computed
            // above was compared.
            input.IdempotencyKey = idempotencyKey;
            request.Content = JsonContent.Create(input);
            IdempotencyKeyHelper.ApplyExact(request, idempotencyKey);
            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            // For an error status the body is read as a result DTO; if that yields null, a failure
            // result is built whose Code carries the status, e.g. 409 gives "HTTP_409".
            if (!response.IsSuccessStatusCode)
            {
                var err = await response.Content.ReadFromJsonAsync<GrupoEmpresarialGuardarResultDto>().ConfigureAwait(false);
                LimpiarGuardarPendiente(payload);
                return err ?? new GrupoEmpresarialGuardarResultDto
                {
                    Success = false,
                    Code = "HTTP_" + ((int)response.StatusCode),
                    Error = "No se pudo guardar el grupo empresarial.",
                };
            }

            var result = await response.Content.ReadFromJsonAsync<GrupoEmpresarialGuardarResultDto>().ConfigureAwait(false);
            LimpiarGuardarPendiente(payload);
            return result;
        }

        private void LimpiarGuardarPendiente(string payload)
        {
            // The pending key is cleared only if it still belongs to this payload; if another call
            // with different data replaced it meanwhile, that newer key stays pending.
            lock (_guardarGate)
            {
                if (!string.Equals(_guardarPayload, payload, StringComparison.Ordinal))
                {
                    return;
                }

                _guardarKey = null;
                _guardarPayload = null;
            }
        }

        public async Task<DataTable> ObtenerMaestroAsync(int codempresa)
        {
            using var response = await _http
                .GetAsync($"api/grupo-empresarial/maestro?codempresa={codempresa}")
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var dto = await response.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            return ToDataTable(dto);
        }

        public async Task<DataTable> ObtenerMaestroListadoAsync(int codempresa)
        {
            using var response = await _http
                .GetAsync($"api/grupo-empresarial/maestro-listado?codempresa={codempresa}")
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var dto = await response.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            return ToDataTable(dto);
        }

        public async Task<EmpresaFichaDto> ObtenerFichaAsync(int codempresa, int codempresaFicha)
        {
            using var response = await _http
                .GetAsync($"api/grupo-empresarial/ficha?codempresa={codempresa}&codempresaFicha={codempresaFicha}")
                .ConfigureAwait(false);
            // A 404 is turned into a null result rather than an exception; other failures still
            // throw below.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<EmpresaFichaDto>().ConfigureAwait(false);
        }

        private static DataTable ToDataTable(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null)
            {
                return dt;
            }

            foreach (var col in dto.Columnas)
            {
                // Only columns named "logo" get byte[]; every other column stays object so
                // numbers, booleans and text keep their unwrapped type.
                var tipo = EsColumnaBinaria(col) ? typeof(byte[]) : typeof(object);
                dt.Columns.Add(col, tipo);
            }

            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                // The loop stops at the shorter of the row and the column list: extra cells are
                // dropped and missing ones stay DBNull.
                for (var i = 0; i < dt.Columns.Count && i < row.Count; i++)
                {
                    dr[i] = Unwrap(row[i], EsColumnaBinaria(dt.Columns[i].ColumnName)) ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }

            // Marks the loaded rows as Unchanged so the table starts with no pending edits.
            dt.AcceptChanges();
            return dt;
        }

        private static bool EsColumnaBinaria(string name)
        {
            return string.Equals(name, "logo", StringComparison.OrdinalIgnoreCase);
        }

        private static object Unwrap(object value, bool esBinario)
        {
            // Binary columns skip the JsonElement handling below and go through UnwrapBinario
            // instead.
            if (esBinario)
            {
                return UnwrapBinario(value);
            }

            if (!(value is JsonElement el))
            {
                return value;
            }

            switch (el.ValueKind)
            {
                case JsonValueKind.String:
                    return el.GetString();
                // Integers become long first, e.g. 42 gives 42L, while 3.5 fails TryGetInt64 and
                // gives a double; a number that fits neither comes back as its raw text.
                case JsonValueKind.Number:
                    if (el.TryGetInt64(out var l))
                    {
                        return l;
                    }
                    if (el.TryGetDouble(out var d))
                    {
                        return d;
                    }
                    return el.GetRawText();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                    return null;
                // Arrays and objects come back as their raw JSON text.
                default:
                    return el.GetRawText();
            }
        }

        /// <summary>
        /// Yields a byte array or null and never throws: a byte[] passes through, JSON or plain
        /// strings are base64-decoded, and null, blank, undecodable or other values give null.
        /// </summary>
        private static object UnwrapBinario(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is byte[] bytes)
            {
                return bytes;
            }

            if (value is JsonElement el)
            {
                if (el.ValueKind == JsonValueKind.Null || el.ValueKind == JsonValueKind.Undefined)
                {
                    return null;
                }

                if (el.ValueKind == JsonValueKind.String && el.TryGetBytesFromBase64(out var fromBase64))
                {
                    return fromBase64;
                }

                return null;
            }

            if (value is string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }

                try
                {
                    // Invalid base64 raises FormatException, which is caught so a bad logo becomes
                    // null instead of failing the whole table.
                    return Convert.FromBase64String(text);
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            return null;
        }
    }
}
