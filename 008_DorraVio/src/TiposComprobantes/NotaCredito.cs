/*
 * Builds the XML for a nota de credito from string fields and lists. crearXMLComprobante sets the
 * document type and takes the document created by the base class. It then appends infoNotaCredito,
 * the detalles block built by Util, and infoAdicional when its first entry is present. Emission
 * date, establishment, contribuyente and accounting values come from getters on
 * ComprobanteGeneral. Text goes in through CreateTextNode, and the append order fixes the element
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;

namespace DorraVio.TiposComprobantes
{
    /// <summary>
    /// Nota de Credito tributaria
    /// Estructura XSD: NotaCredito_V1.1.0.xsd
    /// Usa DetalleNotaCredito (no DetalleFactura).
    /// </summary>
    public class NotaCredito : ComprobanteGeneral
    {
        /// <summary>
        /// Values are written as given, so amounts such as totalSinImpuestos and valorModificacion
        /// must arrive already formatted as text.
        /// </summary>
        private String tipoIdentificacionComprador;
        private String razonSocialComprador;
        private String identificacionComprador;
        /// <summary>
        /// The rise element is written only when this value is non-null and non-empty.
        /// </summary>
        private String rise;
        /// <summary>
        /// codDocModificado and numDocModificado are always written, directly after the optional
        /// rise.
        /// </summary>
        private String codDocModificado;
        private String numDocModificado;
        /// <summary>
        /// Omitted from the output when null or empty.
        /// </summary>
        private String fechaEmisionDocSustento;
        private String totalSinImpuestos;
        private String valorModificacion;
        private String moneda;
        /// <summary>
        /// Turned into totalConImpuestos by Util and placed between the optional moneda and motivo.
        /// </summary>
        private List<TotalImpuesto> totalConImpuesto;
        private String motivo;
        /// <summary>
        /// Built by Util.construirXMLDetallesNotaCredito rather than by a builder in this class.
        /// </summary>
        private List<DetalleNotaCredito> detalles;
        private List<CampoAdicional> infoAdicional;

        /// <summary>
        /// The lists start empty rather than null; totalConImpuesto and infoAdicional can still be
        /// replaced with null through their setters.
        /// </summary>
        public NotaCredito()
        {
            totalConImpuesto = new List<TotalImpuesto>();
            detalles = new List<DetalleNotaCredito>();
            infoAdicional = new List<CampoAdicional>();
        }

        /// <summary>
        /// setTipoDoc must run before the base call so the document is created with this type.
        /// Unlike the liquidacion layout, the buyer's identity comes before contribuyenteEspecial
        /// here, and obligadoContabilidad is always written.
        /// </summary>
        public override XmlDocument crearXMLComprobante()
        {
            Util util = new Util();
            setTipoDoc("notaCredito");
            XmlDocument xml = base.crearXMLComprobante();

            XmlElement root = xml.DocumentElement;
            root.SetAttribute("version", "1.1.0");
            root.SetAttribute("id", "comprobante");

            // infoNotaCredito
            XmlNode infoNota = xml.CreateElement("infoNotaCredito");

            XmlNode fechaEmi = xml.CreateElement("fechaEmision");
            fechaEmi.AppendChild(xml.CreateTextNode(getFechaEmision()));
            infoNota.AppendChild(fechaEmi);

            // Comparing against null and "" matches IsNullOrEmpty, so whitespace-only text still
            // produces the tag.
            if (getDirEstablecimiento() != null && getDirEstablecimiento() != "")
            {
                XmlNode tag = xml.CreateElement("dirEstablecimiento");
                tag.AppendChild(xml.CreateTextNode(getDirEstablecimiento()));
                infoNota.AppendChild(tag);
            }

            // The buyer's identity fields have no guard and always produce their tags.
            XmlNode tipoIdent = xml.CreateElement("tipoIdentificacionComprador");
            tipoIdent.AppendChild(xml.CreateTextNode(getTipoIdentificacionComprador()));
            infoNota.AppendChild(tipoIdent);

            XmlNode razonSoc = xml.CreateElement("razonSocialComprador");
            razonSoc.AppendChild(xml.CreateTextNode(getRazonSocialComprador()));
            infoNota.AppendChild(razonSoc);

            XmlNode ident = xml.CreateElement("identificacionComprador");
            ident.AppendChild(xml.CreateTextNode(getIdentificacionComprador()));
            infoNota.AppendChild(ident);

            if (getContribuyenteEspecial() != null && getContribuyenteEspecial() != "")
            {
                XmlNode tag = xml.CreateElement("contribuyenteEspecial");
                tag.AppendChild(xml.CreateTextNode(getContribuyenteEspecial()));
                infoNota.AppendChild(tag);
            }

            // Written even when unset, so the tag is always present here.
            XmlNode oblig = xml.CreateElement("obligadoContabilidad");
            oblig.AppendChild(xml.CreateTextNode(getObligadoContabilidad()));
            infoNota.AppendChild(oblig);

            if (getRise() != null && getRise() != "")
            {
                XmlNode tag = xml.CreateElement("rise");
                tag.AppendChild(xml.CreateTextNode(getRise()));
                infoNota.AppendChild(tag);
            }

            XmlNode codMod = xml.CreateElement("codDocModificado");
            codMod.AppendChild(xml.CreateTextNode(getCodDocModificado()));
            infoNota.AppendChild(codMod);

            XmlNode numMod = xml.CreateElement("numDocModificado");
            numMod.AppendChild(xml.CreateTextNode(getNumDocModificado()));
            infoNota.AppendChild(numMod);

            // The null test reads the getter and the empty test reads the field; both give the
            // same value, so the tag appears only when it has text.
            if (getFechaEmisionDocSustento() != null && fechaEmisionDocSustento != "")
            {
                XmlNode tag = xml.CreateElement("fechaEmisionDocSustento");
                tag.AppendChild(xml.CreateTextNode(getFechaEmisionDocSustento()));
                infoNota.AppendChild(tag);
            }

            XmlNode totalSinImp = xml.CreateElement("totalSinImpuestos");
            totalSinImp.AppendChild(xml.CreateTextNode(getTotalSinImpuestos()));
            infoNota.AppendChild(totalSinImp);

            XmlNode valorMod = xml.CreateElement("valorModificacion");
            valorMod.AppendChild(xml.CreateTextNode(getValorModificacion()));
            infoNota.AppendChild(valorMod);

            if (getMoneda() != null && moneda != "")
            {
                XmlNode tag = xml.CreateElement("moneda");
                tag.AppendChild(xml.CreateTextNode(getMoneda()));
                infoNota.AppendChild(tag);
            }

            infoNota.AppendChild(util.construirXMLTotalConImpuestos(getTotalConImpuesto(), xml));

            // motivo is the last child of infoNotaCredito and is always written.
            XmlNode mot = xml.CreateElement("motivo");
            mot.AppendChild(xml.CreateTextNode(getMotivo()));
            infoNota.AppendChild(mot);

            root.AppendChild(infoNota);
            // Appended with no guard, directly after infoNotaCredito under the root.
            root.AppendChild(util.construirXMLDetallesNotaCredito(getDetalles(), xml));

            // ElementAt(0) runs only after Count > 0, so it cannot go out of range; a null first
            // entry skips the whole infoAdicional block.
            if (getInfoAdicional() != null && infoAdicional.Count > 0 && infoAdicional.ElementAt(0) != null)
                root.AppendChild(util.construirXMLInfoAdicional(getInfoAdicional(), xml));

            return xml;
        }

        public String getTipoIdentificacionComprador() { return tipoIdentificacionComprador; }
        public void setTipoIdentificacionComprador(String tipoIdentificacionComprador) { this.tipoIdentificacionComprador = tipoIdentificacionComprador; }
        public String getRazonSocialComprador() { return razonSocialComprador; }
        public void setRazonSocialComprador(String razonSocialComprador) { this.razonSocialComprador = razonSocialComprador; }
        public String getIdentificacionComprador() { return identificacionComprador; }
        public void setIdentificacionComprador(String identificacionComprador) { this.identificacionComprador = identificacionComprador; }
        public String getRise() { return rise; }
        public void setRise(String rise) { this.rise = rise; }
        public String getCodDocModificado() { return codDocModificado; }
        public void setCodDocModificado(String codDocModificado) { this.codDocModificado = codDocModificado; }
        public String getNumDocModificado() { return numDocModificado; }
        public void setNumDocModificado(String numDocModificado) { this.numDocModificado = numDocModificado; }
        public String getFechaEmisionDocSustento() { return fechaEmisionDocSustento; }
        public void setFechaEmisionDocSustento(String fechaEmisionDocSustento) { this.fechaEmisionDocSustento = fechaEmisionDocSustento; }
        public String getTotalSinImpuestos() { return totalSinImpuestos; }
        public void setTotalSinImpuestos(String totalSinImpuestos) { this.totalSinImpuestos = totalSinImpuestos; }
        public String getValorModificacion() { return valorModificacion; }
        public void setValorModificacion(String valorModificacion) { this.valorModificacion = valorModificacion; }
        public String getMoneda() { return moneda; }
        public void setMoneda(String moneda) { this.moneda = moneda; }
        public List<TotalImpuesto> getTotalConImpuesto() { return totalConImpuesto; }
        /// <summary>
        /// The setter keeps the caller's list object, so changes made to it later are seen by the
        /// next build.
        /// </summary>
        public void setTotalConImpuesto(List<TotalImpuesto> totalConImpuesto) { this.totalConImpuesto = totalConImpuesto; }
        public String getMotivo() { return motivo; }
        public void setMotivo(String motivo) { this.motivo = motivo; }
        public List<DetalleNotaCredito> getDetalles() { return detalles; }
        public void setDetalles(List<DetalleNotaCredito> detalles) { this.detalles = detalles; }
        public List<CampoAdicional> getInfoAdicional() { return infoAdicional; }
        public void setInfoAdicional(List<CampoAdicional> infoAdicional) { this.infoAdicional = infoAdicional; }
    }
}
