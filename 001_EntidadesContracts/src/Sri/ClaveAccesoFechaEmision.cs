using System;
using System.Globalization;

namespace Entidades.Contracts.Sri
{
    /// <summary>
    /// Coherencia local entre la fecha de emisión y los ocho primeros dígitos de la clave de acceso.
    /// </summary>
    public static class ClaveAccesoFechaEmision
    {
        public const int LongitudClave = 49;

        public static readonly string[] TiposProvision = { "01", "03", "04" };
        public static readonly string[] TiposCompra = { "01", "04" };

        /// <summary>
        /// Devuelve el mensaje del defecto, o null cuando la clave concuerda, el tipo no está entre los
        /// aplicables o la clave no tiene la longitud esperada.
        /// </summary>
        public static string Validar(string claveAcceso, string tipoDocumento, DateTime fechaEmision, string[] tiposAplicables)
        {
            string clave = (claveAcceso ?? "").Trim();
            string tipo = (tipoDocumento ?? "").Trim();
            if (clave.Length != LongitudClave || Array.IndexOf(tiposAplicables ?? new string[0], tipo) < 0) return null;

            string datos = clave.Substring(0, 8);
            DateTime enClave;
            if (!DateTime.TryParseExact(datos, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out enClave))
                return "La clave de acceso no inicia con una fecha valida (ddMMyyyy): " + datos + ".";

            if (enClave.Date == fechaEmision.Date) return null;

            return "La fecha de emision (" + fechaEmision.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                + ") no coincide con la fecha de la clave de acceso (" + enClave.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + ").";
        }
    }
}
