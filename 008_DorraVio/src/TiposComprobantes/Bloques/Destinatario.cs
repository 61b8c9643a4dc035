/*
 * Holds the data of one Destinatario as plain strings, plus a list of DetalleGuiaRemision lines,
 * all exposed through get and set method pairs. The constructor creates the line list empty, so
 * getDetalles returns a live list that callers can add to directly. setDetalles swaps in the
 * caller's own list reference instead. No field is parsed or validated, the required and optional
 * markers beside the fields are not enforced, and each value is held exactly as set, null
 * included.
 */
using System.Collections.Generic;

namespace DorraVio.TiposComprobantes.Bloques
{
    public class Destinatario
    {
        /// <summary>
        /// Like every string field here, this starts as null until its setter runs; the required
        /// marker is only a note and is never checked.
        /// </summary>
        private string identificacionDestinatario;//Obligatorio
        private string razonSocialDestinatario;//Obligatorio
        private string dirDestinatario;//Obligatorio
        private string motivoTraslado;//Obligatorio
        /// <summary>
        /// The optional fields from here down stay null unless they are set, so any code reading
        /// them has to handle null for each one.
        /// </summary>
        private string docAduaneroUnico;//Opcional
        private string codEstabDestino;//Opcional
        private string ruta;//Opcional
        private string codDocSustento;//Opcional
        private string numDocSustento;//Opcional
        private string numAutDocSustento;//Opcional
        /// <summary>
        /// Kept as a string, so this class imposes no date format and checks none.
        /// </summary>
        private string fechaEmisionDocSustento;//Opcional
        /// <summary>
        /// Initialized in the constructor rather than here, and setDetalles can later replace it
        /// with null if null is passed.
        /// </summary>
        private List<DetalleGuiaRemision> detalles;

        /// <summary>
        /// Creating the list up front lets callers append lines through getDetalles without testing
        /// for null first.
        /// </summary>
        public Destinatario() {
            detalles = new List<DetalleGuiaRemision>();
        }
       
        public string getIdentificacionDestinatario()
        {
            return identificacionDestinatario;
        }

        public void setIdentificacionDestinatario(string identificacionDestinatario)
        {
            this.identificacionDestinatario = identificacionDestinatario;
        }

        public string getDirDestinatario()
        {
            return dirDestinatario;
        }

        public void setDirDestinatario(string dirDestinatario)
        {
            this.dirDestinatario = dirDestinatario;
        }

        public string getMotivoTraslado()
        {
            return motivoTraslado;
        }

        public void setMotivoTraslado(string motivoTraslado)
        {
            this.motivoTraslado = motivoTraslado;
        }

        public string getDocAduaneroUnico()
        {
            return docAduaneroUnico;
        }

        public void setDocAduaneroUnico(string docAduaneroUnico)
        {
            this.docAduaneroUnico = docAduaneroUnico;
        }

        public string getCodEstabDestino()
        {
            return codEstabDestino;
        }

        public void setCodEstabDestino(string codEstabDestino)
        {
            this.codEstabDestino = codEstabDestino;
        }

        public string getRuta()
        {
            return ruta;
        }

        public void setRuta(string ruta)
        {
            this.ruta = ruta;
        }

        public string getCodDocSustento()
        {
            return codDocSustento;
        }

        public void setCodDocSustento(string codDocSustento)
        {
            this.codDocSustento = codDocSustento;
        }

        public string getNumDocSustento()
        {
            return numDocSustento;
        }

        public void setNumDocSustento(string numDocSustento)
        {
            this.numDocSustento = numDocSustento;
        }

        public string getNumAutDocSustento()
        {
            return numAutDocSustento;
        }

        public void setNumAutDocSustento(string numAutDocSustento)
        {
            this.numAutDocSustento = numAutDocSustento;
        }

        public string getFechaEmisionDocSustento()
        {
            return fechaEmisionDocSustento;
        }

        public void setFechaEmisionDocSustento(string fechaEmisionDocSustento)
        {
            this.fechaEmisionDocSustento = fechaEmisionDocSustento;
        }

        /// <summary>
        /// Returns the stored reference itself, so adding or removing items through it changes this
        /// recipient's lines.
        /// </summary>
        public List<DetalleGuiaRemision> getDetalles()
        {
            return detalles;
        }

        /// <summary>
        /// Keeps the passed reference, not a copy, so later changes the caller makes to that list
        /// show up here; passing null replaces the empty list with null.
        /// </summary>
        public void setDetalles(List<DetalleGuiaRemision> detalles)
        {
            this.detalles = detalles;
        }

        public string getRazonSocialDestinatario()
        {
            return razonSocialDestinatario;
        }

        public void setRazonSocialDestinatario(string razonSocialDestinatario)
        {
            this.razonSocialDestinatario = razonSocialDestinatario;
        }
    }
}
