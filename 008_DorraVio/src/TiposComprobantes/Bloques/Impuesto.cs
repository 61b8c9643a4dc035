/*
 * Represents one Impuesto entry as five strings: codigo, codigoPorcentaje, tarifa, baseImponible
 * and valor. The getters and setters only store and return them. valor is not computed from
 * baseImponible and tarifa, so the caller must supply all five consistently.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class Impuesto
    {
      
	private string codigo;//Obligatorio
	private string codigoPorcentaje;//Obligatorio	
	private string tarifa;//Obligatorio
	private string baseImponible;//Obligatorio
	/// <summary>
	/// Filled in only by setValor; no arithmetic ties it to baseImponible or tarifa.
	/// </summary>
	private string valor;//Obligatorio		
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

        public string getBaseImponible()
        {
            return baseImponible;
        }

        public void setBaseImponible(string baseImponible)
        {
            this.baseImponible = baseImponible;
        }

        public string getValor()
        {
            return valor;
        }

        public void setValor(string valor)
        {
            this.valor = valor;
        }

    }
}
