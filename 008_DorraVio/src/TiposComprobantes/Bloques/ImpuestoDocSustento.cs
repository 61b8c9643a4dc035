/*
 * Carries one ImpuestoDocSustento entry as five strings (codImpuestoDocSustento, codigoPorcentaje,
 * baseImponible, tarifa and valorImpuesto), each behind a get and set method. All of them start as
 * null and are stored unchanged, and no value is derived from another.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class ImpuestoDocSustento
    {
       
	private string codImpuestoDocSustento;//Obligatorio
	private string codigoPorcentaje;//Obligatorio	
	private string baseImponible;//Obligatorio
	private string tarifa;//Obligatorio
	/// <summary>
	/// Not calculated from baseImponible and tarifa; it holds only what setValorImpuesto last
	/// received.
	/// </summary>
	private string valorImpuesto;//Obligatorio		
        public string getCodImpuestoDocSustento()
        {
            return codImpuestoDocSustento;
        }

        public void setCodImpuestoDocSustento(string codImpuestoDocSustento)
        {
            this.codImpuestoDocSustento = codImpuestoDocSustento;
        }

        public string getCodigoPorcentaje()
        {
            return codigoPorcentaje;
        }

        public void setCodigoPorcentaje(string codigoPorcentaje)
        {
            this.codigoPorcentaje = codigoPorcentaje;
        }

        public string getBaseImponible()
        {
            return baseImponible;
        }

        public void setBaseImponible(string baseImponible)
        {
            this.baseImponible = baseImponible;
        }

        public string getTarifa()
        {
            return tarifa;
        }

        public void setTarifa(string tarifa)
        {
            this.tarifa = tarifa;
        }

        public string getValorImpuesto()
        {
            return valorImpuesto;
        }

        /// <summary>
        /// Overwrites the previous value without any check, so null or empty text is kept as it is.
        /// </summary>
        public void setValorImpuesto(string valorImpuesto)
        {
            this.valorImpuesto = valorImpuesto;
        }

    }
}
