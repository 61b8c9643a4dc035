/*
 * Builds the XML for a liquidacion de compra from string fields and lists filled through the
 * setters. crearXMLComprobante sets the document type and lets the base class create the document.
 * It then appends infoLiquidacionCompra and the detalles block under the root, followed by the
 * reembolsos and infoAdicional blocks when they have content. Tax totals, payments, item taxes and
 * additional fields become nodes through Util helpers. Item lines and reimbursements use this
 * class's own builders, which share crearNodo for leaf elements. Every node is created by the same
 * XmlDocument it is appended to, and the append order fixes the element order in the output.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;

/// <summary>
/// Liquidacion de Compras de Bienes y Prestacion de Servicios
///
/// Estructura XSD: LiquidacionCompraVenta_V1.1.0.xsd
///
/// Orden del XML (infoLiquidacionCompra):
///   fechaEmision -> dirEstablecimiento -> contribuyenteEspecial -> obligadoContabilidad
///   -> tipoIdentificacionProveedor -> razonSocialProveedor -> identificacionProveedor
///   -> direccionProveedor -> totalSinImpuestos -> totalDescuento
///   -> codDocReembolso -> totalComprobantesReembolso -> totalBaseImponibleReembolso
///   -> totalImpuestoReembolso -> totalConImpuestos -> importeTotal -> moneda
///   -> pagos
/// </summary>
namespace DorraVio.TiposComprobantes
{
    /// <summary>
    /// Every value is kept as a string and written into the XML exactly as given, so amounts and
    /// dates must already be formatted by the caller; nothing here computes or cross-checks totals.
    /// </summary>
    public class LiquidacionCompra : ComprobanteGeneral
    {
        /// <summary>
        /// Always written as the first child of infoLiquidacionCompra, even when it was never set.
        /// </summary>
        private String fechaEmision;
        /// <summary>
        /// dirEstablecimiento, contribuyenteEspecial, obligadoContabilidad and
        /// tipoIdentificacionProveedor are each left out of the output when null or empty.
        /// </summary>
        private String dirEstablecimiento;
        private String contribuyenteEspecial;
        private String obligadoContabilidad;
        private String tipoIdentificacionProveedor;
        /// <summary>
        /// razonSocialProveedor and identificacionProveedor are written with no emptiness check, so
        /// their tags always appear.
        /// </summary>
        private String razonSocialProveedor;
        private String identificacionProveedor;
        private String direccionProveedor;
        /// <summary>
        /// totalSinImpuestos and totalDescuento are always written; the four reembolso totals that
        /// follow are each optional and omitted when null or empty.
        /// </summary>
        private String totalSinImpuestos;
        private String totalDescuento;
        private String codDocReembolso;
        private String totalComprobantesReembolso;
        private String totalBaseImponibleReembolso;
        private String totalImpuestoReembolso;
        /// <summary>
        /// Passed to Util.construirXMLTotalConImpuestos; the node it returns sits between the
        /// reembolso totals and importeTotal.
        /// </summary>
        private List<TotalImpuesto> totalConImpuestos;
        private String importeTotal;
        private String moneda;
        /// <summary>
        /// Always handed to Util.construirXMLPagos, even when the list is empty, and placed last
        /// inside infoLiquidacionCompra.
        /// </summary>
        private List<Pago> pagos;
        /// <summary>
        /// Must not be null when building, because construirXMLDetallesLiquidacion loops over it
        /// directly; an empty list still yields an empty detalles element.
        /// </summary>
        private List<DetalleLiquidacion> detalles;
        /// <summary>
        /// The reembolsos block is written only when this list is non-null and has at least one
        /// entry.
        /// </summary>
        private List<ReembolsoDetalle> reembolsos;
        private MaquinaFiscal maquinaFiscal;
        /// <summary>
        /// Written only when the list is non-empty and its first entry is non-null; a null first
        /// entry drops the whole block even if later entries are set.
        /// </summary>
        private List<CampoAdicional> infoAdicional;

        /// <summary>
        /// A new instance has empty lists rather than null ones, so building right away does not
        /// fail on them; setters can still replace any list with null.
        /// </summary>
        public LiquidacionCompra()
        {
            totalConImpuestos = new List<TotalImpuesto>();
            pagos = new List<Pago>();
            detalles = new List<DetalleLiquidacion>();
            reembolsos = new List<ReembolsoDetalle>();
            infoAdicional = new List<CampoAdicional>();
        }

        /// <summary>
        /// setTipoDoc runs before the base call so the base document is created with this document
        /// type already set. Children are then appended in the sequence given in the class summary,
        /// and moving any block below changes the element order of the result.
        /// </summary>
        public override XmlDocument crearXMLComprobante()
        {
            Util util = new Util();
            setTipoDoc("liquidacionCompra");
            XmlDocument xml = base.crearXMLComprobante();

            XmlElement root = xml.DocumentElement;
            // SetAttribute replaces an attribute of the same name if the root already has one, so
            // these two values take precedence over anything set earlier.
            root.SetAttribute("version", "1.1.0");
            root.SetAttribute("id", "comprobante");

            // infoLiquidacionCompra
            XmlNode infoLiq = xml.CreateElement("infoLiquidacionCompra");

            XmlNode fechaEmi = xml.CreateElement("fechaEmision");
            fechaEmi.InnerText = getFechaEmision();
            infoLiq.AppendChild(fechaEmi);

            // IsNullOrEmpty treats null and "" alike, so both omit the tag, while whitespace-only
            // text is still written.
            if (!String.IsNullOrEmpty(dirEstablecimiento))
            {
                XmlNode tag = xml.CreateElement("dirEstablecimiento");
                tag.InnerText = dirEstablecimiento;
                infoLiq.AppendChild(tag);
            }

            if (!String.IsNullOrEmpty(contribuyenteEspecial))
            {
                XmlNode tag = xml.CreateElement("contribuyenteEspecial");
                tag.InnerText = contribuyenteEspecial;
                infoLiq.AppendChild(tag);
            }

            if (!String.IsNullOrEmpty(obligadoContabilidad))
            {
                XmlNode tag = xml.CreateElement("obligadoContabilidad");
                tag.InnerText = obligadoContabilidad;
                infoLiq.AppendChild(tag);
            }

            if (!String.IsNullOrEmpty(tipoIdentificacionProveedor))
            {
                XmlNode tag = xml.CreateElement("tipoIdentificacionProveedor");
                tag.InnerText = tipoIdentificacionProveedor;
                infoLiq.AppendChild(tag);
            }

            // Required elements have no guard, so an unset value still produces the tag.
            XmlNode razonSocProv = xml.CreateElement("razonSocialProveedor");
            razonSocProv.InnerText = razonSocialProveedor;
            infoLiq.AppendChild(razonSocProv);

            XmlNode identProv = xml.CreateElement("identificacionProveedor");
            identProv.InnerText = identificacionProveedor;
            infoLiq.AppendChild(identProv);

            if (!String.IsNullOrEmpty(direccionProveedor))
            {
                XmlNode tag = xml.CreateElement("direccionProveedor");
                tag.InnerText = direccionProveedor;
                infoLiq.AppendChild(tag);
            }

            XmlNode totalSinImp = xml.CreateElement("totalSinImpuestos");
            totalSinImp.InnerText = totalSinImpuestos;
            infoLiq.AppendChild(totalSinImp);

            XmlNode totalDesc = xml.CreateElement("totalDescuento");
            totalDesc.InnerText = totalDescuento;
            infoLiq.AppendChild(totalDesc);

            // Each reimbursement total is checked on its own, so any subset of the four can
            // appear, always in this fixed order.
            if (!String.IsNullOrEmpty(codDocReembolso))
            {
                XmlNode tag = xml.CreateElement("codDocReembolso");
                tag.InnerText = codDocReembolso;
                infoLiq.AppendChild(tag);
            }

            if (!String.IsNullOrEmpty(totalComprobantesReembolso))
            {
                XmlNode tag = xml.CreateElement("totalComprobantesReembolso");
                tag.InnerText = totalComprobantesReembolso;
                infoLiq.AppendChild(tag);
            }

            if (!String.IsNullOrEmpty(totalBaseImponibleReembolso))
            {
                XmlNode tag = xml.CreateElement("totalBaseImponibleReembolso");
                tag.InnerText = totalBaseImponibleReembolso;
                infoLiq.AppendChild(tag);
            }

            if (!String.IsNullOrEmpty(totalImpuestoReembolso))
            {
                XmlNode tag = xml.CreateElement("totalImpuestoReembolso");
                tag.InnerText = totalImpuestoReembolso;
                infoLiq.AppendChild(tag);
            }

            infoLiq.AppendChild(util.construirXMLTotalConImpuestos(totalConImpuestos, xml));

            XmlNode importeTot = xml.CreateElement("importeTotal");
            importeTot.InnerText = importeTotal;
            infoLiq.AppendChild(importeTot);

            if (!String.IsNullOrEmpty(moneda))
            {
                XmlNode tag = xml.CreateElement("moneda");
                tag.InnerText = moneda;
                infoLiq.AppendChild(tag);
            }

            infoLiq.AppendChild(util.construirXMLPagos(pagos, xml));

            // infoLiquidacionCompra is attached only after all its children are in place, and
            // detalles then follows it as a sibling under the root.
            root.AppendChild(infoLiq);
            root.AppendChild(construirXMLDetallesLiquidacion(detalles, xml));

            // This guard is repeated inside construirXMLReembolsos. Checking here means an empty
            // list adds no empty reembolsos element to the output.
            if (reembolsos != null && reembolsos.Count > 0)
            {
                root.AppendChild(construirXMLReembolsos(reembolsos, xml));
            }

            if (infoAdicional != null && infoAdicional.Count > 0 && infoAdicional[0] != null)
            {
                root.AppendChild(util.construirXMLInfoAdicional(infoAdicional, xml));
            }

            // The document returned is the one the base created, now holding all the blocks
            // appended above.
            return xml;
        }

        // --- Getters/Setters ---
        public String getFechaEmision() { return fechaEmision; }
        public void setFechaEmision(String v) { fechaEmision = v; }
        public String getDirEstablecimiento() { return dirEstablecimiento; }
        public void setDirEstablecimiento(String v) { dirEstablecimiento = v; }
        public String getContribuyenteEspecial() { return contribuyenteEspecial; }
        public void setContribuyenteEspecial(String v) { contribuyenteEspecial = v; }
        public String getObligadoContabilidad() { return obligadoContabilidad; }
        public void setObligadoContabilidad(String v) { obligadoContabilidad = v; }
        public String getTipoIdentificacionProveedor() { return tipoIdentificacionProveedor; }
        public void setTipoIdentificacionProveedor(String v) { tipoIdentificacionProveedor = v; }
        public String getRazonSocialProveedor() { return razonSocialProveedor; }
        public void setRazonSocialProveedor(String v) { razonSocialProveedor = v; }
        public String getIdentificacionProveedor() { return identificacionProveedor; }
        public void setIdentificacionProveedor(String v) { identificacionProveedor = v; }
        public String getDireccionProveedor() { return direccionProveedor; }
        public void setDireccionProveedor(String v) { direccionProveedor = v; }
        public String getTotalSinImpuestos() { return totalSinImpuestos; }
        public void setTotalSinImpuestos(String v) { totalSinImpuestos = v; }
        public String getTotalDescuento() { return totalDescuento; }
        public void setTotalDescuento(String v) { totalDescuento = v; }
        public String getCodDocReembolso() { return codDocReembolso; }
        public void setCodDocReembolso(String v) { codDocReembolso = v; }
        public String getTotalComprobantesReembolso() { return totalComprobantesReembolso; }
        public void setTotalComprobantesReembolso(String v) { totalComprobantesReembolso = v; }
        public String getTotalBaseImponibleReembolso() { return totalBaseImponibleReembolso; }
        public void setTotalBaseImponibleReembolso(String v) { totalBaseImponibleReembolso = v; }
        public String getTotalImpuestoReembolso() { return totalImpuestoReembolso; }
        public void setTotalImpuestoReembolso(String v) { totalImpuestoReembolso = v; }
        public List<TotalImpuesto> getTotalConImpuesto() { return totalConImpuestos; }
        /// <summary>
        /// List setters keep the caller's list object as is, so later changes the caller makes to
        /// that list appear in the next build.
        /// </summary>
        public void setTotalConImpuesto(List<TotalImpuesto> v) { totalConImpuestos = v; }
        public String getImporteTotal() { return importeTotal; }
        public void setImporteTotal(String v) { importeTotal = v; }
        public String getMoneda() { return moneda; }
        public void setMoneda(String v) { moneda = v; }
        public List<Pago> getPagos() { return pagos; }
        public void setPagos(List<Pago> v) { pagos = v; }
        public List<DetalleLiquidacion> getDetalles() { return detalles; }
        public void setDetalles(List<DetalleLiquidacion> v) { detalles = v; }
        public List<ReembolsoDetalle> getReembolsos() { return reembolsos; }
        public void setReembolsos(List<ReembolsoDetalle> v) { reembolsos = v; }
        public MaquinaFiscal getMaquinaFiscal() { return maquinaFiscal; }
        public void setMaquinaFiscal(MaquinaFiscal v) { maquinaFiscal = v; }
        public List<CampoAdicional> getInfoAdicional() { return infoAdicional; }
        public void setInfoAdicional(List<CampoAdicional> v) { infoAdicional = v; }

        /// <summary>
        /// Construye nodo  para Liquidacion de Compras.
        /// Usa DetalleLiquidacion con todos los campos requeridos por el XSD:
        /// precioUnitario, descuento, precioTotalSinImpuesto, impuestos.
        /// </summary>
        public XmlNode construirXMLDetallesLiquidacion(List<DetalleLiquidacion> detalles, XmlDocument xml)
        {
            // Creates one detalle per entry, in list order. The list must share the XmlDocument
            // passed in, because nodes made by another document cannot be appended to this one.
            XmlNode detallesNode = xml.CreateElement("detalles");
            Util util = new Util();
            foreach (DetalleLiquidacion d in detalles)
            {
                XmlNode detalleNode = xml.CreateElement("detalle");

                // Orden XSD DetalleLiquidacion: codigoPrincipal?, codigoAuxiliar?, descripcion,
                // unidadMedida?, cantidad, precioUnitario, descuento, precioTotalSinImpuesto, impuestos
                XmlNode codPrim = xml.CreateElement("codigoPrincipal");
                // codigoPrincipal and descripcion are always written, while codigoAuxiliar and
                // unidadMedida are omitted when null or empty.
                codPrim.InnerText = d.codigoPrincipal;
                detalleNode.AppendChild(codPrim);

                if (!String.IsNullOrEmpty(d.codigoAuxiliar))
                {
                    XmlNode tag = xml.CreateElement("codigoAuxiliar");
                    tag.InnerText = d.codigoAuxiliar;
                    detalleNode.AppendChild(tag);
                }

                XmlNode desc = xml.CreateElement("descripcion");
                desc.InnerText = d.descripcion;
                detalleNode.AppendChild(desc);

                if (!String.IsNullOrEmpty(d.unidadMedida))
                {
                    XmlNode tag = xml.CreateElement("unidadMedida");
                    tag.InnerText = d.unidadMedida;
                    detalleNode.AppendChild(tag);
                }

                // The four numeric fields go through crearNodo, so a null value becomes an empty
                // element instead of a missing one; a null descuento, for example, still yields a
                // descuento tag.
                detalleNode.AppendChild(crearNodo(xml, "cantidad", d.cantidad));
                detalleNode.AppendChild(crearNodo(xml, "precioUnitario", d.precioUnitario));
                detalleNode.AppendChild(crearNodo(xml, "descuento", d.descuento));
                detalleNode.AppendChild(crearNodo(xml, "precioTotalSinImpuesto", d.precioTotalSinImpuesto));
                // Each line's own impuestos list becomes its impuestos element through Util,
                // placed after precioTotalSinImpuesto.
                detalleNode.AppendChild(util.construirXMLImpuestos(d.impuestos, xml));

                detallesNode.AppendChild(detalleNode);
            }
            return detallesNode;
        }

        /// <summary>
        /// Creates a leaf element holding valor as a text node, replacing null with an empty string
        /// so the element is always present. XmlDocument escapes the text on output, so characters
        /// such as &amp; or &lt; need no pre-encoding.
        /// </summary>
        public XmlNode crearNodo(XmlDocument xml, String nombreNodo, String valor)
        {
            XmlNode nodo = xml.CreateElement(nombreNodo);
            nodo.AppendChild(xml.CreateTextNode(valor ?? String.Empty));
            return nodo;
        }

        /// <summary>
        /// Returns an empty reembolsos element for null or empty input; otherwise it adds one
        /// reembolsoDetalle per entry, in list order.
        /// </summary>
        public XmlNode construirXMLReembolsos(List<ReembolsoDetalle> reembolsos, XmlDocument xml)
        {
            XmlNode reembolsosNode = xml.CreateElement("reembolsos");
            if (reembolsos == null || reembolsos.Count == 0) return reembolsosNode;

            foreach (ReembolsoDetalle rem in reembolsos)
            {
                XmlNode detNode = xml.CreateElement("reembolsoDetalle");

                // Orden XSD ReembolsoDetalle: tipoIdentificacionProveedorReembolso,
                // identificacionProveedorReembolso, codPaisPagoProveedorReembolso,
                // tipoProveedorReembolso, codDocReembolso, estabDocReembolso, ptoEmiDocReembolso,
                // secuencialDocReembolso, fechaEmisionDocReembolso, numeroAutorizacionDocReemb,
                // detalleImpuestos?
                if (!String.IsNullOrEmpty(rem.getTipoIdentificacionProveedorReembolso()))
                    detNode.AppendChild(crearNodo(xml, "tipoIdentificacionProveedorReembolso", rem.getTipoIdentificacionProveedorReembolso()));
                // Each field is appended only when it has text, and always in the order of the
                // sequence above. A field left empty simply drops out, so the caller decides which
                // of them appear.
                if (!String.IsNullOrEmpty(rem.getIdentificacionProveedorReembolso()))
                    detNode.AppendChild(crearNodo(xml, "identificacionProveedorReembolso", rem.getIdentificacionProveedorReembolso()));
                if (!String.IsNullOrEmpty(rem.getCodPaisPagoProveedorReembolso()))
                    detNode.AppendChild(crearNodo(xml, "codPaisPagoProveedorReembolso", rem.getCodPaisPagoProveedorReembolso()));
                if (!String.IsNullOrEmpty(rem.getTipoProveedorReembolso()))
                    detNode.AppendChild(crearNodo(xml, "tipoProveedorReembolso", rem.getTipoProveedorReembolso()));
                if (!String.IsNullOrEmpty(rem.getCodDocReembolso()))
                    detNode.AppendChild(crearNodo(xml, "codDocReembolso", rem.getCodDocReembolso()));
                if (!String.IsNullOrEmpty(rem.getEstabDocReembolso()))
                    detNode.AppendChild(crearNodo(xml, "estabDocReembolso", rem.getEstabDocReembolso()));
                if (!String.IsNullOrEmpty(rem.getPtoEmiDocReembolso()))
                    detNode.AppendChild(crearNodo(xml, "ptoEmiDocReembolso", rem.getPtoEmiDocReembolso()));
                if (!String.IsNullOrEmpty(rem.getSecuencialDocReembolso()))
                    detNode.AppendChild(crearNodo(xml, "secuencialDocReembolso", rem.getSecuencialDocReembolso()));
                if (!String.IsNullOrEmpty(rem.getFechaEmisionDocReembolso()))
                    detNode.AppendChild(crearNodo(xml, "fechaEmisionDocReembolso", rem.getFechaEmisionDocReembolso()));
                if (!String.IsNullOrEmpty(rem.getNumeroAutorizacionDocReemb()))
                    detNode.AppendChild(crearNodo(xml, "numeroAutorizacionDocReemb", rem.getNumeroAutorizacionDocReemb()));

                // The detalleImpuestos wrapper is written only when this reembolso has at least
                // one tax entry.
                List<detalleImpuesto200> impuestos = rem.getDetalleImpuesto200();
                if (impuestos != null && impuestos.Count > 0)
                {
                    XmlNode impsNode = xml.CreateElement("detalleImpuestos");
                    foreach (detalleImpuesto200 imp in impuestos)
                    {
                        XmlNode impNode = xml.CreateElement("detalleImpuesto");
                        // Orden XSD: codigo, codigoPorcentaje, tarifa?, baseImponibleReembolso, impuestoReembolso
                        impNode.AppendChild(crearNodo(xml, "codigo", imp.getCodigo()));
                        // codigo, codigoPorcentaje, baseImponibleReembolso and impuestoReembolso
                        // are always present, empty when null through crearNodo; only tarifa is
                        // skipped when empty.
                        impNode.AppendChild(crearNodo(xml, "codigoPorcentaje", imp.getCodigoPorcentaje()));
                        if (!String.IsNullOrEmpty(imp.getTarifa()))
                            impNode.AppendChild(crearNodo(xml, "tarifa", imp.getTarifa()));
                        impNode.AppendChild(crearNodo(xml, "baseImponibleReembolso", imp.getBaseImponibleReembolso()));
                        impNode.AppendChild(crearNodo(xml, "impuestoReembolso", imp.getImpuestoReembolso()));
                        impsNode.AppendChild(impNode);
                    }
                    detNode.AppendChild(impsNode);
                }

                // Each reembolsoDetalle is attached after its optional tax block, which keeps the
                // entries in list order.
                reembolsosNode.AppendChild(detNode);
            }
            return reembolsosNode;
        }
    }
}
