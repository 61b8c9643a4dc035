/*
 * Fetches document catalogs (articles, masters, or articles by code) from the server with GET
 * requests, and maps each response to a RespuestaCatalogoDocumentos: 304 reuses the local cache,
 * 404 marks the route unavailable, and other failures throw. Every request goes through
 * ObtenerAsync, which sends the previous ETag as If-None-Match, applies a time limit and records
 * static telemetry counters. When a caller sees RutaNoDisponible, it can rebuild the articles
 * catalog in the same DTO shape with CargarArticulosRutaAnteriorAsync, which merges three older
 * queries. The remaining types carry a stored catalog version and the event raised when it
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Result of one catalog request; setters are internal, so only this assembly fills it, and
    /// callers check NoModificado and RutaNoDisponible before reading Datos, which stays null in
    /// both cases.
    /// </summary>
    public sealed class RespuestaCatalogoDocumentos<T> where T : class
    {
        /// <summary>true = 304 Not Modified: el catalogo no cambio, se conserva la cache local.</summary>
        public bool NoModificado { get; internal set; }
        /// <summary>true = el servidor aun no despliega los endpoints nuevos (404): usar ruta anterior.</summary>
        public bool RutaNoDisponible { get; internal set; }
        public T Datos { get; internal set; }
        public string ETag { get; internal set; }
        public string OrigenServidor { get; internal set; }
        /// <summary>
        /// Taken from the Content-Length header on full responses only, and 0 when the server sends
        /// no length.
        /// </summary>
        public long Bytes { get; internal set; }
        /// <summary>
        /// Milliseconds from the start of ObtenerAsync until the result is built, for every outcome
        /// that returns rather than throws.
        /// </summary>
        public double HttpMs { get; internal set; }
    }

    /// <summary>
    /// Telemetria ligera del cliente para medir ahorro (peticiones, 304, bytes, tiempos).
    /// In-memory y segura ante concurrencia; no afecta el comportamiento.
    /// </summary>
    public static class CatalogosDocumentosTelemetria
    {
        /// <summary>
        /// Process-wide counters, changed only through Interlocked so concurrent requests never
        /// lose an increment; they never reset.
        /// </summary>
        private static long _peticiones, _noModificado, _completas, _parciales, _rutaVieja;
        public static long Peticiones => System.Threading.Interlocked.Read(ref _peticiones);
        public static long RespuestasNoModificado => System.Threading.Interlocked.Read(ref _noModificado);
        public static long RespuestasCompletas => System.Threading.Interlocked.Read(ref _completas);
        public static long PeticionesParciales => System.Threading.Interlocked.Read(ref _parciales);
        public static long CargasPorRutaVieja => System.Threading.Interlocked.Read(ref _rutaVieja);
        internal static void Peticion() => System.Threading.Interlocked.Increment(ref _peticiones);
        internal static void NoModificado() => System.Threading.Interlocked.Increment(ref _noModificado);
        internal static void Completa() => System.Threading.Interlocked.Increment(ref _completas);
        internal static void Parcial() => System.Threading.Interlocked.Increment(ref _parciales);
        internal static void RutaVieja() => System.Threading.Interlocked.Increment(ref _rutaVieja);
        /// <summary>Punto opcional para conectar la telemetria con la pantalla de Cache (sin acoplar).</summary>
        public static Action<string, string> TrazaExterna { get; set; }

        /// <summary>
        /// Traza de proceso de catalogos documentales para diagnosticar si la carga se queda en
        /// una URL, en la timeline del API o en el cliente. No reemplaza el Output Window.
        /// </summary>
        public static void Traza(string evento, string detalle)
        {
            // Errors from Trace listeners or the external handler are swallowed, so diagnostics
            // can never break a catalog load.
            try
            {
                Trace.WriteLine("[CatalogosDocumentos] " + evento + " " + detalle);
                TrazaExterna?.Invoke(evento, detalle ?? "");
            }
            catch { }
        }
    }

    /// <summary>
    /// Holds one HttpClient for its lifetime; the routes are relative, so the client needs a
    /// BaseAddress for requests to resolve.
    /// </summary>
    public sealed class CatalogosDocumentosApiClient
    {
        public const string RutaMaestros = "api/catalogos-documentos/maestros";
        public const string RutaArticulos = "api/catalogos-documentos/articulos";
        public const string RutaArticulosPorCodigos = "api/catalogos-documentos/articulos/por-codigos";
        /// <summary>
        /// Static and settable, so a change applies to every instance and to each later request.
        /// </summary>
        public static TimeSpan TiempoMaximoPorDefecto { get; set; } = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Shorter limit for by-code lookups; since ObtenerAsync also applies
        /// TiempoMaximoPorDefecto, whichever limit is shorter wins.
        /// </summary>
        public static TimeSpan TiempoMaximoParcial { get; set; } = TimeSpan.FromSeconds(8);

        /// <summary>
        /// Response header whose first value is copied into OrigenServidor.
        /// </summary>
        public const string CabeceraOrigen = "X-Bradaren-Cache";

        private readonly HttpClient _http;

        public CatalogosDocumentosApiClient() : this(HttpFactory.LongInstance) { }
        public CatalogosDocumentosApiClient(HttpClient http)
        {
            // A null client fails here instead of at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<RespuestaCatalogoDocumentos<CatalogoArticulosDto>> ObtenerArticulosAsync(
            int codempresa, string etagPrevio, CancellationToken ct)
        {
            // The ETag from the previous response lets the server answer 304 when the catalog is
            // unchanged.
            return ObtenerAsync<CatalogoArticulosDto>("api/catalogos-documentos/articulos?codempresa="
                + codempresa, etagPrevio, ct);
        }

        public Task<RespuestaCatalogoDocumentos<CatalogoMaestrosDto>> ObtenerMaestrosAsync(
            int codempresa, string etagPrevio, CancellationToken ct)
        {
            return ObtenerAsync<CatalogoMaestrosDto>("api/catalogos-documentos/maestros?codempresa="
                + codempresa, etagPrevio, ct);
        }

        /// <summary>
        /// Articulos puntuales para facturacion/POS (hasta 100 codigos distintos por peticion),
        /// sin descargar el catalogo completo.
        /// </summary>
        public async Task<RespuestaCatalogoDocumentos<CatalogoArticulosDto>> ObtenerArticulosPorCodigosAsync(
            int codempresa, IEnumerable<string> codigos, CancellationToken ct)
        {
            // Blank codes are dropped, codes are trimmed and deduplicated ignoring case, and only
            // the first 100 are kept; for example " a1", "A1" and "b2" become "a1" and "b2".
            List<string> unicos = (codigos ?? Enumerable.Empty<string>())
                .Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase).Take(100).ToList();
            // With nothing to ask for, no request is sent; an empty catalog is returned and no
            // counter changes.
            if (unicos.Count == 0)
                return new RespuestaCatalogoDocumentos<CatalogoArticulosDto> { Datos = new CatalogoArticulosDto() };

            var url = new System.Text.StringBuilder(RutaArticulosPorCodigos)
                .Append("?codempresa=").Append(codempresa);
            // Each code becomes a repeated codigos query parameter, escaped so that characters
            // such as '&' or spaces cannot break the URL.
            foreach (string c in unicos) url.Append("&codigos=").Append(Uri.EscapeDataString(c));
            // Counted on top of the Peticion counter that ObtenerAsync adds.
            CatalogosDocumentosTelemetria.Parcial();
            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // Cancels after 8 seconds by default, or earlier if the caller's token fires; the
                // await inside the using keeps the source alive until the response is read.
                cts.CancelAfter(TiempoMaximoParcial);
                return await ObtenerAsync<CatalogoArticulosDto>(url.ToString(), null, cts.Token)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Shared GET path for all catalog requests; no ETag is sent for by-code lookups, so they
        /// always return full data or 404.
        /// </summary>
        private async Task<RespuestaCatalogoDocumentos<T>> ObtenerAsync<T>(
            string url, string etagPrevio, CancellationToken ct) where T : class
        {
            CatalogosDocumentosTelemetria.Peticion();
            System.Diagnostics.Stopwatch reloj = System.Diagnostics.Stopwatch.StartNew();
            using (CancellationTokenSource cancelacionBoundary = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // Linked source: the request stops at the caller's cancellation or at the time
                // limit, whichever comes first.
                cancelacionBoundary.CancelAfter(TiempoMaximoPorDefecto);
                using (var req = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    // An ETag that fails to parse is ignored, and the request is sent
                    // unconditionally.
                    if (!string.IsNullOrWhiteSpace(etagPrevio)
                        && EntityTagHeaderValue.TryParse(etagPrevio, out EntityTagHeaderValue et))
                        req.Headers.IfNoneMatch.Add(et);

                    // ResponseContentRead buffers the whole body before returning, so the time
                    // limit also covers the download.
                    using (HttpResponseMessage resp = await _http.SendAsync(
                        req, HttpCompletionOption.ResponseContentRead, cancelacionBoundary.Token).ConfigureAwait(false))
                    {
                        // ETag and origin are captured before the status checks, so both outcomes,
                        // 304 and 404, carry them too.
                        var r = new RespuestaCatalogoDocumentos<T>
                        {
                            ETag = resp.Headers.ETag?.ToString(),
                            OrigenServidor = resp.Headers.TryGetValues(CabeceraOrigen, out var og) ? og.FirstOrDefault() : null
                        };
                        if (resp.StatusCode == System.Net.HttpStatusCode.NotModified)
                        {
                            CatalogosDocumentosTelemetria.NoModificado();
                            // Some servers omit the ETag on 304; the previous one is kept, so the
                            // caller's stored version stays valid.
                            if (string.IsNullOrEmpty(r.ETag)) r.ETag = etagPrevio;
                            r.NoModificado = true;
                            r.HttpMs = reloj.Elapsed.TotalMilliseconds;
                            return r;
                        }
                        // 404 is read as "endpoint not deployed" and does not throw; the caller
                        // decides whether to fall back to CargarArticulosRutaAnteriorAsync.
                        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            r.RutaNoDisponible = true;
                            r.HttpMs = reloj.Elapsed.TotalMilliseconds;
                            return r;
                        }
                        // Any other non-success status throws HttpRequestException with the
                        // numeric status and the detail read from the body.
                        if (!resp.IsSuccessStatusCode)
                        {
                            string detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
                            throw new HttpRequestException("No se pudo cargar el catalogo (HTTP " + (int)resp.StatusCode + "). " + detalle);
                        }
                        r.Bytes = resp.Content.Headers.ContentLength ?? 0;
                        // A body that deserializes to null (literal JSON null) is treated as a
                        // failure rather than as an empty catalog.
                        r.Datos = await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
                        if (r.Datos == null) throw new HttpRequestException("Respuesta de catalogo vacia.");
                        CatalogosDocumentosTelemetria.Completa();
                        r.HttpMs = reloj.Elapsed.TotalMilliseconds;
                        return r;
                    }
                }
            }
        }

        /// <summary>
        /// Fallback (despliegue por fases): si el servidor aun no expone los endpoints v2, se
        /// reconstruye el catalogo con las consultas v1 anteriores. Misma forma de DTO, de modo
        /// que el resto de la app no se entera del cambio de ruta.
        /// </summary>
        public static async Task<CatalogoArticulosDto> CargarArticulosRutaAnteriorAsync(int codempresa)
        {
            // Rebuilds the articles catalog from three older queries; the three tasks start before
            // the single await, so they run concurrently.
            CatalogosDocumentosTelemetria.RutaVieja();
            var tTabla = ServiceLocator.Articulo.ObtenerTodosTabla(codempresa);
            var tFactura = ServiceLocator.Articulo.ObtenerTodosFactura(codempresa);
            var tFrac = ServiceLocator.ArticuloFraccion.ObtenerTodos(codempresa);
            await Task.WhenAll(tTabla, tFactura, tFrac).ConfigureAwait(false);

            var c = new CatalogoArticulosDto();
            var porCodigo = new Dictionary<string, ArticuloCatalogoDto>(StringComparer.OrdinalIgnoreCase);
            // Table rows come first; a row with an empty code is skipped, and for repeated codes
            // the first row wins, compared ignoring case.
            foreach (var f in Filas(tTabla.Result))
            {
                var a = new ArticuloCatalogoDto
                {
                    codarticulo = Txt(f, "codarticulo"), nombre = Txt(f, "nombre"), modelo = Txt(f, "modelo"),
                    codgrupo = Txt(f, "codgrupo"), codmedida = Txt(f, "codmedida"), tipoarticulo = Txt(f, "tipoarticulo"),
                    fechaingreso = Fecha(f, "fechaingreso"), stockactual = DecN(f, "stockactual"),
                    precio1 = DecN(f, "precio1"), precio2 = DecN(f, "precio2"), costo1 = DecN(f, "costo1"),
                    costo2 = DecN(f, "costo2"), observacion = Txt(f, "observacion"),
                    codigobarra = Txt(f, "codigobarra"), stockmin = Dec(f, "stockmin"), stockmax = Dec(f, "stockmax"),
                    codimp = Txt(f, "codimp"), nropieza = Txt(f, "nropieza"), stockreposicion = Dec(f, "stockreposicion"),
                    codsubgrupo = Txt(f, "codsubgrupo"), codproveedor1 = Txt(f, "codproveedor1"),
                    codproveedor2 = Txt(f, "codproveedor2"), codmarca = Txt(f, "codmarca"),
                    estado = Txt(f, "estado"), categoria1 = Txt(f, "categoria1"), costopro1 = Dec(f, "costopro1"),
                    costopro2 = Dec(f, "costopro2"), rentabilidad1 = Dec(f, "rentabilidad1"),
                    rentabilidad2 = Dec(f, "rentabilidad2"), packstandard = Dec(f, "packstandard"),
                    media = Dec(f, "media"), catalogo1 = (int)Dec(f, "catalogo1"),
                    catalogo2 = (int)Dec(f, "catalogo2"), codICE = Txt(f, "codICE")
                };
                if (!string.IsNullOrEmpty(a.codarticulo) && !porCodigo.ContainsKey(a.codarticulo))
                {
                    porCodigo.Add(a.codarticulo, a);
                    c.Articulos.Add(a);
                }
            }
            // Invoice rows add codes missing from the table with fewer fields and estado "I", and
            // mark every article they touch with a group flag and description; if a code repeats,
            // the last row's description stays.
            foreach (var f in Filas(tFactura.Result))
            {
                string cod = Txt(f, "codarticulo");
                if (string.IsNullOrEmpty(cod)) continue;
                if (!porCodigo.TryGetValue(cod, out var a))
                {
                    a = new ArticuloCatalogoDto
                    {
                        codarticulo = cod, nombre = Txt(f, "nombre"), codgrupo = Txt(f, "codgrupo"),
                        codmedida = Txt(f, "codmedida"), tipoarticulo = Txt(f, "tipoarticulo"),
                        fechaingreso = Fecha(f, "fechaingreso"), stockactual = DecN(f, "stockactual"),
                        precio1 = DecN(f, "precio1"), precio2 = DecN(f, "precio2"),
                        costo1 = DecN(f, "costo1"), costo2 = DecN(f, "costo2"),
                        codigobarra = Txt(f, "codigobarra"), codimp = Txt(f, "codimp"), estado = "I"
                    };
                    porCodigo.Add(cod, a);
                    c.Articulos.Add(a);
                }
                a.descripciongrupo = Txt(f, "descripciongrupo");
                a.tienegrupo = true;
            }
            // Ordinal sort by code, so the output order does not depend on which source added an
            // article.
            c.Articulos.Sort((x, y) => string.CompareOrdinal(x.codarticulo, y.codarticulo));
            // A null fractions result yields no fractions instead of throwing; null rows, empty
            // codes and one fixed marker code are skipped.
            foreach (var f in (tFrac.Result ?? new List<ArticuloFraccionDto>()))
            {
                if (f == null || string.IsNullOrEmpty(f.codarticulo) || f.codarticulo == "#%%$^") continue;
                c.Fracciones.Add(new ArticuloFraccionCatalogoDto
                {
                    codarticulo = f.codarticulo, codmedida = f.codmedida, factor = DecDe(f.factor),
                    precio1 = DecDe(f.precio1), precio2 = DecDe(f.precio2), precio3 = DecDe(f.precio3),
                    precio4 = DecDe(f.precio4), precio5 = DecDe(f.precio5), precio6 = DecDe(f.precio6),
                    precio7 = DecDe(f.precio7), precio8 = DecDe(f.precio8), precio9 = DecDe(f.precio9),
                    precio10 = DecDe(f.precio10), costo = DecDe(f.costo)
                });
            }
            return c;
        }

        /// <summary>
        /// Lazily turns a column/row table into case-insensitive dictionaries; a null table, column
        /// list or row list yields nothing.
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> Filas(GalvefenTablaDto t)
        {
            if (t?.Columnas == null || t.Filas == null) yield break;
            foreach (var fila in t.Filas)
            {
                if (fila == null) continue;
                var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // Stops at the shorter of the column list and the row, so short rows just miss
                // keys; when a column name repeats, its first value is kept.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    if (!d.ContainsKey(t.Columnas[i])) d[t.Columnas[i]] = Valor(fila[i]);
                yield return d;
            }
        }

        /// <summary>
        /// Converts a deserialized JsonElement cell into plain CLR values that Txt, DecN and Fecha
        /// understand; values that are not JsonElement pass through unchanged.
        /// </summary>
        private static object Valor(object v)
        {
            if (!(v is JsonElement e)) return v;
            switch (e.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined: return null;
                case JsonValueKind.Number:
                    // Uses decimal when the number fits, otherwise double; for example 1E+30
                    // exceeds the decimal range and comes back as a double.
                    return e.TryGetDecimal(out decimal dec) ? (object)dec : e.GetDouble();
                // Booleans become 1m and 0m, so flag columns read as numbers through Dec.
                case JsonValueKind.True: return 1m;
                case JsonValueKind.False: return 0m;
                case JsonValueKind.String: return e.GetString();
                // Objects and arrays are kept as their raw JSON text.
                default: return e.GetRawText();
            }
        }

        /// <summary>
        /// Invariant conversion, so a decimal 1.5 becomes "1.5" whatever the machine's culture; a
        /// missing or null cell gives null.
        /// </summary>
        private static string Txt(Dictionary<string, object> f, string c)
            => f.TryGetValue(c, out var v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;

        /// <summary>
        /// Null for a missing cell, a null cell or an unconvertible value; never throws.
        /// </summary>
        private static decimal? DecN(Dictionary<string, object> f, string c)
        {
            if (!f.TryGetValue(c, out var v) || v == null) return null;
            if (v is decimal d) return d;
            // Invariant Number style accepts thousands separators: "1,234.5" gives 1234.5, while
            // "abc" gives null.
            if (v is string s)
                return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal p) ? (decimal?)p : null;
            try { return Convert.ToDecimal(v, CultureInfo.InvariantCulture); } catch { return null; }
        }

        /// <summary>
        /// Missing or invalid values become 0; callers that cast to int truncate, so 2.9 becomes 2.
        /// </summary>
        private static decimal Dec(Dictionary<string, object> f, string c) => DecN(f, c) ?? 0m;

        /// <summary>
        /// Text is parsed with invariant culture and RoundtripKind, so a trailing Z or offset keeps
        /// its DateTimeKind; unparsable text gives null.
        /// </summary>
        private static DateTime? Fecha(Dictionary<string, object> f, string c)
        {
            if (!f.TryGetValue(c, out var v) || v == null) return null;
            if (v is DateTime dt) return dt;
            return DateTime.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind, out DateTime p) ? (DateTime?)p : null;
        }

        /// <summary>
        /// NaN and infinities become 0 instead of failing the conversion.
        /// </summary>
        private static decimal DecDe(double v)
            => double.IsNaN(v) || double.IsInfinity(v) ? 0m : Convert.ToDecimal(v);
    }

    /// <summary>
    /// Versión local de un catálogo documental: datos + ETag + procedencia. El ETag son los
    /// minutos de última modificación del origen en el servidor (k3_TABLERO_VERSION), así que
    /// sirve de marcador cross-device: dos equipos con el mismo ETag tienen el mismo catálogo.
    /// </summary>
    public sealed class VersionCatalogoDocumentos<T> where T : class
    {
        /// <summary>
        /// Internal constructor: only this assembly creates versions, and all properties are
        /// read-only afterwards.
        /// </summary>
        internal VersionCatalogoDocumentos(string clave, int codempresa, T datos, string etag,
            bool rutaAnterior, DateTime obtenidoUtc)
        {
            Clave = clave;
            CodEmpresa = codempresa;
            Datos = datos;
            ETag = etag;
            RutaAnterior = rutaAnterior;
            ObtenidoUtc = obtenidoUtc;
        }
        public string Clave { get; }
        public int CodEmpresa { get; }
        public T Datos { get; }
        public string ETag { get; }
        /// <summary>true si vino por la ruta v1 de compatibilidad (despliegue por fases).</summary>
        public bool RutaAnterior { get; }
        public DateTime ObtenidoUtc { get; }
    }

    /// <summary>
    /// Se publica cuando el motor detecta (y descargo) una version nueva del catalogo.
    /// Los modulos suscritos refrescan sus derivados en memoria sin reiniciar.
    /// </summary>
    public sealed class CatalogoDocumentosCambiadoEventArgs<T> : EventArgs where T : class
    {
        internal CatalogoDocumentosCambiadoEventArgs(VersionCatalogoDocumentos<T> anterior,
            VersionCatalogoDocumentos<T> nueva, string motivo)
        {
            Anterior = anterior;
            Nueva = nueva;
            // A null reason becomes an empty string, so subscribers can compare it without null
            // checks.
            Motivo = motivo ?? "";
        }
        public VersionCatalogoDocumentos<T> Anterior { get; }
        public VersionCatalogoDocumentos<T> Nueva { get; }
        /// <summary>"Sondeo", "Despertar" o "Invalidacion-forzada".</summary>
        public string Motivo { get; }
    }
}
