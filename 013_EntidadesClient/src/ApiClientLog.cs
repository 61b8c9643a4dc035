/*
 * Appends plain-text error and diagnostic entries to a per-day file under the local application
 * data folder, and raises OnError so listeners can react to a failed API call. Each writer builds
 * its entry in memory first. Then, under one shared lock, it runs the daily retention sweep and
 * appends the text. Operation names, endpoints and other tokens go through SanitizeToken and
 * SanitizeEndpoint before they are written, and Clasificar walks the exception chain to label the
 * failure. The three writers swallow any failure, so logging does not throw into the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Entidades.Client
{
    // Errores de llamadas al API: escribe api-errors-yyyy-MM-dd.log en el
    // directorio local de logs y dispara OnError para que la UI muestre el
    // diálogo con el resumen.
    public static class ApiClientLog
    {
        // Directorio LOCAL por usuario, en %LocalAppData%\Bradaren\LogsApi.
        private static string LogDir
        {
            get
            {
                return System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Bradaren", "LogsApi");
            }
        }

        // Un archivo por día; si supera MaxFileBytes pasa a un sufijo con la hora.
        private static string LogFilePath
        {
            get
            {
                string stamp = DateTime.Now.ToString("yyyy-MM-dd");
                string ruta = Path.Combine(LogDir, "api-errors-" + stamp + ".log");
                try
                {
                    // Once the daily file reaches MaxFileBytes (10 MiB), entries go to a name with
                    // the hour appended, giving one overflow file per hour. That hourly file is
                    // used as-is, without its own size check. If the size check itself fails, the
                    // daily path is kept.
                    if (File.Exists(ruta) && new FileInfo(ruta).Length >= MaxFileBytes)
                        ruta = Path.Combine(LogDir, "api-errors-" + DateTime.Now.ToString("yyyy-MM-dd-HH") + ".log");
                }
                catch { }
                return ruta;
            }
        }

        /// <summary>
        /// Serializes retention and appends across threads of this process only. Other processes
        /// writing the same file are not coordinated by it.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Matches a path segment that is all digits, or GUID-shaped (eight hex digits, a dash,
        /// then 27 or more hex digits or dashes), or any run of 16 or more letters, digits, dashes
        /// or underscores. Matching segments are logged as :id.
        /// </summary>
        private static readonly Regex SensitiveSegment = new Regex(
            "^(?:[0-9]+|[0-9a-f]{8}-[0-9a-f-]{27,}|[A-Za-z0-9_-]{16,})$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        /// <summary>
        /// Time of the last retention sweep. Only its UTC date is compared, so the sweep runs once
        /// per UTC day per process. It is read and written only inside _lock.
        /// </summary>
        private static DateTime _lastRetentionUtc = DateTime.MinValue;
        private const int RetentionDays = 30;
        private const long MaxFileBytes = 10L * 1024 * 1024;
        /// <summary>
        /// Raised by Log even when the file write failed. Exceptions thrown by handlers are caught
        /// and dropped.
        /// </summary>
        public static event Action<ApiErrorInfo> OnError;

        // Registra endpoint SANITIZADO, HTTP, estado, elapsed, operación, correlación
        // y clasificación. El body remoto/query/token no entra al log.
        public static void Log(string correlationId, string operacion, string metodo, string url,
                               int? statusCode, long elapsedMs, string cuerpoRespuesta, Exception ex)
        {
            // Sanitizing happens before the try, so the OnError payload carries the same cleaned
            // values as the file.
            string operation = SanitizeToken(operacion, 120);
            string httpMethod = SanitizeToken(metodo, 12);
            string endpoint = SanitizeEndpoint(url);
            // Read from the caller's ambient async context, so it is true only inside an active
            // BeginHandledLocally scope.
            bool handledLocally = ApiUserNotificationScope.HandledLocally;
            ApiFallo fallo = Clasificar(statusCode, ex);

            try
            {
                Directory.CreateDirectory(LogDir);
                var sb = new StringBuilder();
                sb.AppendLine("==================================================");
                sb.AppendLine("Fecha        : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.AppendLine("CorrelationId: " + (correlationId ?? "-"));
                sb.AppendLine("Operacion    : " + operation);
                sb.AppendLine("HTTP         : " + httpMethod + " " + endpoint);
                sb.AppendLine("Status       : " + (statusCode.HasValue ? statusCode.Value.ToString() : "(sin respuesta)"));
                sb.AppendLine("ElapsedMs    : " + elapsedMs);
                sb.AppendLine("HandledLocal: " + handledLocally);
                sb.AppendLine("Fallo        : " + fallo);
                if (ex != null)
                {
                    sb.AppendLine("ExType       : " + ex.GetType().FullName);
                    if (ex.InnerException != null)
                        sb.AppendLine("InnerType    : " + ex.InnerException.GetType().FullName);
                }
                // Retention runs just before the append, so the first entry of a UTC day triggers
                // the sweep.
                lock (_lock)
                {
                    ApplyRetention();
                    File.AppendAllText(LogFilePath, sb.ToString(), Encoding.UTF8);
                }
            }
            catch { }

            try
            {
                if (OnError != null)
                    OnError(new ApiErrorInfo
                    {
                        CorrelationId = correlationId,
                        Operacion = operation,
                        Metodo = httpMethod,
                        Url = endpoint,
                        StatusCode = statusCode,
                        ElapsedMs = elapsedMs,
                        RespBody = null,
                        Exception = ex,
                        HandledLocally = handledLocally,
                        Fallo = fallo
                    });
            }
            catch { }
        }

        /// <summary>
        /// Writes a short entry in the same file and format, with no OnError notification.
        /// </summary>
        public static void LogAuthStateTransition(string transition, string reason)
        {
            try
            {
                Directory.CreateDirectory(LogDir);
                var sb = new StringBuilder();
                sb.AppendLine("==================================================");
                sb.AppendLine("Fecha        : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.AppendLine("AuthState    : " + SanitizeToken(transition, 48));
                sb.AppendLine("Reason       : " + SanitizeToken(reason, 96));
                lock (_lock)
                {
                    ApplyRetention();
                    File.AppendAllText(LogFilePath, sb.ToString(), Encoding.UTF8);
                }
            }
            catch { }
        }

        // Clasificación conservadora: una respuesta HTTP (p. ej. 404) nunca se
        // marca como servidor inalcanzable.
        public static ApiFallo Clasificar(int? statusCode, Exception ex)
        {
            // Any status code wins, even when an exception is also present, so a 404 or a 500 is
            // never labelled unreachable.
            if (statusCode.HasValue)
                return ApiFallo.RespuestaHttp;
            if (ex == null)
                return ApiFallo.Otro;

            bool timeout = false;
            // Socket errors and unreachable WebException statuses return at once, but cancellation
            // only sets a flag. A deeper unreachable cause therefore outranks it. For example, a
            // TaskCanceledException wrapping a SocketException yields ServidorInalcanzable, while
            // one without such a cause yields TiempoAgotado.
            foreach (Exception actual in Cadena(ex))
            {
                if (actual is SocketException)
                    return ApiFallo.ServidorInalcanzable;
                if (actual is WebException web && EsInalcanzable(web.Status))
                    return ApiFallo.ServidorInalcanzable;
                if (actual is OperationCanceledException)
                    timeout = true;
            }
            return timeout ? ApiFallo.TiempoAgotado : ApiFallo.Otro;
        }

        /// <summary>
        /// These statuses mean the connection could not be made or was lost. Any other status, such
        /// as a protocol error, leads to Otro unless something else in the chain matches.
        /// </summary>
        private static bool EsInalcanzable(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Walks an exception and its causes depth-first using an explicit stack. An
        /// AggregateException contributes all its InnerExceptions, which are yielded last-first
        /// because they are pushed in order. Any other exception contributes its single
        /// InnerException. At most 32 pops are made, nulls included.
        /// </summary>
        private static IEnumerable<Exception> Cadena(Exception ex)
        {
            var pendientes = new Stack<Exception>();
            pendientes.Push(ex);
            int vistos = 0;
            while (pendientes.Count > 0 && vistos++ < 32)
            {
                Exception actual = pendientes.Pop();
                if (actual == null) continue;
                yield return actual;
                if (actual is AggregateException aggregate)
                {
                    foreach (Exception nested in aggregate.InnerExceptions)
                        pendientes.Push(nested);
                }
                else if (actual.InnerException != null)
                {
                    pendientes.Push(actual.InnerException);
                }
            }
        }

        /// <summary>
        /// Same entry format and file as the other writers, with no OnError notification.
        /// </summary>
        public static void LogConnectivityClassification(string classification, string diagnosticCode,
                                                         Exception exception)
        {
            try
            {
                Directory.CreateDirectory(LogDir);
                var sb = new StringBuilder();
                sb.AppendLine("==================================================");
                sb.AppendLine("Fecha        : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.AppendLine("Connectivity : " + SanitizeToken(classification, 48));
                sb.AppendLine("Diagnostic   : " + SanitizeToken(diagnosticCode, 96));
                if (exception != null)
                    sb.AppendLine("ExType       : " + exception.GetType().FullName);
                lock (_lock)
                {
                    ApplyRetention();
                    File.AppendAllText(LogFilePath, sb.ToString(), Encoding.UTF8);
                }
            }
            catch { }
        }

        private static string SanitizeEndpoint(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return "-";
            string path = url;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri absolute))
                path = absolute.AbsolutePath;
            else
                path = url.Split(new[] { '?', '#' })[0];

            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < segments.Length; i++)
            {
                // AbsolutePath keeps percent-encoding, so each segment is decoded before matching.
                // A segment that is not masked is cleaned with a 48-character cap.
                string decoded = Uri.UnescapeDataString(segments[i]);
                segments[i] = SensitiveSegment.IsMatch(decoded) ? ":id" : SanitizeToken(decoded, 48);
            }
            return "/" + string.Join("/", segments);
        }

        /// <summary>
        /// Trims the value, keeps letters, digits and - _ . : /, turns any other character into _,
        /// and stops once maxLength characters are built. Example: with maxLength 12, "Get
        /// Clientes?" becomes Get_Clientes. Null or whitespace input gives -.
        /// </summary>
        private static string SanitizeToken(string value, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(value)) return "-";
            var builder = new StringBuilder();
            string trimmed = value.Trim();
            for (int i = 0; i < trimmed.Length; i++)
            {
                char c = trimmed[i];
                if (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == ':' || c == '/')
                    builder.Append(c);
                else
                    builder.Append('_');
                if (builder.Length >= maxLength) break;
            }
            return builder.Length == 0 ? "-" : builder.ToString();
        }

        private static void ApplyRetention()
        {
            DateTime nowUtc = DateTime.UtcNow;
            // A same-UTC-date check skips the sweep. The initial DateTime.MinValue makes the first
            // call in a process always sweep.
            if (_lastRetentionUtc.Date == nowUtc.Date) return;
            _lastRetentionUtc = nowUtc;
            // Deletes files whose last write is more than 30 days before now. The pattern covers
            // both daily and hourly files, and a file that cannot be deleted is skipped.
            DateTime cutoff = nowUtc.AddDays(-RetentionDays);
            foreach (string file in Directory.GetFiles(LogDir, "api-errors-*.log"))
            {
                try
                {
                    if (File.GetLastWriteTimeUtc(file) < cutoff) File.Delete(file);
                }
                catch { }
            }
        }

        // Ruta del log actual.
        public static string GetCurrentLogPath()
        {
            // Evaluated on each call, so it can return the hourly name after the size limit is
            // reached, or a new day's name.
            return LogFilePath;
        }
    }
}
