/*
 * Collects the outcome of one comprobante as plain values: its state, access key, authorization
 * number and date, an identifier, whether mail was sent, the authorized XML text and a list of
 * messages. Each field starts at its type's default (null strings, false), except the list, which
 * starts empty so addMensaje works at once. The getters and setters do no checking or conversion,
 * and the authorization date is kept as text.
 */
using System.Collections.Generic;

namespace DorraVio.Respuesta
{
    /// <summary>
    /// Resultado de procesar un comprobante, tal como lo reciben los llamadores de BraneLia.
    /// </summary>
    public class Respuesta
    {
        private string estadoComprobante;
        private string claveAcceso;
        private string numeroAutorizacion;
        private string fechaAutorizacion;
        private string comprobanteID;
        /// <summary>
        /// Defaults to false, so it reads false unless a caller sets it.
        /// </summary>
        private bool correoEnviado;
        private string xmlAutorizado;
        private List<MensajeGenerado> mensajes = new List<MensajeGenerado>();

        public string getEstadoComprobante()
        {
            return estadoComprobante;
        }

        public void setEstadoComprobante(string estadoComprobante)
        {
            this.estadoComprobante = estadoComprobante;
        }

        public string getClaveAcceso()
        {
            return claveAcceso;
        }

        public void setClaveAcceso(string claveAcceso)
        {
            this.claveAcceso = claveAcceso;
        }

        public string getNumeroAutorizacion()
        {
            return numeroAutorizacion;
        }

        public void setNumeroAutorizacion(string numeroAutorizacion)
        {
            this.numeroAutorizacion = numeroAutorizacion;
        }

        public string getFechaAutorizacion()
        {
            return fechaAutorizacion;
        }

        public void setFechaAutorizacion(string fechaAutorizacion)
        {
            this.fechaAutorizacion = fechaAutorizacion;
        }

        public string getComprobanteID()
        {
            return comprobanteID;
        }

        public void setComprobanteID(string comprobanteID)
        {
            this.comprobanteID = comprobanteID;
        }

        public bool getCorreoEnviado()
        {
            return correoEnviado;
        }

        public void setCorreoEnviado(bool correoEnviado)
        {
            this.correoEnviado = correoEnviado;
        }

        // El XML autorizado devuelto por el SRI, como texto.
        public void setXmlAutorizado(string xmlAutorizado)
        {
            this.xmlAutorizado = xmlAutorizado;
        }

        /// <summary>
        /// Returns the live list, not a copy, so items a caller adds or removes here change this
        /// object's messages.
        /// </summary>
        public List<MensajeGenerado> getMensajes()
        {
            return mensajes;
        }

        /// <summary>
        /// Swaps in the caller's list object; passing null makes getMensajes return null and
        /// addMensaje throw NullReferenceException.
        /// </summary>
        public void setMensajes(List<MensajeGenerado> mensajes)
        {
            this.mensajes = mensajes;
        }

        /// <summary>
        /// Appends at the end with no duplicate check, so messages keep the order in which they
        /// were added.
        /// </summary>
        public void addMensaje(MensajeGenerado mensaje)
        {
            mensajes.Add(mensaje);
        }
    }
}
