/*
 * Carries a server rejection of an employee modify as an exception with a trimmed code and HTTP
 * status, and recognises two codes as blocks on inactivation.
 */
using System;

namespace Entidades.Client
{
    public class RhEmpleadoRechazoException : InvalidOperationException
    {
        public const string CodigoUltimoRolNoPagado = "EMPLEADO_ULTIMO_ROL_NO_PAGADO";
        public const string CodigoFechaSalida       = "EMPLEADO_FECHA_SALIDA_INVALIDA";

        public RhEmpleadoRechazoException(string message, string codigo, int statusCode)
            : base(message)
        {
            // A null code becomes empty and padding is trimmed, so the case-insensitive checks
            // below compare clean text.
            Codigo     = (codigo ?? "").Trim();
            StatusCode = statusCode;
        }

        public string Codigo { get; }
        public int StatusCode { get; }

        public bool EsBloqueoDeInactivacion =>
            string.Equals(Codigo, CodigoUltimoRolNoPagado, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(Codigo, CodigoFechaSalida, StringComparison.OrdinalIgnoreCase);
    }
}
