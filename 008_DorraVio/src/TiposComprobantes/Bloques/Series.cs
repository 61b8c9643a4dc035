 /*
  * Holds four text values for one item, codigo, serie, modelo and caducidad, behind plain get/set
  * pairs.
  */
 namespace DorraVio.TiposComprobantes.Bloques { 
     public class Series { 
        private string codigo ;
        private string serie ;
        private string modelo ;
        /// <summary>
        /// caducidad is stored as text, not as a date, so its format is whatever the caller sets.
        /// It stays null until set.
        /// </summary>
        private string caducidad ;

         public string getCodigo() {
             return codigo;
         }

         public void setCodigo(string codigo) {
             this.codigo = codigo;
         }

         public string getSerie() {
             return serie;
         }

         public void setSerie(string serie) {
             this.serie = serie;
         }

         public string getModelo() {
             return modelo;
         }

         public void setModelo(string modelo) {
             this.modelo = modelo;
         }

         public string getCaducidad() {
             return caducidad;
         }

         public void setCaducidad(string caducidad) {
             this.caducidad = caducidad;
         }

         public Series() {
         }
     } 
} 
