using System;

namespace AplicacionContable.Exportacion
{
    /// <summary>
    /// Registro de los fallos de llamadas a APIs externas: origen, URL y cuerpo de la respuesta
    /// van al log de DBAccess junto con la excepción.
    /// </summary>
    public static class LogFatal
    {
        public static void LogApiError(string origen, string url, Exception ex, string cuerpo)
        {
            DBAccess.Logger.Log("API " + origen, ex ?? new Exception(origen),
                "URL: " + url + (string.IsNullOrEmpty(cuerpo) ? "" : Environment.NewLine + "Cuerpo: " + cuerpo));
        }
    }
}
