/*
 * Holds one message as four plain strings behind get/set pairs, with no checks and no defaults
 * other than null. Respuesta and RespuestaInterna collect these in their message lists, and
 * RespuestaComprobanteLote keeps one as its general message, so all three share this one shape.
 */
namespace DorraVio.Respuesta
{
    /// <summary>
    /// Mensaje devuelto al llamador: el del SRI (identificador, texto, información adicional y
    /// tipo) o uno generado por la librería.
    /// </summary>
    public class MensajeGenerado
    {
        private string identificador;
        private string mensaje;
        private string informacionAdicional;
        private string tipo;

        /// <summary>
        /// Leaves all four parts null; fill them through the setters before reading them.
        /// </summary>
        public MensajeGenerado()
        {
        }

        /// <summary>
        /// Stores the four values exactly as given, so null or empty arguments stay null or empty.
        /// </summary>
        public MensajeGenerado(string identificador, string mensaje, string informacionAdicional, string tipo)
        {
            this.identificador = identificador;
            this.mensaje = mensaje;
            this.informacionAdicional = informacionAdicional;
            this.tipo = tipo;
        }

        public string getIdentificador()
        {
            return identificador;
        }

        public void setIdentificador(string identificador)
        {
            this.identificador = identificador;
        }

        public string getMensaje()
        {
            return mensaje;
        }

        public void setMensaje(string mensaje)
        {
            this.mensaje = mensaje;
        }

        public string getInformacionAdicional()
        {
            return informacionAdicional;
        }

        public void setInformacionAdicional(string informacionAdicional)
        {
            this.informacionAdicional = informacionAdicional;
        }

        public string getTipo()
        {
            return tipo;
        }

        public void setTipo(string tipo)
        {
            this.tipo = tipo;
        }
    }
}
