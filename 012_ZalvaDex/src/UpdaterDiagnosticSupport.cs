/*
 * Turns ILogger warnings and errors into JSON event files in a spool folder, plus lines in a daily
 * human-readable log, and prunes both over time. The provider gives each category a logger that
 * drops anything below Warning and any cancellation, builds the message text and passes it to
 * UpdaterDiagnosticWriter.Reportar. Reportar fills an UpdaterDiagnosticEvent with redacted,
 * length-capped fields, writes it through a temporary file and a move, then appends the same event
 * to the daily log. EscribirOperacion appends informational lines directly. The writes and
 * ConfirmarRecepcion share one lock, and cleanup runs at most once per hour after a write.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;

namespace ZalvaDex;

/// <summary>
/// Contrato propio del evento diagnóstico del updater, persistido como JSON en el spool local.
/// </summary>
internal sealed class UpdaterDiagnosticEvent
{
    /// <summary>
    /// Also the stem of the spool file name; ConfirmarRecepcion rebuilds the path from a Guid in
    /// "D" format, so both must keep that format.
    /// </summary>
    public string IdEvento { get; set; }
    public DateTime FechaClienteUtc { get; set; }
    public string Mensaje { get; set; }
    public string StackTrace { get; set; }
    public string App { get; set; }
    public string Origen { get; set; }
    /// <summary>
    /// Holds 1 to 4 as mapped by NivelServidor.
    /// </summary>
    public byte Severidad { get; set; }
    public string Usuario { get; set; }
    public string Maquina { get; set; }
    public int Codempresa { get; set; }
    public string EmpresaAlias { get; set; }
    public string InstalacionId { get; set; }
    public string VersionApp { get; set; }
    public byte Canal { get; set; }
    public string Categoria { get; set; }
    public string TipoCaptura { get; set; }
    public string ExcepcionTipo { get; set; }
    public string ExcepcionInternaTipo { get; set; }
    public string Formulario { get; set; }
    public string Operacion { get; set; }
    public string CorrelationId { get; set; }
    public string Endpoint { get; set; }
    public string MetodoHttp { get; set; }
    /// <summary>
    /// Set only when a state value parses to an integer from 100 to 599.
    /// </summary>
    public int? StatusHttp { get; set; }
    /// <summary>
    /// "ONLINE" or "OFFLINE", a snapshot taken at write time from the local network interfaces
    /// rather than a check that any server can be reached.
    /// </summary>
    public string Conectividad { get; set; }
    public int? HiloId { get; set; }
    public string HiloNombre { get; set; }
    public string SistemaOperativo { get; set; }
    public string Runtime { get; set; }
    public bool EsFatal { get; set; }
    public bool EsImportado { get; set; }
    public string ArchivoOrigen { get; set; }
    /// <summary>
    /// Semicolon-separated key=value text with the updater channel, the app folder, the process id,
    /// the event id and the redacted logger state.
    /// </summary>
    public string DatosContexto { get; set; }
    public string HashAgrupacion { get; set; }
}

/// <summary>Proveedor propio de ILogger para el servicio del updater.</summary>
public sealed class UpdaterDiagnosticLoggerProvider : ILoggerProvider
{
    /// <summary>
    /// One writer is shared by every logger this provider creates, so they all use the same lock
    /// and cleanup clock.
    /// </summary>
    private readonly UpdaterDiagnosticWriter _writer;
    public UpdaterDiagnosticLoggerProvider(UpdaterDiagnosticWriter writer) => _writer = writer;

    /// <summary>
    /// Builds a new logger on each call without caching; the logger only keeps the category name.
    /// </summary>
    public ILogger CreateLogger(string categoryName) =>
        new UpdaterDiagnosticLogger(categoryName, _writer);

    /// <summary>
    /// Nothing to release: the provider does not dispose the writer it was given.
    /// </summary>
    public void Dispose()
    {
    }

    private sealed class UpdaterDiagnosticLogger : ILogger
    {
        private readonly string _categoryName;
        private readonly UpdaterDiagnosticWriter _writer;
        public UpdaterDiagnosticLogger(string categoryName, UpdaterDiagnosticWriter writer)
        {
            _categoryName = categoryName;
            _writer = writer;
        }

        /// <summary>
        /// Scopes are ignored, so scope data never reaches the event.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state) where TState : notnull =>
            NoopScope.Instance;

        /// <summary>
        /// None is the highest LogLevel value, so it would pass the Warning test without the
        /// explicit exclusion.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) =>
            logLevel >= LogLevel.Warning && logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            // Rechecked here because callers may call Log without asking IsEnabled first.
            if (!IsEnabled(logLevel))
                return;
            // El cierre del host y la cancelación normal de hilos no son errores
            // operativos; lo contrario convertiría una parada limpia en evidencia falsa.
            if (exception is OperationCanceledException)
                return;

            // Fallback order is formatter, then the exception message, then the state as text; a
            // formatter that throws falls back to the exception message or a fixed text.
            string mensaje;
            try { mensaje = formatter?.Invoke(state, exception) ?? exception?.Message ?? Convert.ToString(state); }
            catch { mensaje = exception?.Message ?? "Fallo registrado por ILogger."; }
            // State is passed as key/value pairs when structured logging supplies them; otherwise
            // the cast yields null and the HTTP fields stay empty.
            _writer.Reportar(logLevel, _categoryName, eventId, mensaje, exception,
                state as IEnumerable<KeyValuePair<string, object>>);
        }
    }

    private sealed class NoopScope : IDisposable
    {
        public static readonly NoopScope Instance = new();
        public void Dispose() { }
    }
}

/// <summary>
/// Escritor blindado para el spool diagnósticos que consumirá el cliente Bradaren.
/// Cualquier error interno se absorbe: la instalación o el updater deben seguir.
/// </summary>
public sealed class UpdaterDiagnosticWriter
{
    /// <summary>
    /// Per-thread reentrancy guard: if writing the event logs back through ILogger on the same
    /// thread, the nested Reportar returns at once instead of recursing, while other threads can
    /// still report.
    /// </summary>
    [ThreadStatic] private static bool _escribiendo;
    private readonly UpdaterOptions _options;
    private readonly object _fileGate = new();
    private long _ultimaLimpiezaTicks;

    /// <summary>
    /// A null options object falls back to defaults, so the folder paths are always set.
    /// </summary>
    public UpdaterDiagnosticWriter(UpdaterOptions options) => _options = options ?? new UpdaterOptions();

    /// <summary>
    /// A non-null clave overrides the default capture type after token filtering.
    /// </summary>
    public void Reportar(LogLevel nivel, string categoriaLogger, EventId eventId, string mensaje,
        Exception exception, IEnumerable<KeyValuePair<string, object>> estado = null, string clave = null)
    {
        if (_escribiendo) return;
        _escribiendo = true;
        try
        {
            // Every free-text field passes through Limpiar for redaction and a length cap, so a
            // 6000-character message is stored as its first 4000 characters.
            var evento = new UpdaterDiagnosticEvent
            {
                IdEvento = Guid.NewGuid().ToString("D"),
                FechaClienteUtc = DateTime.UtcNow,
                Mensaje = Limpiar(!string.IsNullOrWhiteSpace(mensaje) ? mensaje : exception?.Message ?? nivel.ToString(), 4000),
                StackTrace = Limpiar(exception?.ToString(), 30000),
                App = "BradarenUpdater",
                Origen = Limpiar(categoriaLogger, 100),
                Severidad = NivelServidor(nivel),
                Usuario = Limpiar(Environment.UserName, 128),
                Maquina = Limpiar(Environment.MachineName, 128),
                Codempresa = 0,
                EmpresaAlias = null,
                InstalacionId = null,
                VersionApp = Limpiar(ObtenerVersion(), 50),
                Canal = 1,
                Categoria = "ACTUALIZADOR",
                TipoCaptura = LimpiarToken(clave ?? (exception is null ? "UPDATER_EVENTO" : "UPDATER_EXCEPCION"), 50, "UPDATER_EVENTO"),
                ExcepcionTipo = Limpiar(exception?.GetType().FullName, 300),
                ExcepcionInternaTipo = Limpiar(exception?.InnerException?.GetType().FullName, 300),
                Formulario = null,
                Operacion = Limpiar(string.IsNullOrWhiteSpace(eventId.Name) ? categoriaLogger : eventId.Name, 200),
                CorrelationId = Activity.Current?.TraceId.ToString(),
                Endpoint = ExtraerString(estado, "Endpoint", "Url", "RequestUri"),
                MetodoHttp = LimpiarToken(ExtraerString(estado, "MetodoHttp", "Method"), 10, null),
                StatusHttp = ExtraerEntero(estado, "StatusHttp", "StatusCode"),
                Conectividad = HayRed() ? "ONLINE" : "OFFLINE",
                HiloId = Environment.CurrentManagedThreadId,
                HiloNombre = Limpiar(Thread.CurrentThread.Name, 100),
                SistemaOperativo = Limpiar(Environment.OSVersion.ToString(), 200),
                Runtime = Limpiar(Environment.Version.ToString(), 100),
                EsFatal = nivel == LogLevel.Critical,
                EsImportado = false,
                ArchivoOrigen = null,
                DatosContexto = Limpiar(
                    $"canalUpdater={_options.Canal};carpetaApp={_options.CarpetaApp};processId={Environment.ProcessId};eventId={eventId.Id}" +
                    (string.IsNullOrWhiteSpace(EstadoSeguro(estado)) ? "" : $";estado={EstadoSeguro(estado)}"), 8000),
                HashAgrupacion = null,
            };

            // The spool file is written first; if that throws, the log line is skipped and the
            // error is absorbed below.
            EscribirEvento(evento);
            EscribirLogHumano(nivel, evento, exception);
        }
        catch
        {
            // Aislamiento absoluto: un fallo del diagnóstico nunca afecta al updater.
        }
        finally
        {
            // Reset in finally so a failed write does not leave this thread muted for later
            // reports.
            _escribiendo = false;
        }
    }

    /// <summary>
    /// Writes an INFORMATION line straight to the daily log, bypassing the spool, the level filter
    /// and the reentrancy guard.
    /// </summary>
    public void EscribirOperacion(string mensaje)
    {
        try
        {
            // The file name comes from the current UTC date, so a line written just after midnight
            // UTC goes to the new day's file.
            var ruta = RutaLogHumano();
            lock (_fileGate)
            {
                Directory.CreateDirectory(_options.CarpetaLogs);
                File.AppendAllText(ruta,
                    $"{DateTime.UtcNow:O} [INFORMATION] {Limpiar(mensaje, 8000)}{Environment.NewLine}",
                    Encoding.UTF8);
            }
            // Called outside the lock because cleanup deletes files one by one and tolerates
            // failures itself.
            LimpiarSiCorresponde();
        }
        catch
        {
            // La bitácora local no puede interferir con la actualización.
        }
    }

    /// <summary>
    /// Elimina un evento ya recibido. El archivo ausente cuenta como éxito para que
    /// dos procesos que vacían el mismo spool no produzcan falsos negativos.
    /// </summary>
    public bool ConfirmarRecepcion(Guid idEvento)
    {
        try
        {
            // Must match the name built in EscribirEvento: the Guid in "D" format plus
            // ".updater.json".
            var ruta = Path.Combine(_options.CarpetaDiagnosticos, idEvento.ToString("D") + ".updater.json");
            lock (_fileGate)
            {
                if (!File.Exists(ruta))
                    return true;
                File.Delete(ruta);
                // Reports success only if the file is really gone after the delete.
                return !File.Exists(ruta);
            }
        }
        catch
        {
            // Any IO error yields false, so the caller can retry the confirmation later.
            return false;
        }
    }

    private void EscribirEvento(UpdaterDiagnosticEvent evento)
    {
        Directory.CreateDirectory(_options.CarpetaDiagnosticos);
        var ruta = Path.Combine(_options.CarpetaDiagnosticos, $"{evento.IdEvento}.updater.json");
        // The temporary name is unique per write and does not match "*.updater.json", so a
        // consumer never picks up a half-written event; its ".tmp" suffix lets cleanup remove
        // orphans.
        var temporal = ruta + "." + Guid.NewGuid().ToString("N") + ".tmp";

        lock (_fileGate)
        {
            try
            {
                File.WriteAllText(temporal, JsonSerializer.Serialize(evento, JsonOptions), new UTF8Encoding(false));
                // The target name contains a fresh Guid, so the move does not collide with an
                // existing event.
                File.Move(temporal, ruta);
            }
            finally
            {
                // After a successful move the temporary file no longer exists; after a failure
                // this removes the partial file.
                if (File.Exists(temporal))
                    File.Delete(temporal);
            }
        }

        LimpiarSiCorresponde();
    }

    /// <summary>
    /// Writes "timestamp [LEVEL] origin | event id | message", followed by the redacted exception
    /// text on the next lines when there is one.
    /// </summary>
    private void EscribirLogHumano(LogLevel nivel, UpdaterDiagnosticEvent evento, Exception exception)
    {
        var sb = new StringBuilder();
        sb.Append(evento.FechaClienteUtc.ToString("O")).Append(" [").Append(nivel.ToString().ToUpperInvariant()).Append("] ")
          .Append(evento.Origen).Append(" | ").Append(evento.IdEvento).Append(" | ").Append(evento.Mensaje);
        if (exception != null)
            sb.AppendLine().Append(Limpiar(exception.ToString(), 30000));

        lock (_fileGate)
        {
            Directory.CreateDirectory(_options.CarpetaLogs);
            File.AppendAllText(RutaLogHumano(), sb + Environment.NewLine, Encoding.UTF8);
        }
    }

    /// <summary>
    /// One file per UTC day, named "updater-" plus the date; cleanup finds these files with the
    /// pattern "updater-*.log".
    /// </summary>
    private string RutaLogHumano() =>
        Path.Combine(_options.CarpetaLogs, $"updater-{DateTime.UtcNow:yyyy-MM-dd}.log");

    /// <summary>
    /// The cleanup clock starts at zero ticks, so the first write after start-up always runs
    /// cleanup.
    /// </summary>
    private void LimpiarSiCorresponde()
    {
        var ahora = DateTime.UtcNow;
        var previoTicks = Interlocked.Read(ref _ultimaLimpiezaTicks);
        var ultima = new DateTime(previoTicks, DateTimeKind.Utc);
        // Inside the one-hour window it returns without touching the disk. Otherwise the Exchange
        // below claims the window: a thread that finds another thread's timestamp gives up.
        if (ahora - ultima < TimeSpan.FromHours(1)) return;
        // Varios hilos pueden pasar el sondeo inicial; solo uno reclama la ventana de limpieza.
        if (Interlocked.Exchange(ref _ultimaLimpiezaTicks, ahora.Ticks) != previoTicks)
            return;

        try
        {
            // The floors keep a bad setting from wiping the spool: a retention of 0 becomes 1 day,
            // and a maximum of 0 becomes 100.
            var retencion = TimeSpan.FromDays(Math.Max(1, _options.DiagnosticosRetencionDias));
            var maximo = Math.Max(100, _options.DiagnosticosMaxPendientes);

            if (Directory.Exists(_options.CarpetaDiagnosticos))
            {
                // Sorted oldest first by creation time, so the Take below removes the oldest
                // events.
                var eventos = Directory.GetFiles(_options.CarpetaDiagnosticos, "*.updater.json", SearchOption.TopDirectoryOnly)
                    .Select(x => new FileInfo(x)).OrderBy(x => x.CreationTimeUtc).ToList();
                foreach (var viejo in eventos.Where(x => ahora - x.CreationTimeUtc > retencion))
                    BorrarSeguro(viejo.FullName);

                eventos = eventos.Where(x => x.Exists).ToList();
                // With 10050 pending events and a maximum of 10000, the 50 oldest are deleted;
                // below the maximum the count is clamped to zero.
                foreach (var excedente in eventos.Take(Math.Max(0, eventos.Count - maximo)))
                    BorrarSeguro(excedente.FullName);

                // Temporary files left by interrupted writes are removed once their last write is
                // more than a day old.
                foreach (var tmp in Directory.GetFiles(_options.CarpetaDiagnosticos, "*.tmp", SearchOption.TopDirectoryOnly)
                    .Select(x => new FileInfo(x)).Where(x => ahora - x.LastWriteTimeUtc > TimeSpan.FromDays(1)))
                    BorrarSeguro(tmp.FullName);
            }

            if (Directory.Exists(_options.CarpetaLogs))
            {
                // Daily logs use the same retention as events, measured by their last write time.
                foreach (var viejo in Directory.GetFiles(_options.CarpetaLogs, "updater-*.log", SearchOption.TopDirectoryOnly)
                    .Select(x => new FileInfo(x)).Where(x => ahora - x.LastWriteTimeUtc > retencion))
                    BorrarSeguro(viejo.FullName);
            }
        }
        catch
        {
            // Mantenimiento diferido: no sabotea el servicio ni la actualización.
        }
    }

    /// <summary>
    /// Errors are swallowed, so a file held open by a reader stays until a later pass.
    /// </summary>
    private static void BorrarSeguro(string path)
    {
        try { File.Delete(path); } catch { }
    }

    /// <summary>
    /// Information and lower map to 1, but the logger never forwards anything below Warning.
    /// </summary>
    private static byte NivelServidor(LogLevel nivel) => nivel switch
    {
        LogLevel.Critical => 4,
        LogLevel.Error => 3,
        LogLevel.Warning => 2,
        _ => 1
    };

    private static bool HayRed()
    {
        try { return NetworkInterface.GetIsNetworkAvailable(); }
        catch { return false; }
    }

    /// <summary>
    /// Tries the entry assembly first, then the executing one; an empty string means no version
    /// could be read.
    /// </summary>
    private static string ObtenerVersion()
    {
        try
        {
            return System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ??
                   System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "";
        }
        catch { return ""; }
    }

    /// <summary>
    /// Skips "{OriginalFormat}" because the template is already rendered into the message. Keys
    /// become safe tokens, and values are redacted and capped at 1000 characters; for example,
    /// StatusCode=503 and a template give "StatusCode=503".
    /// </summary>
    private static string EstadoSeguro(IEnumerable<KeyValuePair<string, object>> estado)
    {
        if (estado is null) return "";
        var partes = new List<string>();
        foreach (var item in estado)
        {
            if (string.Equals(item.Key, "{OriginalFormat}", StringComparison.OrdinalIgnoreCase)) continue;
            partes.Add($"{LimpiarToken(item.Key, 100, "campo")}={Limpiar(Convert.ToString(item.Value), 1000)}");
        }
        return string.Join(";", partes);
    }

    /// <summary>
    /// Walks the state in its own order, and the first key matching any alias without regard to
    /// case wins.
    /// </summary>
    private static string ExtraerString(IEnumerable<KeyValuePair<string, object>> estado, params string[] nombres)
    {
        if (estado is null) return null;
        foreach (var item in estado)
        {
            if (nombres.Any(x => string.Equals(x, item.Key, StringComparison.OrdinalIgnoreCase)))
                return Limpiar(Convert.ToString(item.Value), 500);
        }
        return null;
    }

    private static int? ExtraerEntero(IEnumerable<KeyValuePair<string, object>> estado, params string[] nombres)
    {
        var valor = ExtraerString(estado, nombres);
        // "503" gives 503, while "42" or "abc" gives null, because only the HTTP status range is
        // accepted.
        return int.TryParse(valor, out var numero) && numero is >= 100 and <= 599 ? numero : null;
    }

    /// <summary>
    /// Redacts in a fixed order, then truncates by character count. For example,
    /// "password=abc;server=x" becomes "password=[REDACTADO];server=[REDACTADO]". Null or empty
    /// input is returned unchanged.
    /// </summary>
    private static string Limpiar(string value, int max)
    {
        if (string.IsNullOrEmpty(value)) return value;
        try
        {
            // Credenciales, tokens y cadenas de conexión se redactan antes de persistir.
            value = Authorization.Replace(value, "$1[REDACTADO]");
            value = SecretAssignment.Replace(value, "$1[REDACTADO]");
            value = ConnectionSetting.Replace(value, "$1[REDACTADO]");
            value = Jwt.Replace(value, "[JWT_REDACTADO]");
        }
        catch (RegexMatchTimeoutException)
        {
            // A regex timeout replaces the whole value rather than persisting text that was only
            // partly redacted.
            value = "[CONTENIDO_OMITIDO_POR_SEGURIDAD]";
        }
        return value.Length <= max ? value : value[..max];
    }

    /// <summary>
    /// Keeps letters, digits and "-", ".", ":" and "_". For example, "GET " becomes "GET", and "@@"
    /// returns the fallback.
    /// </summary>
    private static string LimpiarToken(string value, int max, string fallback)
    {
        if (string.IsNullOrWhiteSpace(value)) return fallback;
        var limpio = new string(value.Where(c => char.IsLetterOrDigit(c) || c is '-' or '.' or ':' or '_').ToArray());
        if (limpio.Length == 0) return fallback;
        return limpio.Length <= max ? limpio : limpio[..max];
    }

    /// <summary>
    /// Compact JSON: one event per file, on a single line.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = false };
    /// <summary>
    /// Keeps the "Authorization: Bearer " prefix and replaces the token up to whitespace, a comma,
    /// a semicolon or a quote.
    /// </summary>
    private static readonly Regex Authorization = new(
        @"(?i)(authorization\s*[:=]\s*bearer\s+)[^\s,;""']+",
        RegexOptions.Compiled,
        TimeSpan.FromMilliseconds(100));
    /// <summary>
    /// A quoted value is replaced whole, quotes included; an unquoted value ends at a semicolon,
    /// whitespace, a comma or a line break.
    /// </summary>
    private static readonly Regex SecretAssignment = new(
        @"(?i)((?:password|pwd|clave|token|access[_-]?token|refresh[_-]?token|api[_-]?key|secret|user\s*id|uid)\s*[:=]\s*)(""[^""]*""|'[^']*'|[^;\s,\r\n]+)",
        RegexOptions.Compiled,
        TimeSpan.FromMilliseconds(100));
    /// <summary>
    /// Connection-string keys are redacted up to the next semicolon or line break.
    /// </summary>
    private static readonly Regex ConnectionSetting = new(
        @"(?i)((?:data\s+source|server|initial\s+catalog|database|integrated\s+security|trusted_connection)\s*=\s*)[^;\r\n]+",
        RegexOptions.Compiled,
        TimeSpan.FromMilliseconds(100));
    /// <summary>
    /// Matches three dot-separated base64url segments of at least 8 characters each, starting with
    /// "eyJ". Each of these patterns has a 100 ms timeout that feeds the catch in Limpiar.
    /// </summary>
    private static readonly Regex Jwt = new(
        @"\beyJ[A-Za-z0-9_-]{8,}\.[A-Za-z0-9_-]{8,}\.[A-Za-z0-9_-]{8,}\b",
        RegexOptions.Compiled,
        TimeSpan.FromMilliseconds(100));
}
