/*
 * Builds the XML for a comprobanteRetencion voucher on top of the document produced by the
 * inherited ComprobanteGeneral builder. crearXMLComprobante records the type name, takes the base
 * root and stamps version and id on it. It then appends an infoCompRetencion block that holds
 * issue data and the three subject fields plus periodoFiscal. Tax and additional-info blocks
 * follow, built by Util from the two lists, and each is added only when its list is non-empty.
 * Callers fill the fields through the setters, and fill the lists through setters or through the
 * live lists the getters return, before building.
 */
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;
using System.Collections.Generic;
using System.Xml;

namespace DorraVio.TiposComprobantes
{
    public class ComprobanteRetencion : ComprobanteGeneral
    {
        
        private string tipoIdentificacionSujetoRetenido;
        private string razonSocialSujetoRetenido;
        private string identificacionSujetoRetenido;
        private string periodoFiscal;
        /// <summary>
        /// Both lists can be replaced wholesale through their setters, including with null; the
        /// builder checks each list for null before using it.
        /// </summary>
        List<ImpuestoComprobanteRetencion> impuestos;
        List<CampoAdicional> infoAdicional;

        /// <summary>
        /// Starting with empty lists lets callers add items through the getters without calling a
        /// setter first.
        /// </summary>
        public ComprobanteRetencion()
        {
            impuestos = new List<ImpuestoComprobanteRetencion>();
            infoAdicional = new List<CampoAdicional>();
        }

        /// <summary>
        /// Each call starts from a new base document. Element order inside infoCompRetencion
        /// follows the order of the append calls below, so moving a block moves its element in the
        /// output.
        /// </summary>
        public override XmlDocument crearXMLComprobante()
        {
            Util util = new Util();
            /**Setear valores de tipo de documento y secuencial*/
            setTipoDoc("comprobanteRetencion");
            // The type name is set just before this call, so the inherited state already holds it
            // while the base builder runs. The returned root is then extended in place.
            XmlDocument xmlDocumento = base.crearXMLComprobante();
            XmlElement rootElement = xmlDocumento.DocumentElement;
            rootElement.SetAttribute("version", "1.0.0");
            rootElement.SetAttribute("id", "comprobante");

            /******Construcción del bloque infoComprobanteRetencion*******/
            XmlNode infoComprobanteRetencion = xmlDocumento.CreateElement("infoCompRetencion");

            /**Elemento fechaEmision*/
            XmlNode fechaEmision = xmlDocumento.CreateElement("fechaEmision");
            // fechaEmision is always written, with no check on its value, as the first child of
            // the block.
            fechaEmision.AppendChild(xmlDocumento.CreateTextNode(this.getFechaEmision()));
            infoComprobanteRetencion.AppendChild(fechaEmision);

            /**Elemento dirEstablecimiento*/
            if(this.getDirEstablecimiento() != null && this.getDirEstablecimiento() != "")
            {
                // Written only when the inherited value is non-null and differs from the empty
                // string; the comparison is by value. contribuyenteEspecial below follows the same
                // rule.
                XmlNode dirEstablecimiento = xmlDocumento.CreateElement("dirEstablecimiento");
                dirEstablecimiento.AppendChild(xmlDocumento.CreateTextNode(this.getDirEstablecimiento()));
                infoComprobanteRetencion.AppendChild(dirEstablecimiento);
            }

            /**Elemento contribuyenteEspecial*/
            if(this.getContribuyenteEspecial() != null && this.getContribuyenteEspecial() != "")
            {
                XmlNode contribuyenteEspecial = xmlDocumento.CreateElement("contribuyenteEspecial");
                contribuyenteEspecial.AppendChild(xmlDocumento.CreateTextNode(this.getContribuyenteEspecial()));
                infoComprobanteRetencion.AppendChild(contribuyenteEspecial);
            }

            /**Elemento obligadoContabilidad*/
            XmlNode ObligadoContabilidad = xmlDocumento.CreateElement("obligadoContabilidad");
            // obligadoContabilidad, the three subject elements and periodoFiscal that follow are
            // always created and appended, whatever their value.
            ObligadoContabilidad.AppendChild(xmlDocumento.CreateTextNode(this.getObligadoContabilidad()));
            infoComprobanteRetencion.AppendChild(ObligadoContabilidad);

            XmlNode tipoIdentificacionSujetoRetenidoX = xmlDocumento.CreateElement("tipoIdentificacionSujetoRetenido");
            tipoIdentificacionSujetoRetenidoX.AppendChild(xmlDocumento.CreateTextNode(tipoIdentificacionSujetoRetenido));
            infoComprobanteRetencion.AppendChild(tipoIdentificacionSujetoRetenidoX);

            XmlNode razonSocialSujetoRetenidoX = xmlDocumento.CreateElement("razonSocialSujetoRetenido");
            razonSocialSujetoRetenidoX.AppendChild(xmlDocumento.CreateTextNode(razonSocialSujetoRetenido));
            infoComprobanteRetencion.AppendChild(razonSocialSujetoRetenidoX);

            XmlNode identificacionSujetoRetenidoX = xmlDocumento.CreateElement("identificacionSujetoRetenido");
            identificacionSujetoRetenidoX.AppendChild(xmlDocumento.CreateTextNode(identificacionSujetoRetenido));
            infoComprobanteRetencion.AppendChild(identificacionSujetoRetenidoX);

            XmlNode periodoFiscalX = xmlDocumento.CreateElement("periodoFiscal");
            periodoFiscalX.AppendChild(xmlDocumento.CreateTextNode(periodoFiscal));
            infoComprobanteRetencion.AppendChild(periodoFiscalX);

            // The block is attached to the root only after all its children are in place.
            rootElement.AppendChild(infoComprobanteRetencion);


            /*******Construcción del bloque Impuestos********/
            if (impuestos != null && impuestos.Count > 0)
            {
                // Skipped when impuestos is null, for example after setImpuestos(null), or empty.
                // Util builds the node in this same document so it can be appended to this root.
                rootElement.AppendChild(util.construirXMLImpuestosComprobanteRetencion(impuestos, xmlDocumento));
            }

            /**Construcción del bloque infoAdicional*/
            if (infoAdicional != null && infoAdicional.Count > 0)
            {
                // infoAdicional follows the same null-or-empty rule. Unlike in Factura, a null
                // first item does not stop the call.
                rootElement.AppendChild(util.construirXMLInfoAdicional(infoAdicional, xmlDocumento));
            }
            return xmlDocumento;
        }

        public string getTipoIdentificacionSujetoRetenido() { return tipoIdentificacionSujetoRetenido; }
        public void setTipoIdentificacionSujetoRetenido(string tipoIdentificacionSujetoRetenido) { this.tipoIdentificacionSujetoRetenido = tipoIdentificacionSujetoRetenido; }

        public string getRazonSocialSujetoRetenido() { return razonSocialSujetoRetenido; }
        public void setRazonSocialSujetoRetenido(string razonSocialSujetoRetenido) { this.razonSocialSujetoRetenido = razonSocialSujetoRetenido; }

        public string getIdentificacionSujetoRetenido() { return identificacionSujetoRetenido; }
        public void setIdentificacionSujetoRetenido(string identificacionSujetoRetenido) { this.identificacionSujetoRetenido = identificacionSujetoRetenido; }

        public string getPeriodoFiscal() { return periodoFiscal; }
        public void setPeriodoFiscal(string periodoFiscal) { this.periodoFiscal = periodoFiscal; }

        /// <summary>
        /// Returns the list held by the instance, not a copy, so items added through it appear in
        /// the next build.
        /// </summary>
        public List<ImpuestoComprobanteRetencion> getImpuestos() { return impuestos; }
        public void setImpuestos(List<ImpuestoComprobanteRetencion> impuestos) { this.impuestos = impuestos; }

        public List<CampoAdicional> getInfoAdicional() { return infoAdicional; }
        public void setInfoAdicional(List<CampoAdicional> infoAdicional) { this.infoAdicional = infoAdicional; }

    }
}
