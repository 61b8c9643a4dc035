using System;

namespace Entidades.Client
{
    /// <summary>
    /// Error devuelto por la API, con código HTTP, código de error y versión actual.
    /// Permite distinguir los conflictos de concurrencia optimista de otros errores.
    /// </summary>
    public sealed class CrmApiException : Exception
    {
        public int StatusCode { get; }
        public string Codigo { get; }
        public int? VersionActual { get; }

        public CrmApiException(int statusCode, string codigo, string mensaje, int? versionActual)
            : base(mensaje)
        {
            StatusCode = statusCode;
            Codigo = codigo ?? "";
            VersionActual = versionActual;
        }

        public bool EsConflictoVersion =>
            StatusCode == 409 || string.Equals(Codigo, "CRM_VERSION_CONFLICT", StringComparison.OrdinalIgnoreCase);
    }
}
