using System;

namespace Entidades.Client
{
    /// <summary>
    /// Datos de un fallo en una llamada a la API.
    /// </summary>
    public sealed class ApiErrorInfo
    {
        public string CorrelationId;
        public string Operacion;
        public string Metodo;
        public string Url;
        public int? StatusCode;
        public long ElapsedMs;
        public string RespBody;
        public Exception Exception;
        public bool HandledLocally;
        public ApiFallo Fallo;
    }
}
