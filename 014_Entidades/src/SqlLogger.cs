/*
 * Appends one text block per call to a daily file named SqlErrors_ plus the yyyyMMdd date and
 * .log, inside a Logs folder under the application base directory, creating the folder if it is
 * missing. Each block holds a timestamp, the current culture and UI culture names, the optional
 * extra note, the SQL text and the exception if one is given. The lock stops concurrent callers in
 * this process from interleaving blocks, and any exception raised while logging is swallowed.
 */
using System;
using System.IO;
using System.Text;

public static class SqlLogger
{
    private static readonly object _lock = new object();

    public static void Log(string sql, Exception ex = null, string extra = null)
    {
        try
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            Directory.CreateDirectory(folder);

            string file = Path.Combine(
                folder,
                $"SqlErrors_{DateTime.Now:yyyyMMdd}.log"
            );

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("====================================================");
            sb.AppendLine($"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
            sb.AppendLine($"Culture: {System.Globalization.CultureInfo.CurrentCulture.Name}");
            sb.AppendLine($"UICulture: {System.Globalization.CultureInfo.CurrentUICulture.Name}");

            if (!string.IsNullOrEmpty(extra))
                sb.AppendLine($"Extra: {extra}");

            sb.AppendLine("SQL:");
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
        catch
        {
            // No romper el proceso si falla el logging
        }
    }
}
