/*
 * Holds one reimbursement line as plain strings, plus a list of detalleImpuesto200 entries.
 * Everything is exposed through get/set pairs that store and return values without validation or
 * conversion.
 */
using DorraVio.TiposComprobantes.Bloques; 
using System.Collections.Generic; 
 namespace DorraVio.TiposComprobantes.Bloques { 
     public class ReembolsoDetalle { 
        /// <summary>
        /// Every text field stays null until its setter is called. Codes, identifiers, dates and
        /// numbers are all kept exactly as the caller passed them.
        /// </summary>
        private string tipoIdentificacionProveedorReembolso ;
        private string identificacionProveedorReembolso ;
        private string codPaisPagoProveedorReembolso ;
        private string tipoProveedorReembolso ;
        private string codDocReembolso ;
        private string estabDocReembolso ;
        private string ptoEmiDocReembolso ;
        private string secuencialDocReembolso ;
        private string fechaEmisionDocReembolso ;
        private string numeroAutorizacionDocReemb ;
        private List<detalleImpuesto200> detalleImpuesto200s ;

         public ReembolsoDetalle() {
           // The list starts empty, so a new object returns a usable list instead of null.
           detalleImpuesto200s = new List<detalleImpuesto200>();
         }
        
        public List<detalleImpuesto200> getDetalleImpuesto200() {
            // Returns the stored list itself, so items the caller adds to it change this object's
            // contents.
            return detalleImpuesto200s;
        }

        public void setDetalleImpuesto200(List<detalleImpuesto200> detalleImpuesto200s) {
            // Replaces the list reference instead of copying the items. Passing null makes the
            // getter return null from then on.
            this.detalleImpuesto200s = detalleImpuesto200s;
        }

        public string getTipoIdentificacionProveedorReembolso() {
            return tipoIdentificacionProveedorReembolso;
        }

        public void setTipoIdentificacionProveedorReembolso(string tipoIdentificacionProveedorReembolso) {
            this.tipoIdentificacionProveedorReembolso = tipoIdentificacionProveedorReembolso;
        }

        public string getIdentificacionProveedorReembolso() {
            return identificacionProveedorReembolso;
        }

        public void setIdentificacionProveedorReembolso(string identificacionProveedorReembolso) {
            this.identificacionProveedorReembolso = identificacionProveedorReembolso;
        }

        public string getCodPaisPagoProveedorReembolso() {
            return codPaisPagoProveedorReembolso;
        }

        public void setCodPaisPagoProveedorReembolso(string codPaisPagoProveedorReembolso) {
            this.codPaisPagoProveedorReembolso = codPaisPagoProveedorReembolso;
        }

        public string getTipoProveedorReembolso() {
            return tipoProveedorReembolso;
        }

        public void setTipoProveedorReembolso(string tipoProveedorReembolso) {
            this.tipoProveedorReembolso = tipoProveedorReembolso;
        }

        public string getCodDocReembolso() {
            return codDocReembolso;
        }

        public void setCodDocReembolso(string codDocReembolso) {
            this.codDocReembolso = codDocReembolso;
        }

        public string getEstabDocReembolso() {
            return estabDocReembolso;
        }

        public void setEstabDocReembolso(string estabDocReembolso) {
            this.estabDocReembolso = estabDocReembolso;
        }

        public string getPtoEmiDocReembolso() {
            return ptoEmiDocReembolso;
        }

        public void setPtoEmiDocReembolso(string ptoEmiDocReembolso) {
            this.ptoEmiDocReembolso = ptoEmiDocReembolso;
        }

        public string getSecuencialDocReembolso() {
            return secuencialDocReembolso;
        }

        public void setSecuencialDocReembolso(string secuencialDocReembolso) {
            this.secuencialDocReembolso = secuencialDocReembolso;
        }

        public string getFechaEmisionDocReembolso() {
            return fechaEmisionDocReembolso;
        }

        public void setFechaEmisionDocReembolso(string fechaEmisionDocReembolso) {
            this.fechaEmisionDocReembolso = fechaEmisionDocReembolso;
        }

        public string getNumeroAutorizacionDocReemb() {
            return numeroAutorizacionDocReemb;
        }

        public void setNumeroAutorizacionDocReemb(string numeroAutorizacionDocReemb) {
            this.numeroAutorizacionDocReemb = numeroAutorizacionDocReemb;
        }

    } 
} 
