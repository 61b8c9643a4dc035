using System;
using System.IO;
using System.Text;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Bitácora local de la aplicación: una línea por evento en
    /// %LOCALAPPDATA%\Bradaren\Logs\app_yyyy-MM-dd.txt. Nunca lanza.
    /// </summary>
    public static class AppLog
    {
        private static readonly object _lock = new object();

        private static string LogDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradaren", "Logs");

        public static void Info(string mensaje) => Escribir("INFO ", mensaje, null);

        public static void Warn(string mensaje) => Escribir("WARN ", mensaje, null);

        public static void Error(string mensaje, Exception ex) => Escribir("ERROR", mensaje, ex);

        private static void Escribir(string nivel, string mensaje, Exception ex)
        {
            try
            {
                string linea = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {nivel} {mensaje}";
                if (ex != null) linea += Environment.NewLine + ex;
                lock (_lock)
                {
                    Directory.CreateDirectory(LogDir);
                    File.AppendAllText(Path.Combine(LogDir, $"app_{DateTime.Now:yyyy-MM-dd}.txt"), linea + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch
            {
                // La bitácora no debe interrumpir el trabajo que registra.
            }
        }
    }
}
