/*
 * Holds the outgoing mail settings as fields with get/set pairs and no validation. Nothing is read
 * from configuration here, so each value stays null or false until a caller sets it.
 */
namespace DorraVio.Utiles
{
    /// <summary>
    /// Datos del servidor de correo con que se envían los comprobantes al cliente. El puerto se
    /// guarda como texto; quien lo usa lo convierte.
    /// </summary>
    public class ConfigCorreo
    {
        private string correoAsunto;
        private string correoHost;
        /// <summary>
        /// Text such as "587"; an empty or non-numeric value passes through unchecked and fails
        /// only where it is converted.
        /// </summary>
        private string correoPort;
        private string correoRemitente;
        /// <summary>
        /// Kept as an ordinary string in memory for as long as this object lives.
        /// </summary>
        private string correoPass;
        private bool sslHabilitado;

        public string getCorreoAsunto()
        {
            return correoAsunto;
        }

        public void setCorreoAsunto(string correoAsunto)
        {
            this.correoAsunto = correoAsunto;
        }

        public string getCorreoHost()
        {
            return correoHost;
        }

        public void setCorreoHost(string correoHost)
        {
            this.correoHost = correoHost;
        }

        public string getCorreoPort()
        {
            return correoPort;
        }

        public void setCorreoPort(string correoPort)
        {
            this.correoPort = correoPort;
        }

        public string getCorreoRemitente()
        {
            return correoRemitente;
        }

        public void setCorreoRemitente(string correoRemitente)
        {
            this.correoRemitente = correoRemitente;
        }

        public string getCorreoPass()
        {
            return correoPass;
        }

        public void setCorreoPass(string correoPass)
        {
            this.correoPass = correoPass;
        }

        /// <summary>
        /// Uses the "is" prefix for the boolean and defaults to false.
        /// </summary>
        public bool isSslHabilitado()
        {
            return sslHabilitado;
        }

        public void setSslHabilitado(bool sslHabilitado)
        {
            this.sslHabilitado = sslHabilitado;
        }
    }
}
