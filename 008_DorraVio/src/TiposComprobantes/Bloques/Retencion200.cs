 /*
  * Carries one retention entry as five strings: codigo, codigoRetencion, baseImponible,
  * porcentajeRetener and valorRetenido, each behind a get/set pair. Nothing is parsed, so amounts
  * keep whatever format the caller supplies.
  */
 namespace DorraVio.TiposComprobantes.Bloques { 
     public class Retencion200 { 
        /// <summary>
        /// All fields are null until set, and the constructor assigns nothing.
        /// </summary>
        private string codigo ;
        private string codigoRetencion ;
        private string baseImponible ;
        private string porcentajeRetener ;
        private string valorRetenido ;

         public string getCodigo() {
             return codigo;
         }

         public void setCodigo(string codigo) {
             this.codigo = codigo;
         }

         public string getCodigoRetencion() {
             return codigoRetencion;
         }

         public void setCodigoRetencion(string codigoRetencion) {
             this.codigoRetencion = codigoRetencion;
         }

         public string getBaseImponible() {
             return baseImponible;
         }

         public void setBaseImponible(string baseImponible) {
             this.baseImponible = baseImponible;
         }

         public string getPorcentajeRetener() {
             return porcentajeRetener;
         }

         public void setPorcentajeRetener(string porcentajeRetener) {
             this.porcentajeRetener = porcentajeRetener;
         }

         public string getValorRetenido() {
             return valorRetenido;
         }

         public void setValorRetenido(string valorRetenido) {
             this.valorRetenido = valorRetenido;
         }


         public Retencion200() {
         }
     } 
} 
