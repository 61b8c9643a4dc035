/*
 * Stores one detalleImpuesto200 entry as five strings (codigo, codigoPorcentaje, tarifa,
 * baseImponibleReembolso and impuestoReembolso), with a get and set method for each. The explicit
 * empty constructor leaves every field null, so each value must be set before it can be read as
 * non-null.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
   public class detalleImpuesto200
   {		
	private string codigo;//Obligatorio
	private string codigoPorcentaje;//Obligatorio	
	private string tarifa;//Obligatorio
	private string baseImponibleReembolso;//Obligatorio
	/// <summary>
	/// Not derived from baseImponibleReembolso or tarifa; the class returns only what
	/// setImpuestoReembolso stored.
	/// </summary>
	private string impuestoReembolso;//Obligatorio		

        /// <summary>
        /// Does no initialization, so a new instance has all five fields null.
        /// </summary>
        public detalleImpuesto200()
        {
        }

        public string getCodigo()
        {
            return codigo;
        }

        public void setCodigo(string codigo)
        {
            this.codigo = codigo;
        }

        public string getCodigoPorcentaje()
        {
            return codigoPorcentaje;
        }

        public void setCodigoPorcentaje(string codigoPorcentaje)
        {
            this.codigoPorcentaje = codigoPorcentaje;
        }

        public string getTarifa()
        {
            return tarifa;
        }

        public void setTarifa(string tarifa)
        {
            this.tarifa = tarifa;
        }

        public string getBaseImponibleReembolso()
        {
            return baseImponibleReembolso;
        }

        public void setBaseImponibleReembolso(string baseImponibleReembolso)
        {
            this.baseImponibleReembolso = baseImponibleReembolso;
        }

        public string getImpuestoReembolso()
        {
            return impuestoReembolso;
        }

        public void setImpuestoReembolso(string impuestoReembolso)
        {
            this.impuestoReembolso = impuestoReembolso;
        }
    }
}
