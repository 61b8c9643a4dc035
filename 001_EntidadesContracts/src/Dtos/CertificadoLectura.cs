using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Resultado de leer un .p12 ya decodificado. El campo Rechazo clasifica un
    /// fallo esperado para que el llamador pueda reaccionar sin comparar textos.
    /// </summary>
    public sealed class CertificadoLectura
    {
        public bool Valido { get; set; }

        /// <summary>Causa estructurada del rechazo.</summary>
        public CertificadoRechazo Rechazo { get; set; }

        /// <summary>Código estable para presentar el rechazo sin revelar causas internas.</summary>
        public string Code
        {
            get
            {
                switch (Rechazo)
                {
                    case CertificadoRechazo.TamanoExcedido:
                        return "PAYLOAD_TOO_LARGE";
                    case CertificadoRechazo.None:
                        return null;
                    default:
                        return "INVALID_INPUT";
                }
            }
        }

        /// <summary>Mensaje legible con la causa del rechazo.</summary>
        public string Mensaje { get; set; }

        public string Issuer { get; set; }
        public string Subject { get; set; }
        public string SerialNumber { get; set; }

        /// <summary>Huella digital del certificado del titular.</summary>
        public string Thumbprint { get; set; }

        public DateTime? NotBefore { get; set; }
        public DateTime? NotAfter { get; set; }

        /// <summary>Si el .p12 incluye la llave privada.</summary>
        public bool TieneClavePrivada { get; set; }

        /// <summary>
        /// RUC del titular según el Subject del certificado, o null si no lo
        /// declara.
        /// </summary>
        public string RucCertificado { get; set; }

        /// <summary>Días que faltan para el vencimiento.</summary>
        public int? DiasParaVencer { get; set; }

        public static CertificadoLectura Rechazar(CertificadoRechazo causa, string mensaje)
        {
            return new CertificadoLectura { Valido = false, Rechazo = causa, Mensaje = mensaje };
        }
    }

    /// <summary>Causa estructurada del rechazo de un certificado.</summary>
    public enum CertificadoRechazo
    {
        None,
        TamanoExcedido
    }
}
