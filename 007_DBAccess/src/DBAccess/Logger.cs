/*
 * Writes exception reports as plain-text blocks appended to one file per local calendar day under
 * the user's local application-data folder. Log records an exception with its full inner-exception
 * chain and stack traces. LogSql adds machine, runtime and TLS details, plus the connection text
 * and SQL it is given and per-error SqlException data. Both build the whole entry in memory, then
 * append it under one shared lock, and swallow any failure so callers never get an exception from
 * logging.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;

namespace DBAccess
{
    public static class Logger
    {
        private static readonly object _lock = new object();

        // Carpeta dentro de %LOCALAPPDATA%
        private static string LogDir =>Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Bradaren","LogsSQL");

        /// <summary>
        /// Evaluated on every access from the current local date, so an entry written after
        /// midnight goes to the next day's file, named in the form log_yyyy-MM-dd.txt.
        /// </summary>
        private static string LogFilePath =>Path.Combine(LogDir,$"log_{DateTime.Now:yyyy-MM-dd}.txt");

        /// <summary>
        /// Log genérico (cualquier Exception).
        /// </summary>
        public static void Log(string titulo,Exception ex,string extra = null)
        {
            try
            {
                // Creates the folder chain if absent and does nothing if it already exists; a
                // failure here falls into the catch and the entry is dropped.
                Directory.CreateDirectory(LogDir);

                var sb = new StringBuilder();
                sb.AppendLine("==================================================");
                sb.AppendLine($"Fecha      : {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
                sb.AppendLine($"Titulo     : {titulo}");
                if(!string.IsNullOrWhiteSpace(extra))
                {
                    sb.AppendLine("Extra      :");
                    sb.AppendLine(extra);
                }

                // With a null ex this line throws, the catch below absorbs it and no entry is
                // written; LogSql instead tolerates a null exception.
                sb.AppendLine($"Exception  : {ex.GetType().FullName}");
                sb.AppendLine($"Message    : {ex.Message}");
                sb.AppendLine("StackTrace :");
                sb.AppendLine(ex.StackTrace);

                var innerEx = ex.InnerException;
                int level = 1;
                // Walks the whole InnerException chain with no depth limit, numbering levels from
                // 1 and including each level's stack trace.
                while(innerEx != null)
                {
                    sb.AppendLine($"--- InnerException #{level} ---");
                    sb.AppendLine(innerEx.GetType().FullName);
                    sb.AppendLine(innerEx.Message);
                    sb.AppendLine(innerEx.StackTrace);

                    innerEx = innerEx.InnerException;
                    level++;
                }

                // The static lock covers only the file append, so formatting runs in parallel
                // while appends from threads of this process are serialized.
                lock(_lock)
                {
                    File.AppendAllText(LogFilePath,sb.ToString(),Encoding.UTF8);
                }
            }
            catch
            {
                // no reventar por logging
            }
        }

        /// <summary>
        /// Log específico para fallas SQL (trae detalles útiles).
        /// </summary>
        public static void LogSql(
            string titulo,
            Exception ex,
            string sqlEjecutado = null,
            string conexionSanitizada = null)
        {
            try
            {
                Directory.CreateDirectory(LogDir);

                var sb = new StringBuilder();
                sb.AppendLine("==================================================");
                sb.AppendLine($"Fecha      : {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
                sb.AppendLine($"Titulo     : {titulo}");
                sb.AppendLine($"Maquina    : {Environment.MachineName}   Usuario: {Environment.UserName}");
                sb.AppendLine($"OS         : {Environment.OSVersion}");
                sb.AppendLine($"CLR        : {Environment.Version}");
                sb.AppendLine($"Bits       : {(Environment.Is64BitProcess ? "x64" : "x86")} process / {(Environment.Is64BitOperatingSystem ? "x64" : "x86")} OS");
                // Reading the protocol setting is guarded on its own so that a failure only omits
                // this line, not the whole entry.
                try { sb.AppendLine($"TLS Habil. : {ServicePointManager.SecurityProtocol}"); } catch { }

                if(!string.IsNullOrEmpty(conexionSanitizada))
                    sb.AppendLine($"Conexion   : {conexionSanitizada}");

                // SQL longer than 1000 characters is cut: a 1500-character batch is written as its
                // first 1000 characters followed by "...".
                if(!string.IsNullOrEmpty(sqlEjecutado))
                {
                    // evita texto ilegible enorme
                    string sqlShort = sqlEjecutado.Length > 1000
                        ? sqlEjecutado.Substring(0,1000) + "..."
                        : sqlEjecutado;

                    sb.AppendLine("SQL        :");
                    sb.AppendLine(sqlShort);
                }

                // si es SqlException, saca datos útiles extra
                if(ex is SqlException sqlEx)
                {
                    // For a SqlException the generic Exception and Message lines are replaced by
                    // its server-side numbers and one line per entry in Errors, each followed by
                    // its message indented.
                    sb.AppendLine($"SqlException Number={sqlEx.Number} State={sqlEx.State} Class={sqlEx.Class} Server={sqlEx.Server}");
                    for(int i = 0; i < sqlEx.Errors.Count; i++)
                    {
                        var err = sqlEx.Errors[i];
                        sb.AppendLine($"  Error[{i}]: Number={err.Number} State={err.State} Class={err.Class} Source={err.Source} Procedure={err.Procedure} Line={err.LineNumber}");
                        sb.AppendLine("             " + err.Message);
                    }
                }
                else
                {
                    sb.AppendLine($"Exception  : {ex?.GetType().FullName}");
                    sb.AppendLine($"Message    : {ex?.Message}");
                }

                var innerEx = ex?.InnerException;
                int level = 1;
                // Unlike Log, the chain stops after five levels and only type and message are
                // written; the outer stack trace follows once at the end.
                while(innerEx != null && level <= 5)
                {
                    sb.AppendLine($"--- InnerException #{level} ---");
                    sb.AppendLine(innerEx.GetType().FullName);
                    sb.AppendLine(innerEx.Message);

                    innerEx = innerEx.InnerException;
                    level++;
                }

                sb.AppendLine("StackTrace :");
                sb.AppendLine(ex?.StackTrace ?? "(sin stack)");
                sb.AppendLine();

                lock(_lock)
                {
                    File.AppendAllText(LogFilePath,sb.ToString(),Encoding.UTF8);
                }
            }
            catch
            {
                // no reventar
            }
        }

        /// <summary>
        /// Opcional: devuelve la ruta del log de hoy.
        /// </summary>
        public static string GetCurrentLogPath()
        {
            // Returns the path for the current date whether or not anything has been written to it
            // yet.
            return LogFilePath;
        }
    }
}
