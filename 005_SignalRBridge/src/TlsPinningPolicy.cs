using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SignalRBridge
{
    /// <summary>Decisiones posibles al evaluar una conexion hacia un host fijado.</summary>
    public enum TlsPinDecision
    {
        /// <summary>Host no fijado: no se evaluo nada y se delega a la validacion normal.</summary>
        Delegado,
        /// <summary>Host fijado: la validacion normal pasa Y hay un pin valido en la cadena.</summary>
        Aceptado,
        /// <summary>Host fijado: la validacion normal del sistema fallo. NUNCA se "repara" con
        /// el pin solo: un pin no remplaza la confianza.</summary>
        RechazadoErroresPolitica,
        /// <summary>Host fijado: la validacion fue correcta pero ningun certificado de la cadena
        /// coincide con un pin (posible proxy TLS de inspeccion o CA ajena).</summary>
        RechazadoSinPin
    }

    /// <summary>Resultado de evaluar la politica para un certificado.</summary>
    public sealed class TlsPinResultado
    {
        public TlsPinResultado(TlsPinDecision decision, bool permitido, string motivo)
        {
            Decision = decision;
            Permitido = permitido;
            Motivo = motivo;
        }

        public TlsPinDecision Decision { get; }
        public bool Permitido { get; }
        public string Motivo { get; }
    }

    /// <summary>
    /// Fijacion de certificado (SPKI pinning) para los hosts configurados.
    ///
    /// Formato del pin: base64 del SHA-256 de la estructura SubjectPublicKeyInfo (SPKI) del
    /// certificado, 32 bytes.
    ///
    /// Reglas de evaluacion:
    ///   1. Todo host fijado PRIMERO tiene que pasar la validacion normal del sistema. El pin
    ///      agrega un criterio, jamas relaja uno.
    ///   2. Una vez validada la cadena, alcanza con que UN certificado de la cadena este en la
    ///      politica.
    ///   3. Hosts no fijados: se delega a la validacion normal.
    /// </summary>
    public sealed class TlsPinningPolicy
    {
        private readonly string[] _dominios;
        private readonly HashSet<string> _pines;

        /// <summary>Dominios fijados por defecto: cada uno cubre tambien sus subdominios.</summary>
        public static readonly string[] DominiosBradaren = new string[]
        {
            "servicio.example"
        };

        /// <summary>Pines SPKI SHA-256 (base64) de la politica por defecto.</summary>
        public static readonly string[] PinesBradaren = new string[]
        {
            "C5+lpZ7tcVwmwQIMcRtPbsQtWLABXhQzejna0wHFr8M=",
            "diGVwiVYbubAI3RW4hB9xU8e/CH2GnkuvVFZE8zmgzI=",
            "sCkq5UWXjg+7mKu9lMhhYF5bGLsy7VI/UNW3tccdR7w=",
            "fk6IOKit1ild5647BH06ujSIq5XbCgqlbYl6ANhhi88=",
            "x4QzPSC810K5/cMjb05Qm4k3Bw5zBn4lTdO/nEW/Td4=",
            "ICGRfpgmOUXIWcQ/HXPLQTkFPEFPoDyjvH7ohhQpjzs="
        };

        private static readonly TlsPinningPolicy _bradaren = new TlsPinningPolicy(DominiosBradaren, PinesBradaren);

        /// <summary>Politica por defecto.</summary>
        public static TlsPinningPolicy Bradaren { get { return _bradaren; } }

        /// <summary>
        /// Crea la politica.
        ///   dominios: hosts fijados, insensible a mayusculas; cada uno cubre el host exacto y
        ///     TODOS sus subdominios. Vacio => nada se fija.
        ///   pinesSpkiSha256Base64: pines SHA-256 del SPKI, base64 de 32 bytes. Se validan AL
        ///     CONSTRUIR.
        /// </summary>
        public TlsPinningPolicy(IEnumerable<string> dominios, IEnumerable<string> pinesSpkiSha256Base64)
        {
            if (dominios == null) throw new ArgumentNullException("dominios");
            if (pinesSpkiSha256Base64 == null) throw new ArgumentNullException("pinesSpkiSha256Base64");

            List<string> listaDominios = new List<string>();
            foreach (string d in dominios)
            {
                string normalizado = NormalizarHost(d);
                if (normalizado.Length > 0) { listaDominios.Add(normalizado); }
            }
            _dominios = listaDominios.ToArray();

            _pines = new HashSet<string>(StringComparer.Ordinal);
            foreach (string p in pinesSpkiSha256Base64)
            {
                if (string.IsNullOrWhiteSpace(p)) { continue; }
                byte[] hash;
                try { hash = Convert.FromBase64String(p.Trim()); }
                catch (FormatException) { throw new ArgumentException("Pin no es base64: " + p, "pinesSpkiSha256Base64"); }
                if (hash.Length != 32) { throw new ArgumentException("Pin no mide 32 bytes (SHA-256): " + p, "pinesSpkiSha256Base64"); }
                _pines.Add(Convert.ToBase64String(hash)); // forma canonica
            }

            if (_dominios.Length > 0 && _pines.Count == 0)
            {
                throw new ArgumentException("Hay dominios fijados sin ningun pin.", "pinesSpkiSha256Base64");
            }
        }

        /// <summary>Hosts (ya normalizados) cubiertos por la politica.</summary>
        public IReadOnlyList<string> Dominios { get { return _dominios; } }

        /// <summary>Cantidad de pines cargados.</summary>
        public int CantidadPines { get { return _pines.Count; } }

        /// <summary>True si <paramref name="host"/> es uno de los hosts fijados (o subdominio).</summary>
        public bool EsHostFijado(string host)
        {
            string h = NormalizarHost(host);
            if (h.Length == 0 || EsLoopback(h)) { return false; }
            foreach (string d in _dominios)
            {
                if (h == d) { return true; }
                if (h.Length > d.Length && h.EndsWith("." + d, StringComparison.Ordinal)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Evalua el resultado de la validacion normal del sistema junto con los certificados de
        /// la cadena.
        /// </summary>
        public TlsPinResultado Evaluar(string host, SslPolicyErrors errores, IEnumerable<X509Certificate2> cadena)
        {
            if (!EsHostFijado(host)) { return Delegar(errores); }

            if (errores != SslPolicyErrors.None)
            {
                return new TlsPinResultado(TlsPinDecision.RechazadoErroresPolitica, false,
                    "Host fijado " + host + ": la validacion del sistema fallo (" + errores + ").");
            }

            List<string> vistos = new List<string>();
            if (cadena != null)
            {
                foreach (X509Certificate2 c in cadena)
                {
                    if (c == null) { continue; }
                    string pin;
                    try { pin = CalcularPinSpki(c); }
                    catch (Exception ex) { vistos.Add(c.Subject + " [SPKI ilegible: " + ex.Message + "]"); continue; }
                    if (_pines.Contains(pin))
                    {
                        return new TlsPinResultado(TlsPinDecision.Aceptado, true,
                            "Host fijado " + host + ": pin presente (" + c.Subject + ").");
                    }
                    vistos.Add(c.Subject + " [" + pin + "]");
                }
            }

            return new TlsPinResultado(TlsPinDecision.RechazadoSinPin, false,
                "Host fijado " + host + ": la cadena no contiene ninguna raiz fijada (posible proxy de inspeccion TLS o CA ajena). Cadena: " +
                (vistos.Count == 0 ? "(vacia)" : string.Join(" <- ", vistos.ToArray())));
        }

        /// <summary>
        /// Sobrecarga para el validador de ServicePointManager (<c>X509Chain</c>): extrae los
        /// certificados de la cadena construida por el sistema y delega en la evaluacion pura.
        /// </summary>
        public TlsPinResultado Evaluar(string host, SslPolicyErrors errores, X509Chain cadena)
        {
            List<X509Certificate2> certs = new List<X509Certificate2>();
            if (cadena != null)
            {
                foreach (X509ChainElement e in cadena.ChainElements) { certs.Add(e.Certificate); }
            }
            return Evaluar(host, errores, certs);
        }

        private static TlsPinResultado Delegar(SslPolicyErrors errores)
        {
            bool permitido = (errores == SslPolicyErrors.None);
            return new TlsPinResultado(TlsPinDecision.Delegado, permitido,
                permitido ? "Host no fijado: validacion normal correcta." : "Host no fijado: validacion normal fallo (" + errores + ").");
        }

        /// <summary>
        /// Pin canonico de un certificado: base64(SHA-256(SubjectPublicKeyInfo)).
        /// </summary>
        public static string CalcularPinSpki(X509Certificate2 cert)
        {
            if (cert == null) throw new ArgumentNullException("cert");
            byte[] spki = ExtraerSpkiDer(cert.RawData);
            using (SHA256 sha = SHA256.Create()) { return Convert.ToBase64String(sha.ComputeHash(spki)); }
        }

        /// <summary>
        /// Extrae el TLV completo del SubjectPublicKeyInfo (SPKI) de un certificado DER. Ruta:
        /// Certificate > TBSCertificate > campo opcional version [0] > serialNumber >
        /// signatureAlgorithm > issuer > validity > subject > SPKI.
        /// </summary>
        public static byte[] ExtraerSpkiDer(byte[] certDer)
        {
            if (certDer == null) throw new ArgumentNullException("certDer");

            int pos = 0, inicioContenido, largo;
            // Certificate -> TBSCertificate
            LeerTlv(certDer, ref pos, 0x30, out inicioContenido, out largo);
            pos = inicioContenido;
            // TBSCertificate -> prologos hasta SPKI
            LeerTlv(certDer, ref pos, 0x30, out inicioContenido, out largo);
            int finTbs = inicioContenido + largo;
            pos = inicioContenido;
            if (pos < finTbs && certDer[pos] == 0xA0) { SaltarTlv(certDer, ref pos); } // version [0]
            SaltarTlv(certDer, ref pos); // serialNumber
            SaltarTlv(certDer, ref pos); // signatureAlgorithm
            SaltarTlv(certDer, ref pos); // issuer
            SaltarTlv(certDer, ref pos); // validity
            SaltarTlv(certDer, ref pos); // subject

            // SPKI: la lista completa SEQUENCE { AlgorithmIdentifier, BIT STRING }
            int inicioSpki = pos;
            LeerTlv(certDer, ref pos, 0x30, out inicioContenido, out largo);
            int finSpki = inicioContenido + largo;
            if (finSpki > finTbs) { throw new CryptographicException("SPKI fuera del TBSCertificate."); }

            byte[] spki = new byte[finSpki - inicioSpki];
            Buffer.BlockCopy(certDer, inicioSpki, spki, 0, spki.Length);
            return spki;
        }

        private static void SaltarTlv(byte[] der, ref int pos)
        {
            int inicioContenido, largo;
            LeerTlv(der, ref pos, -1, out inicioContenido, out largo);
            pos = inicioContenido + largo;
        }

        /// <summary>Lee etiqueta y longitud de un TLV DER (etiquetaEsperada &lt; 0 = cualquiera).</summary>
        private static void LeerTlv(byte[] der, ref int pos, int etiquetaEsperada, out int inicioContenido, out int largo)
        {
            if (pos >= der.Length) { throw new CryptographicException("DER truncado."); }
            int etiqueta = der[pos++];
            if (etiquetaEsperada >= 0 && etiqueta != etiquetaEsperada)
            {
                throw new CryptographicException("DER inesperado: etiqueta 0x" + etiqueta.ToString("X2") + ".");
            }
            if (pos >= der.Length) { throw new CryptographicException("DER truncado."); }
            int primero = der[pos++];
            if (primero < 0x80)
            {
                largo = primero;
            }
            else
            {
                int cantidadBytes = primero & 0x7F;
                if (cantidadBytes == 0 || cantidadBytes > 4) { throw new CryptographicException("Longitud DER no soportada."); }
                largo = 0;
                for (int i = 0; i < cantidadBytes; i++)
                {
                    if (pos >= der.Length) { throw new CryptographicException("DER truncado."); }
                    largo = (largo << 8) | der[pos++];
                }
                if (largo < 0) { throw new CryptographicException("Longitud DER invalida."); }
            }
            if (largo > der.Length - pos) { throw new CryptographicException("DER truncado."); }
            inicioContenido = pos;
        }

        private static string NormalizarHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host)) { return ""; }
            string h = host.Trim().ToLowerInvariant();
            if (h.StartsWith("[", StringComparison.Ordinal) && h.EndsWith("]", StringComparison.Ordinal))
            {
                h = h.Substring(1, h.Length - 2);
            }
            return h.TrimEnd('.');
        }

        private static bool EsLoopback(string hostNormalizado)
        {
            if (hostNormalizado == "localhost" || hostNormalizado.EndsWith(".localhost", StringComparison.Ordinal)) { return true; }
            IPAddress ip;
            return IPAddress.TryParse(hostNormalizado, out ip) && IPAddress.IsLoopback(ip);
        }
    }
}
