/*
 * Appends a text block to a daily file in a Logs folder under the application's base directory.
 * The block holds a SQL statement plus optional extra text and an exception. The whole block is
 * built before a static lock serialises the append, so concurrent callers in this process don't
 * interleave their text. Any failure, including directory or file errors, is swallowed.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace Entidades.Client
{
    public static class SqlLogger
    {
        private static readonly object _lock = new object();

        public static void Log(string sql, Exception ex = null, string extra = null)
        {
            try
            {
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                var logDir = Path.Combine(baseDir, "Logs");
                Directory.CreateDirectory(logDir);

                // The local-time yyyyMMdd picks the file name, so entries move to a new file at
                // local midnight.
                var file = Path.Combine(logDir, "SqlErrors_" + DateTime.Now.ToString("yyyyMMdd") + ".log");

                var sb = new StringBuilder();
                sb.AppendLine("====================================================");
                sb.AppendLine("Fecha: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.AppendLine("Culture: " + CultureInfo.CurrentCulture.Name);
                sb.AppendLine("UICulture: " + CultureInfo.CurrentUICulture.Name);

                // A null or empty extra leaves out the Extra line entirely.
                if (!String.IsNullOrEmpty(extra))
                    sb.AppendLine("Extra: " + extra);

                sb.AppendLine("SQL:");
                // A null sql still writes an empty line after the SQL header.
                sb.AppendLine(sql);

                if (ex != null)
                {
                    sb.AppendLine("EXCEPTION:");
                    sb.AppendLine(ex.ToString());
                }

                lock (_lock)
                {
                    File.AppendAllText(file, sb.ToString(), Encoding.UTF8);
                }
            }
            catch { /* no romper el flujo normal por fallo de logging */ }
        }
    }
}
