using System;
using System.Globalization;
using System.Text;

namespace Entidades.Contracts.Reglas
{
    /// <summary>
    /// Análisis de una clave de acceso pegada para registrar. Normaliza la pegada
    /// (espacios, saltos de línea, guiones) y comprueba la estructura y el dígito
    /// verificador.
    ///
    /// No descarga ni invoca nada: el llamador decide. Si la clave es de otra fecha,
    /// se indica buscarla en Revisar recibidos. Si es de pruebas, se rechaza.
    /// </summary>
    public static class ClaveAccesoPegada
    {
        public sealed class Resultado
        {
            public bool Valida { get; set; }
            public DateTime? Fecha { get; set; }
            public string Mensaje { get; set; } = "";
            public string Clave { get; set; } = "";
            public string CodDoc { get; set; } = "";
            public string Ambiente { get; set; } = "";
        }

        public static string Normalizar(string texto)
        {
            if (string.IsNullOrEmpty(texto))
            {
                return "";
            }

            var digitos = new StringBuilder(texto.Length);
            foreach (char c in texto)
            {
                if (c >= '0' && c <= '9')
                {
                    digitos.Append(c);
                }
                else if (!char.IsWhiteSpace(c) && c != '-')
                {
                    // Algo no numérico ni espaciado: se devuelve el texto recortado.
                    return texto.Trim();
                }
            }

            return digitos.ToString();
        }

        /// <summary>
        /// Dígito verificador por módulo 11 de los primeros 48 dígitos de la clave.
        /// </summary>
        public static int DigitoVerificador(string primeros48)
        {
            int suma = 0;
            int factor = 2;
            for (int i = 47; i >= 0; i--)
            {
                suma += (primeros48[i] - '0') * factor;
                factor = factor == 7 ? 2 : factor + 1;
            }

            int r = 11 - (suma % 11);
            if (r == 11)
            {
                return 0;
            }
            if (r == 10)
            {
                return 1;
            }
            return r;
        }

        public static Resultado Estructura(string texto)
        {
            string k = Normalizar(texto);
            var r = new Resultado { Clave = k };

            if (k.Length != Sri.ClaveAccesoFechaEmision.LongitudClave || !EsNumerica(k))
            {
                r.Mensaje = "La clave de acceso debe tener 49 dígitos.";
                return r;
            }

            if (!DateTime.TryParseExact(k.Substring(0, 8), "ddMMyyyy",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fecha))
            {
                r.Mensaje = "La fecha de la clave de acceso no es válida.";
                return r;
            }

            r.Fecha = fecha;
            r.CodDoc = k.Substring(8, 2);
            r.Ambiente = k.Substring(23, 1);

            if (r.Ambiente != "1" && r.Ambiente != "2")
            {
                r.Mensaje = "La clave de acceso no es válida (ambiente).";
                return r;
            }

            int dv = k[48] - '0';
            if (dv != DigitoVerificador(k.Substring(0, 48)))
            {
                r.Mensaje = "La clave de acceso no es válida (dígito verificador). Revise que la copió completa.";
                return r;
            }

            r.Valida = true;
            return r;
        }

        /// <summary>
        /// Fecha "hoy" en Ecuador (UTC-5) a partir de una hora en UTC.
        /// </summary>
        public static DateTime HoyEcuador(DateTime utcAhora)
        {
            return utcAhora.AddHours(-5).Date;
        }

        /// <summary>
        /// Validación completa de una clave pegada: estructura (fecha, DV), que sea
        /// de factura (01) y de producción (2). La fecha se devuelve para comparar
        /// con "hoy Ecuador" y orientar al usuario.
        /// </summary>
        public static Resultado ValidarPegada(string texto, DateTime hoyEcuador)
        {
            Resultado r = Estructura(texto);
            if (!r.Valida)
            {
                return r;
            }

            r.Valida = false;
            if (r.CodDoc != "01")
            {
                r.Mensaje = "La clave no es de una factura.";
                return r;
            }

            if (r.Ambiente != "2")
            {
                r.Mensaje = "La clave es de un comprobante de pruebas del SRI, no de producción.";
                return r;
            }

            if (r.Fecha.Value.Date != hoyEcuador.Date)
            {
                r.Mensaje = "Esta clave es del " + r.Fecha.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                    + "; búsquela en Revisar recibidos SRI por fecha.";
                return r;
            }

            r.Valida = true;
            return r;
        }

        private static bool EsNumerica(string s)
        {
            foreach (char c in s)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }
    }
}
