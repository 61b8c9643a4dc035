using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace SignalRBridge
{
    /// <summary>
    /// Re-encadena <see cref="ServicePointManager.ServerCertificateValidationCallback"/> para
    /// que cada conexion HTTPS hacia un host fijado pase tambien por <see cref="TlsPinningPolicy"/>.
    ///
    /// Comportamiento cuando el pin no coincide:
    ///   * RECHAZO: motivo en un mensaje unico por el delegado de log (`_log`).
    ///
    /// Toda la politica vive aqui, en un punto: el llamador pasa UNA policy ya armada y UN
    /// delegado de log.
    /// </summary>
    public static class TlsPinningInstalador
    {
        private static readonly object _lock = new object();
        private static TlsPinningPolicy _politica;          // guardado por _lock
        private static RemoteCertificateValidationCallback _previo;  // guardado por _lock
        private static Action<string> _log;                 // guardado por _lock
        private static bool _instalado;                     // guardado por _lock

        // Avisos por clave (anti-spam): un host que falla en cada conexion no debe inundar el
        // registro. Solo se avisa una vez por ventana.
        private static readonly Dictionary<string, DateTime> _ultimoAviso =
            new Dictionary<string, DateTime>(StringComparer.Ordinal); // guardado por _lock
        private static readonly TimeSpan _intervaloAviso = TimeSpan.FromMinutes(5);

        /// <summary>
        /// True si ya se ejecuto <see cref="Instalar"/>.
        /// </summary>
        public static bool Instalado
        {
            get { lock (_lock) { return _instalado; } }
        }

        /// <summary>
        /// Instala la validacion fijada conservando el validador previo. Si ya estaba instalada
        /// no vuelve a encadenar. La policy y el log se actualizan en cada llamada.
        /// </summary>
        public static void Instalar(TlsPinningPolicy politica, Action<string> logRechazo)
        {
            if (politica == null) throw new ArgumentNullException("politica");

            lock (_lock)
            {
                _politica = politica;
                _log = logRechazo;
                if (_instalado) { return; }

                _previo = ServicePointManager.ServerCertificateValidationCallback;
                ServicePointManager.ServerCertificateValidationCallback = Validar;
                _instalado = true;
            }
        }

        /// <summary>
        /// Host de la solicitud de red que se esta validando (HttpWebRequest o WebRequest);
        /// null si no se puede determinar.
        /// </summary>
        public static string HostDe(object sender)
        {
            try
            {
                HttpWebRequest desktop = sender as HttpWebRequest;
                if (desktop != null)
                {
                    Uri direccionFinal = desktop.Address ?? desktop.RequestUri;
                    return direccionFinal == null ? null : direccionFinal.Host;
                }
                WebRequest generica = sender as WebRequest;
                if (generica != null && generica.RequestUri != null) { return generica.RequestUri.Host; }
            }
            catch { }
            return null;
        }

        /// <summary>Validador instalado en ServicePointManager: encadena el previo y, si el host
        /// esta fijado, evalua el pin.</summary>
        private static bool Validar(object sender, X509Certificate certificado, X509Chain cadena, SslPolicyErrors errores)
        {
            TlsPinningPolicy politica;
            RemoteCertificateValidationCallback previo;
            lock (_lock) { politica = _politica; previo = _previo; }

            string host = HostDe(sender);
            bool fijado;
            try { fijado = politica != null && host != null && politica.EsHostFijado(host); }
            catch { fijado = false; }

            if (!fijado)
            {
                // Host no fijado: se delega al validador previo o, sin previo, a la validacion
                // del sistema. Una excepcion del validador previo se toma como rechazo.
                if (previo != null)
                {
                    try { return previo(sender, certificado, cadena, errores); }
                    catch { return false; }
                }
                return errores == SslPolicyErrors.None;
            }

            TlsPinResultado r;
            try
            {
                r = politica.Evaluar(host, errores, cadena);
            }
            catch (Exception ex)
            {
                // Falla propia en un camino sensible: rechazo por defecto.
                r = new TlsPinResultado(TlsPinDecision.RechazadoSinPin, false,
                    "Host fijado " + host + ": error evaluando la cadena (" + ex.GetType().Name + ": " + ex.Message + ").");
            }

            if (!r.Permitido) { Avisar(host + "|" + r.Decision, "Fijacion TLS: conexion RECHAZADA. " + r.Motivo); }
            return r.Permitido;
        }

        /// <summary>Encola (sin bloquear el handshake) el aviso; el anti-spam es por clave y
        /// por ventana.</summary>
        private static void Avisar(string clave, string mensaje)
        {
            Action<string> log;
            lock (_lock)
            {
                DateTime ahora = DateTime.UtcNow;
                DateTime ultimo;
                if (_ultimoAviso.TryGetValue(clave, out ultimo) && ahora - ultimo < _intervaloAviso) { return; }
                _ultimoAviso[clave] = ahora;
                log = _log;
            }
            if (log == null) { return; }
            try
            {
                ThreadPool.QueueUserWorkItem(delegate(object _)
                {
                    try { log(mensaje); } catch { }
                });
            }
            catch { }
        }
    }
}
