/*
 * Carries what one internal step produced: a state string, the XML document, an authorization
 * number, the authorized document as text, and the raw reply objects of the reception and
 * batch-authorization services. Each setter stores the given reference unchanged, so later edits
 * to the XmlDocument or to a reply object show up here. Messages can only be appended.
 */
using System.Collections.Generic;
using System.Xml;
using DorraVio.SRI.Recepcion;
using DorraVio.SRI.Autorizacion;

namespace DorraVio.Respuesta
{
    /// <summary>
    /// Resultado de cada paso interno (firma, recepción, autorización): el estado, el documento
    /// XML del paso y, para la autorización, el comprobante autorizado como texto.
    /// </summary>
    public class RespuestaInterna
    {
        private string estadoComprobante;
        private XmlDocument comprobante;
        private string numeroAutorizacion;
        private string docAutorizado;
        /// <summary>
        /// The reception reply type comes from the Recepcion namespace and respuestaLote comes from
        /// Autorizacion, so both service replies can sit on one object.
        /// </summary>
        private respuestaSolicitud respuestaRecepcion;
        private respuestaLote respuestaLote;
        /// <summary>
        /// Starts empty and, having no setter, stays the same list object for the life of the
        /// instance; getMensajes hands out that live list.
        /// </summary>
        private List<MensajeGenerado> mensajes = new List<MensajeGenerado>();

        public string getEstadoComprobante()
        {
            return estadoComprobante;
        }

        public void setEstadoComprobante(string estadoComprobante)
        {
            this.estadoComprobante = estadoComprobante;
        }

        public XmlDocument getComprobante()
        {
            return comprobante;
        }

        public void setComprobante(XmlDocument comprobante)
        {
            this.comprobante = comprobante;
        }

        public string getNumeroAutorizacion()
        {
            return numeroAutorizacion;
        }

        public void setNumeroAutorizacion(string numeroAutorizacion)
        {
            this.numeroAutorizacion = numeroAutorizacion;
        }

        public string getDocAutorizado()
        {
            return docAutorizado;
        }

        public void setDocAutorizado(string docAutorizado)
        {
            this.docAutorizado = docAutorizado;
        }

        public respuestaSolicitud getRespuestaRecepcion()
        {
            return respuestaRecepcion;
        }

        public void setRespuestaRecepcion(respuestaSolicitud respuestaRecepcion)
        {
            this.respuestaRecepcion = respuestaRecepcion;
        }

        public respuestaLote getRespuestaLote()
        {
            return respuestaLote;
        }

        public void setRespuestaLote(respuestaLote respuestaLote)
        {
            this.respuestaLote = respuestaLote;
        }

        public List<MensajeGenerado> getMensajes()
        {
            return mensajes;
        }

        public void addMensaje(MensajeGenerado mensaje)
        {
            mensajes.Add(mensaje);
        }
    }
}
