/*
 * Appends log entries to a single file in a logsUnicoDoc folder beside the executable. Each entry
 * is a separator line, then date, level and detail, plus the full exception text for errors.
 */
using System;
using System.IO;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class WorkerFileLogger
    {
        private readonly string _logFilePath;
        /// <summary>
        /// One lock per logger instance, so concurrent calls from the processing and update loops,
        /// which share this instance, do not interleave entries.
        /// </summary>
        private readonly object _sync = new object();

        public WorkerFileLogger()
        {
            string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logsUnicoDoc");
            Directory.CreateDirectory(logDir);
            _logFilePath = Path.Combine(logDir, "DocumentoElectronicoWorker.log");
        }

        public void Info(string message)
        {
            Write("INFO", message, null);
        }

        public void Info(string module, string message)
        {
            Write("INFO", module + " | " + message, null);
        }

        public void Warn(string message)
        {
            Write("WARN", message, null);
        }

        public void Warn(string module, string message)
        {
            Write("WARN", module + " | " + message, null);
        }

        public void Error(string module, Exception ex)
        {
            // The module name becomes the detail line. The exception's ToString, including message
            // and stack trace, follows it.
            Write("ERROR", module, ex);
        }

        private void Write(string level, string message, Exception ex)
        {
            lock (_sync)
            {
                // Timestamps use local time. An IO failure here throws to the caller.
                File.AppendAllText(
                    _logFilePath,
                    "======================================" + Environment.NewLine +
                    "Fecha: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                    "Nivel: " + level + Environment.NewLine +
                    "Detalle: " + message + Environment.NewLine +
                    (ex == null ? string.Empty : ex + Environment.NewLine));
            }
        }
    }
}
