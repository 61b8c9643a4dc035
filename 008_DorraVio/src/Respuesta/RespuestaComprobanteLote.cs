/*
 * Holds a batch result: an error flag, one general message, the queried access key and a Respuesta
 * list. The first three can only be written here. The list starts empty, and callers fill it
 * through the reference that getRespuestas returns.
 */
using System.Collections.Generic;

namespace DorraVio.Respuesta
{
    /// <summary>
    /// Resultado de un lote: un error general o una Respuesta por comprobante.
    /// </summary>
    public class RespuestaComprobanteLote
    {
        private bool error;
        private MensajeGenerado mensajeGeneral;
        private string claveAccesoConsultada;
        private List<Respuesta> respuestas = new List<Respuesta>();

        public void setError(bool error)
        {
            this.error = error;
        }

        public void setMensajeGeneral(MensajeGenerado mensajeGeneral)
        {
            this.mensajeGeneral = mensajeGeneral;
        }

        public void setClaveAccesoConsultada(string claveAccesoConsultada)
        {
            this.claveAccesoConsultada = claveAccesoConsultada;
        }

        public List<Respuesta> getRespuestas()
        {
            return respuestas;
        }
    }
}
