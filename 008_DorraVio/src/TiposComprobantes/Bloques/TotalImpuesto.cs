 /*
  * Stores one tax total line as six strings: codigo, codigoPorcentaje, descuentoAdicional,
  * baseImponible, tarifa and valor. Each is reached through a get/set pair, with no calculation
  * between them.
  */
 namespace DorraVio.TiposComprobantes.Bloques { 
     public class TotalImpuesto { 
        private string codigo ;
        private string codigoPorcentaje ;
        private string descuentoAdicional ;
        private string baseImponible ;
        private string tarifa ;
        /// <summary>
        /// Nothing here links valor to baseImponible and tarifa. Each field holds exactly what was
        /// set, and every field is null until then.
        /// </summary>
        private string valor ;

         public string getCodigo() {
             return codigo;
         }

         public void setCodigo(string codigo) {
             this.codigo = codigo;
         }

         public string getCodigoPorcentaje() {
             return codigoPorcentaje;
         }

         public void setCodigoPorcentaje(string codigoPorcentaje) {
             this.codigoPorcentaje = codigoPorcentaje;
         }

         public string getBaseImponible() {
             return baseImponible;
         }

         public void setBaseImponible(string baseImponible) {
             this.baseImponible = baseImponible;
         }

         public string getValor() {
             return valor;
         }

         public void setValor(string valor) {
             this.valor = valor;
         }

         public string getDescuentoAdicional() {
             return descuentoAdicional;
         }

         public void setDescuentoAdicional(string descuentoAdicional) {
             this.descuentoAdicional = descuentoAdicional;
         }

         public string getTarifa() {
             return tarifa;
         }

         public void setTarifa(string tarifa) {
             this.tarifa = tarifa;
         }


         public TotalImpuesto() {
         }
     } 
} 
