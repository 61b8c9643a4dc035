using System;
using System.Collections.Generic;
using System.Text;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Extrae el RUC que un certificado tributario declara como su titular.
    /// Recibe texto y devuelve texto, sin depender del proveedor de cripto.
    /// </summary>
    public static class CertificadoSubject
    {
        /// <summary>
        /// Claves bajo las que el Subject puede declarar el RUC del titular.
        /// </summary>
        private static readonly string[] TiposSerialNumber =
        {
            "SERIALNUMBER",
            "SERIAL NUMBER",
            "OID.2.5.4.5",
            "2.5.4.5"
        };

        /// <summary>
        /// RUC del titular según el Subject del certificado, o null si no lo trae.
        /// </summary>
        public static string ExtraerRuc(string subject)
        {
            if (string.IsNullOrWhiteSpace(subject))
                return null;

            foreach (KeyValuePair<string, string> rdn in Rdns(subject))
            {
                bool esSerialNumber = false;
                for (int i = 0; i < TiposSerialNumber.Length; i++)
                {
                    if (string.Equals(rdn.Key, TiposSerialNumber[i], StringComparison.OrdinalIgnoreCase))
                    {
                        esSerialNumber = true;
                        break;
                    }
                }
                if (!esSerialNumber)
                    continue;

                string soloDigitos = SoloDigitos(rdn.Value);
                if (soloDigitos != null)
                    return soloDigitos;
            }

            return null;
        }

        /// <summary>
        /// Encadenado de los RDN de un DN, en el orden en que aparecen. Acepta el
        /// formato RFC 2253 —separados por coma o punto y coma— y el encadenado con
        /// "+" en un mismo componente; respeta las comillas y los escapes con
        /// backslash, de modo que una coma dentro de un nombre no parte el RDN.
        /// Cada par puede llevar espacio alrededor del cortador; se recortan.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> Rdns(string dn)
        {
            List<KeyValuePair<string, string>> resultado = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(dn))
                return resultado;

            StringBuilder componente = new StringBuilder();
            bool dentroDeComillas = false;

            for (int i = 0; i < dn.Length; i++)
            {
                char c = dn[i];

                // Con el escape con backslash se toma el carácter siguiente tal
                // cual, sin evaluarlo como cortador ni como comilla.
                if (c == '\\' && i + 1 < dn.Length)
                {
                    componente.Append(dn[i + 1]);
                    i++;
                    continue;
                }

                if (c == '"')
                {
                    dentroDeComillas = !dentroDeComillas;
                    continue;
                }

                if (!dentroDeComillas
                    && (c == ',' || c == ';' || c == '+'))
                {
                    Agregar(resultado, componente.ToString());
                    componente.Length = 0;
                    continue;
                }

                componente.Append(c);
            }

            Agregar(resultado, componente.ToString());
            return resultado;
        }

        private static void Agregar(List<KeyValuePair<string, string>> destino, string parte)
        {
            if (parte == null)
                return;

            int separador = parte.IndexOf('=');
            if (separador <= 0)
                return;

            string clave = parte.Substring(0, separador).Trim();
            string valor = parte.Substring(separador + 1).Trim();
            if (clave.Length == 0)
                return;

            destino.Add(new KeyValuePair<string, string>(clave, valor));
        }

        /// <summary>
        /// Conserva sólo los dígitos y toma el grupo que cuadra con la forma de un
        /// identificador tributario: 10 para cédula, 13 para RUC. Si el valor ya es
        /// puro dígitos de ese tamaño, vuelve tal cual.
        /// </summary>
        private static string SoloDigitos(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return null;

            string recortado = valor.Trim();
            if (EsCedulaORuc(recortado))
                return recortado;

            StringBuilder actual = new StringBuilder();
            for (int i = 0; i <= recortado.Length; i++)
            {
                if (i < recortado.Length && recortado[i] >= '0' && recortado[i] <= '9')
                {
                    actual.Append(recortado[i]);
                    continue;
                }

                if (actual.Length == 10 || actual.Length == 13)
                    return actual.ToString();

                actual.Length = 0;
            }

            return null;
        }

        private static bool EsCedulaORuc(string valor)
        {
            return valor != null
                && (valor.Length == 10 || valor.Length == 13)
                && EsIdentificador(valor);
        }

        private static bool EsIdentificador(string valor)
        {
            if (valor == null || valor.Length < 10 || valor.Length > 13)
                return false;

            for (int i = 0; i < valor.Length; i++)
            {
                if (valor[i] < '0' || valor[i] > '9')
                    return false;
            }
            return true;
        }

        /// <summary>Si el valor es un identificador tributario guardable (entre 10 y 13 dígitos).</summary>
        public static bool EsRucAlmacenable(string ruc)
        {
            return EsIdentificador(ruc);
        }

        /// <summary>
        /// Los RUC personales ecuatorianos son la cédula con "001" a la derecha: la
        /// empresa puede figurar con la forma larga y el certificado con la corta,
        /// o al revés, y ambos designan al mismo contribuyente.
        /// </summary>
        public static bool Corresponde(string rucCertificado, string rucEmpresa)
        {
            if (string.IsNullOrWhiteSpace(rucCertificado) || string.IsNullOrWhiteSpace(rucEmpresa))
                return false;

            string cert = rucCertificado.Trim();
            string empresa = rucEmpresa.Trim();

            if (string.Equals(cert, empresa, StringComparison.Ordinal))
                return true;

            if (cert.Length == 10 && empresa.Length == 13 && empresa.EndsWith("001", StringComparison.Ordinal))
                return string.Equals(cert, empresa.Substring(0, 10), StringComparison.Ordinal);

            if (empresa.Length == 10 && cert.Length == 13 && cert.EndsWith("001", StringComparison.Ordinal))
                return string.Equals(empresa, cert.Substring(0, 10), StringComparison.Ordinal);

            return false;
        }
    }
}
