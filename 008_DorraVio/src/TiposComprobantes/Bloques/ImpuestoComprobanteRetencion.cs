/*
 * Holds one ImpuestoComprobanteRetencion entry as eight strings: codigo, codigoRetencion,
 * baseImponible, porcentajeRetener, valorRetenido and three DocSustento fields. Each has a plain
 * get and set method. valorRetenido is not computed from baseImponible and porcentajeRetener here,
 * so whatever is set is what gets returned.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class ImpuestoComprobanteRetencion
    {
     
	private string codigo;//Obligatorio
	private string codigoRetencion;//Obligatorio
	private string baseImponible;//Obligatorio
	/// <summary>
	/// Kept as a string, so the percentage format, such as "10" or "10.00", is whatever the caller
	/// chose.
	/// </summary>
	private string porcentajeRetener;//Obligatorio
	/// <summary>
	/// Independent of the fields above; setting baseImponible or porcentajeRetener leaves this
	/// value unchanged.
	/// </summary>
	private string valorRetenido;//Obligatorio
    private string codDocSustento;//Obligatorio
    private string numDocSustento;//Obligatorio
    /// <summary>
    /// A date held as text, with no parsing or format check.
    /// </summary>
    private string fechaEmisionDocSustento;//Obligatorio

        public string getCodigo()
        {
            return codigo;
        }

        public void setCodigo(string codigo)
        {
            this.codigo = codigo;
        }

        public string getCodigoRetencion()
        {
            return codigoRetencion;
        }

        public void setCodigoRetencion(string codigoRetencion)
        {
            this.codigoRetencion = codigoRetencion;
        }

        public string getBaseImponible()
        {
            return baseImponible;
        }

        public void setBaseImponible(string baseImponible)
        {
            this.baseImponible = baseImponible;
        }

        public string getPorcentajeRetener()
        {
            return porcentajeRetener;
        }

        public void setPorcentajeRetener(string porcentajeRetener)
        {
            this.porcentajeRetener = porcentajeRetener;
        }

        public string getValorRetenido()
        {
            return valorRetenido;
        }

        public void setValorRetenido(string valorRetenido)
        {
            // Replaces the stored amount as given, and null and empty strings are accepted too.
            this.valorRetenido = valorRetenido;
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

        public string getFechaEmisionDocSustento()
        {
            return fechaEmisionDocSustento;
        }

        public void setFechaEmisionDocSustento(string fechaEmisionDocSustento)
        {
            this.fechaEmisionDocSustento = fechaEmisionDocSustento;
        }

    }
}
