/*
 * Holds one DocumentoSustentoRetencion2 record as seventeen string fields, each with a get and set
 * method. The fields cover codes, document numbers, dates and several totals. Nothing is parsed,
 * computed or validated: totals are not checked against each other, dates keep whatever format the
 * caller used, and every field stays null until it is set.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class DocumentoSustentoRetencion2
    {
     
	private string codSustento;//Obligatorio
	private string codDocSustento;//Obligatorio
	private string numDocSustento;//Obligatorio
	/// <summary>
	/// Dates are plain strings here; the class neither parses them nor compares the emission and
	/// registration dates.
	/// </summary>
	private string fechaEmisionDocSustento;//Obligatorio
	/// <summary>
	/// Optional fields such as this one stay null when never set, so callers must test for null
	/// before using them.
	/// </summary>
	private string fechaRegistroContable;//Opcional
	private string numAutDocSustento;	//Opcional
    /// <summary>
    /// This field is marked required, but like every field here it is never checked, so an unset
    /// value reaches readers as null.
    /// </summary>
    private string pagoLocExt;//Obligatorio
    /// <summary>
    /// The fields from here to totalImpuestoReembolso are all optional and independent; setting one
    /// does not set or clear any other.
    /// </summary>
    private string tipoRegi;//Opcional
    private string paisEfecPago;//Opcional
    private string aplicConvDobTrib;//Opcional
    private string pagExtSujRetNorLeg;//Opcional
    private string pagoRegFis;//Opcional
    /// <summary>
    /// None of the three Reembolso totals is derived from anything in this class; each holds only
    /// what its own setter received.
    /// </summary>
    private string totalComprobantesReembolso;//Opcional
    private string totalBaseImponibleReembolso;//Opcional
    private string totalImpuestoReembolso;//Opcional
    /// <summary>
    /// Stored as text, so an amount such as "100.00" keeps its decimals and format exactly, with no
    /// rounding.
    /// </summary>
    private string totalSinImpuestos;//Obligatorio
    /// <summary>
    /// Not computed from totalSinImpuestos or any other field; the caller must keep the two
    /// consistent.
    /// </summary>
    private string importeTotal;//Obligatorio
    /// <summary>
    /// Each getter returns its field exactly as stored, or null if the setter was never called.
    /// </summary>
    public string getCodSustento()
        {
            return codSustento;
        }

        /// <summary>
        /// Setters accept any string, empty and null included, and replace the earlier value.
        /// </summary>
        public void setCodSustento(string codSustento)
        {
            this.codSustento = codSustento;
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

        public string getFechaRegistroContable()
        {
            return fechaRegistroContable;
        }

        public void setFechaRegistroContable(string fechaRegistroContable)
        {
            this.fechaRegistroContable = fechaRegistroContable;
        }

        public string getNumAutDocSustento()
        {
            return numAutDocSustento;
        }

        public void setNumAutDocSustento(string numAutDocSustento)
        {
            this.numAutDocSustento = numAutDocSustento;
        }

        public string getPagoLocExt()
        {
            return pagoLocExt;
        }

        public void setPagoLocExt(string pagoLocExt)
        {
            this.pagoLocExt = pagoLocExt;
        }

        public string getTipoRegi()
        {
            return tipoRegi;
        }

        public void setTipoRegi(string tipoRegi)
        {
            this.tipoRegi = tipoRegi;
        }

        public string getPaisEfecPago()
        {
            return paisEfecPago;
        }

        public void setPaisEfecPago(string paisEfecPago)
        {
            this.paisEfecPago = paisEfecPago;
        }

        public string getAplicConvDobTrib()
        {
            return aplicConvDobTrib;
        }

        public void setAplicConvDobTrib(string aplicConvDobTrib)
        {
            this.aplicConvDobTrib = aplicConvDobTrib;
        }

        public string getPagExtSujRetNorLeg()
        {
            return pagExtSujRetNorLeg;
        }

        public void setPagExtSujRetNorLeg(string pagExtSujRetNorLeg)
        {
            this.pagExtSujRetNorLeg = pagExtSujRetNorLeg;
        }

        public string getPagoRegFis()
        {
            return pagoRegFis;
        }

        public void setPagoRegFis(string pagoRegFis)
        {
            this.pagoRegFis = pagoRegFis;
        }

        public string getTotalComprobantesReembolso()
        {
            return totalComprobantesReembolso;
        }

        public void setTotalComprobantesReembolso(string totalComprobantesReembolso)
        {
            this.totalComprobantesReembolso = totalComprobantesReembolso;
        }

        public string getTotalBaseImponibleReembolso()
        {
            return totalBaseImponibleReembolso;
        }

        public void setTotalBaseImponibleReembolso(string totalBaseImponibleReembolso)
        {
            this.totalBaseImponibleReembolso = totalBaseImponibleReembolso;
        }

        public string getTotalImpuestoReembolso()
        {
            return totalImpuestoReembolso;
        }

        public void setTotalImpuestoReembolso(string totalImpuestoReembolso)
        {
            this.totalImpuestoReembolso = totalImpuestoReembolso;
        }

        public string getTotalSinImpuestos()
        {
            return totalSinImpuestos;
        }

        public void setTotalSinImpuestos(string totalSinImpuestos)
        {
            this.totalSinImpuestos = totalSinImpuestos;
        }

        public string getImporteTotal()
        {
            return importeTotal;
        }

        public void setImporteTotal(string importeTotal)
        {
            this.importeTotal = importeTotal;
        }

    }
}
