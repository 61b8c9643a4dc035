/*
 * Connects the desktop client to two backend APIs over HTTP. StockVerificacion turns a DataTable
 * of article and warehouse rows into a StockVerificacionInputDto. It sends that DTO through
 * ServiceLocator.StockVerificacion and rebuilds the results as a fixed four-column table.
 * StockVerificacionApiClient is an IStockVerificacionService that posts the DTO as JSON and reads
 * back a list. StorageApiClient uploads, downloads, describes, lists and deletes stored files:
 * uploads and file downloads go through NuevaPeticion and the shared long-timeout client, while
 * byte downloads, metadata, listing and deletion use the injected HttpClient. Each async storage
 * call has a blocking wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

using System.Net;
using System.Net.Http.Headers;
using System.IO;


namespace Entidades.Client
{
    /// <summary>
    /// Cliente de la API de stock verificacion. El form
    /// FrmTablaStockVerificacion usa este cliente para verificar stock del
    /// detalle de la factura con datos server-side en lugar del cruce 100%
    /// cliente previo.
    /// </summary>
    public class StockVerificacion
    {
        /// <summary>
        /// Verifica stock de un set de items contra el server. Devuelve
        /// DataTable con columnas: codarticulo, codalmacen, stockactual,
        /// stockcomprometido — directamente consumible por el grid del form.
        /// </summary>
        public async Task<DataTable> VerificarAsync(int codempresa, DataTable items)
        {
            // The output schema is built before any early return, so callers get the same four
            // columns even when there is nothing to verify.
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("stockactual", typeof(decimal));
            dt.Columns.AddDedup("stockcomprometido", typeof(decimal));

            // Null or zero-row input returns the empty table without calling the service.
            if (items == null || items.Rows.Count == 0) return dt;

            var input = new StockVerificacionInputDto
            {
                codempresa = codempresa,
                items = new List<StockVerificacionItemDto>(items.Rows.Count),
            };
            foreach (DataRow row in items.Rows)
            {
                // Columns are looked up by name first and fall back to position, so a table
                // without a codarticulo column is read from its first column and codalmacen from
                // its second.
                var cod = items.Columns.Contains("codarticulo")
                    ? (row["codarticulo"]?.ToString() ?? "")
                    : (row[0]?.ToString() ?? "");
                var codalm = items.Columns.Contains("codalmacen")
                    ? (row["codalmacen"]?.ToString() ?? "")
                    : (row[1]?.ToString() ?? "");
                // Rows with a blank article or warehouse are dropped, and kept values are trimmed,
                // so " A1 " is sent as "A1".
                if (string.IsNullOrWhiteSpace(cod) || string.IsNullOrWhiteSpace(codalm))
                    continue;
                input.items.Add(new StockVerificacionItemDto
                {
                    codarticulo = cod.Trim(),
                    codalmacen = codalm.Trim(),
                });
            }

            // If every row was dropped, the service is not called and the empty table is returned.
            if (input.items.Count == 0) return dt;

            // Results are appended in the order the service returns them, with null codes stored
            // as empty strings.
            var resultados = await ServiceLocator.StockVerificacion.Verificar(input).ConfigureAwait(false);
            foreach (var r in resultados)
            {
                dt.Rows.Add(r.codarticulo ?? "", r.codalmacen ?? "", r.stockactual, r.stockcomprometido);
            }
            // AcceptChanges marks the added rows Unchanged, so the returned table carries no
            // pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Variante síncrona de <see cref="VerificarAsync"/>: mismo DataTable
        /// de salida, esperando el resultado del servicio en el hilo llamante.
        /// </summary>
        public DataTable Verificar(int codempresa, DataTable items)
        {
            // Repeats VerificarAsync step for step and differs only in blocking on the service
            // task, so any change to the row mapping must be made in both methods.
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("stockactual", typeof(decimal));
            dt.Columns.AddDedup("stockcomprometido", typeof(decimal));

            if (items == null || items.Rows.Count == 0) return dt;

            var input = new StockVerificacionInputDto
            {
                codempresa = codempresa,
                items = new List<StockVerificacionItemDto>(items.Rows.Count),
            };
            foreach (DataRow row in items.Rows)
            {
                var cod = items.Columns.Contains("codarticulo")
                    ? (row["codarticulo"]?.ToString() ?? "")
                    : (row[0]?.ToString() ?? "");
                var codalm = items.Columns.Contains("codalmacen")
                    ? (row["codalmacen"]?.ToString() ?? "")
                    : (row[1]?.ToString() ?? "");
                if (string.IsNullOrWhiteSpace(cod) || string.IsNullOrWhiteSpace(codalm))
                    continue;
                input.items.Add(new StockVerificacionItemDto
                {
                    codarticulo = cod.Trim(),
                    codalmacen = codalm.Trim(),
                });
            }

            if (input.items.Count == 0) return dt;

            // GetAwaiter().GetResult() blocks the calling thread and rethrows the service's own
            // exception rather than an AggregateException.
            var resultados = ServiceLocator.StockVerificacion.Verificar(input).GetAwaiter().GetResult();
            foreach (var r in resultados)
            {
                dt.Rows.Add(r.codarticulo ?? "", r.codalmacen ?? "", r.stockactual, r.stockcomprometido);
            }
            dt.AcceptChanges();
            return dt;
        }
    }

    /// <summary>
    /// IStockVerificacionService implementado sobre HTTP via HttpFactory.
    /// </summary>
    public class StockVerificacionApiClient : IStockVerificacionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the shared HttpFactory.Instance client.
        /// </summary>
        public StockVerificacionApiClient() : this(HttpFactory.Instance) { }
        public StockVerificacionApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<StockVerificacionResultDto>> Verificar(StockVerificacionInputDto input)
        {
            // The route is relative, so it resolves only against a client that has a BaseAddress
            // set.
            using var resp = await _http.PostAsJsonAsync("api/stock-verificacion/verificar", input).ConfigureAwait(false);
            // Any non-2xx status throws HttpRequestException here, before the body is read.
            resp.EnsureSuccessStatusCode();
            // A null JSON body becomes an empty list, so callers can enumerate the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<StockVerificacionResultDto>>().ConfigureAwait(false)
                   ?? new List<StockVerificacionResultDto>();
        }
    }

    /// <summary>
    /// Cliente desktop del Servicio de Archivos. Sube/descarga binarios vía la
    /// API. Devuelve/consume el fileId (GUID) que el desktop guarda en la
    /// columna numérica heredada (codigoArchivoAdj / codArchivo), sin tocar el esquema.
    /// JWT igual que el resto de clientes (HttpFactory.Instance), salvo que aquí
    /// se usa multipart y stream — por eso hay un HttpClient propio con la
    /// autorización tomada de HttpFactory.CurrentJwt.
    /// </summary>
    public class StorageApiClient
    {
        // Cliente para subidas/descargas grandes: sin los 60 s del HttpFactory
        // (un adjunto de hasta varios MB en red lenta no cabría en ese timeout).
        private static readonly HttpClient _largo = CrearClienteLargo();
        /// <summary>
        /// Case-insensitive property matching lets differently cased JSON names bind to the DTO
        /// properties in every storage read that passes these options.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private static HttpClient CrearClienteLargo()
        {
            // This client has no base address and no Authorization header. NuevaPeticion supplies
            // both for each request.
            return new HttpClient(new HttpClientHandler())
            {
                Timeout = TimeSpan.FromMinutes(10),
                DefaultRequestHeaders = { Accept = { new MediaTypeWithQualityHeaderValue("application/json") } },
            };
        }

        private readonly HttpClient _http;

        public StorageApiClient() : this(HttpFactory.Instance) { }
        public StorageApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>Construye la petición con JWT + X-Correlation-Id + X-Idempotency-Key (spec 3.1, 3.10, 3.11).</summary>
        private static HttpRequestMessage NuevaPeticion(HttpMethod metodo, string relativa, string? idempotencyKey = null)
        {
            // The absolute URI is built from HttpFactory.BaseUrl because _largo has no
            // BaseAddress. Under standard Uri rules, a base without a trailing slash loses its
            // last segment, so a base ending in "/v1" would resolve "api/..." beside v1 rather
            // than under it.
            var baseUri = new Uri(HttpFactory.BaseUrl);
            var req = new HttpRequestMessage(metodo, new Uri(baseUri, relativa));
            // The token is read on every request, so a token changed after startup is picked up.
            // An empty token means no Authorization header is sent.
            var jwt = HttpFactory.CurrentJwt;
            if (!string.IsNullOrEmpty(jwt))
            {
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", jwt);
            }
            // Each request gets a new correlation id in "N" format, which is 32 hex digits with no
            // hyphens.
            req.Headers.TryAddWithoutValidation(ApiLoggingHandler.CorrelationHeader, Guid.NewGuid().ToString("N"));
            // Write verbs must carry an idempotency key, and the method throws before anything is
            // sent if it is blank. GET requests need none.
            if (metodo == HttpMethod.Post || metodo == HttpMethod.Put || metodo.Method == "PATCH" || metodo == HttpMethod.Delete)
            {
                if (string.IsNullOrWhiteSpace(idempotencyKey))
                {
                    throw new InvalidOperationException("La operacion de escritura requiere X-Idempotency-Key.");
                }
                req.Headers.TryAddWithoutValidation("X-Idempotency-Key", idempotencyKey);
            }
            return req;
        }

        /// <summary>Sube un stream y devuelve la referencia (StorageRef) con el fileId a persistir como hot-link. IdempotencyKey opcional (spec 3.12): seguro reintentar tras corte.</summary>
        public async Task<StorageRefDto?> SubirArchivoAsync(Stream contenido, string nombre, string contentType, string categoria, string? origenTipo = null, string? origenId = null, string? idempotencyKey = null)
        {
            if (contenido == null) throw new ArgumentNullException(nameof(contenido));
            // A fresh GUID is generated when no key is given, so a retry is recognised as the same
            // upload only if the caller passes the same key both times.
            if (string.IsNullOrWhiteSpace(idempotencyKey))
            {
                idempotencyKey = Guid.NewGuid().ToString("D");
            }

            // El backend espera `archivo` (multipart) + `categoria`/`origenTipo`/`origenId` por query.
            var query = $"api/storage/upload?categoria={Uri.EscapeDataString(string.IsNullOrWhiteSpace(categoria) ? "otro" : categoria)}";
            if (!string.IsNullOrWhiteSpace(origenTipo)) query += $"&origenTipo={Uri.EscapeDataString(origenTipo)}";
            if (!string.IsNullOrWhiteSpace(origenId)) query += $"&origenId={Uri.EscapeDataString(origenId)}";

            using var content = new MultipartFormDataContent();
            // The caller's stream is read from its current position. Disposing content at the end
            // of the method also disposes streamContent and, with it, that stream.
            var streamContent = new StreamContent(contenido);
            streamContent.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrWhiteSpace(contentType) ? "application/octet-stream" : contentType);
            // The multipart field is always named "archivo", and a blank file name also falls back
            // to "archivo".
            content.Add(streamContent, "archivo", string.IsNullOrWhiteSpace(nombre) ? "archivo" : nombre);

            using var req = NuevaPeticion(HttpMethod.Post, query, idempotencyKey);
            req.Content = content;
            // ResponseHeadersRead returns as soon as the headers arrive. The status check and body
            // read happen afterwards within the 10-minute client timeout.
            using var resp = await _largo.SendAsync(req, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body may deserialize to null, which is passed back as a null StorageRefDto.
            return await resp.Content.ReadFromJsonAsync<StorageRefDto>(Json).ConfigureAwait(false);
        }

        /// <summary>Descarga el archivo a disco (streaming). Consume al hacer doble click en un adjunto.</summary>
        public async Task DescargarAArchivoAsync(string fileId, string rutaDestino)
        {
            // A GET needs no idempotency key. The fileId is escaped as a single path segment.
            using var req = NuevaPeticion(HttpMethod.Get, $"api/storage/{Uri.EscapeDataString(fileId)}");
            using var resp = await _largo.SendAsync(req, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            using var src = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false);
            // FileMode.Create overwrites any existing file at rutaDestino. FileShare.None keeps
            // other processes out of it while the response body is copied with an 81920-byte
            // buffer.
            using var dst = new FileStream(rutaDestino, FileMode.Create, FileAccess.Write, FileShare.None, 81920, useAsync: true);
            await src.CopyToAsync(dst).ConfigureAwait(false);
        }

        public async Task<byte[]?> DescargarBytesAsync(string fileId)
        {
            using var resp = await _http.GetAsync($"api/storage/{Uri.EscapeDataString(fileId)}").ConfigureAwait(false);
            // Both 404 and 400 are reported as a missing file (null), while any other failure
            // status throws.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        /// <summary>Metadatos (nombre, tamaño, contentType, versión vigente) sin transferir el binario — el preview los muestra antes de abrir/descargar.</summary>
        public async Task<StorageRefDto?> InfoAsync(string fileId)
        {
            // Fetches only the /info metadata route and uses the same not-found mapping as
            // DescargarBytesAsync: 404 or 400 gives null.
            using var resp = await _http.GetAsync($"api/storage/{Uri.EscapeDataString(fileId)}/info").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<StorageRefDto>(Json).ConfigureAwait(false);
        }

        /// <summary>Hot-links adjuntos a un origen (tipo + id) — la fuente autoritativa, sin depender de parsear el texto libre.</summary>
        public async Task<List<StorageRefDto>> ListarPorOrigenAsync(string origenTipo, string origenId)
        {
            // Null origin values are sent as empty query parameters instead of being omitted.
            var query = $"api/storage/by-origen?tipo={Uri.EscapeDataString(origenTipo ?? "")}&id={Uri.EscapeDataString(origenId ?? "")}";
            using var resp = await _http.GetAsync(query).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<StorageRefDto>>(Json).ConfigureAwait(false) ?? new List<StorageRefDto>();
        }

        public async Task<bool> EliminarAsync(string fileId, string? idempotencyKey = null)
        {
            // As with uploads, a key is generated when absent, so only caller-supplied keys make
            // repeated deletes share one key.
            if (string.IsNullOrWhiteSpace(idempotencyKey))
            {
                idempotencyKey = Guid.NewGuid().ToString("D");
            }
            // The DELETE goes through the injected client with a relative route, and its
            // idempotency header is added here directly.
            using var req = new HttpRequestMessage(HttpMethod.Delete, $"api/storage/{Uri.EscapeDataString(fileId)}");
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", idempotencyKey);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            // A 404 is reported as false (nothing deleted), success as true, and any other error
            // status throws.
            if (resp.StatusCode == HttpStatusCode.NotFound) return false;
            resp.EnsureSuccessStatusCode();
            return true;
        }

        // ---- envoltorios síncronos con .GetAwaiter().GetResult() (nunca .Result inline) ----
        public StorageRefDto? SubirArchivo(Stream contenido, string nombre, string contentType, string categoria, string? origenTipo = null, string? origenId = null, string? idempotencyKey = null)
            => SubirArchivoAsync(contenido, nombre, contentType, categoria, origenTipo, origenId, idempotencyKey).GetAwaiter().GetResult();

        public void DescargarAArchivo(string fileId, string rutaDestino)
            => DescargarAArchivoAsync(fileId, rutaDestino).GetAwaiter().GetResult();

        /// <summary>
        /// Passes through the async method's null for a 404 or 400 response, so callers must handle
        /// a missing file.
        /// </summary>
        public byte[]? DescargarBytes(string fileId)
            => DescargarBytesAsync(fileId).GetAwaiter().GetResult();

        public StorageRefDto? Info(string fileId)
            => InfoAsync(fileId).GetAwaiter().GetResult();

        public List<StorageRefDto> ListarPorOrigen(string origenTipo, string origenId)
            => ListarPorOrigenAsync(origenTipo, origenId).GetAwaiter().GetResult();

        /// <summary>
        /// Returns false when the file was not found. Other failures surface as the
        /// HttpRequestException thrown by EliminarAsync.
        /// </summary>
        public bool Eliminar(string fileId, string? idempotencyKey = null)
            => EliminarAsync(fileId, idempotencyKey).GetAwaiter().GetResult();
    }
}
