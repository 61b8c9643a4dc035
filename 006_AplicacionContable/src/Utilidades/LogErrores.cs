using System;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Registro local de errores de la interfaz: pasa el error al log de DBAccess
    /// (%LOCALAPPDATA%\Bradaren\LogsSQL) con su severidad y su identificador de catch.
    /// </summary>
    public static class LogErrores
    {
        public static void Log(string mensaje, Exception ex, object contexto = null, int severidad = 1, string catchId = null)
        {
            string extra = "Severidad: " + severidad
                + (string.IsNullOrEmpty(catchId) ? "" : Environment.NewLine + "CatchId: " + catchId)
                + (contexto == null ? "" : Environment.NewLine + "Contexto: " + contexto);
            DBAccess.Logger.Log(mensaje, ex ?? new Exception(mensaje), extra);
        }
    }
}
