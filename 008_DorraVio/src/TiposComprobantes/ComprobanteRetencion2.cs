/*
 * Produces the version 2.0.0 withholding voucher XML on top of ComprobanteGeneral. The override
 * first sets tipoDoc so that the base builds a comprobanteRetencion root containing
 * infoTributaria. It then adds the version and id attributes and an infoCompRetencion block. Next
 * comes a supporting-document node built by Util, with document taxes, withholdings, reimbursement
 * tax details and dividends nested under it, followed by the payments block and the optional
 * additional fields. The constructor starts every list empty, and the getters return the stored
 * list instances, so callers can fill the lists in place before building.
 */
using System.Collections.Generic;
using System.Xml;
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;

namespace DorraVio.TiposComprobantes
{


    public class ComprobanteRetencion2 : ComprobanteGeneral
    {




        /// <summary>
        /// Each of these is always emitted as an element of infoCompRetencion, even when null,
        /// unlike dirEstablecimiento and contribuyenteEspecial, which are optional.
        /// </summary>
        string tipoIdentificacionSujetoRetenido;
        string razonSocialSujetoRetenido;
        string identificacionSujetoRetenido;
        string periodoFiscal;

        /// <summary>
        /// Each list feeds one Util builder. Its Count decides whether its block appears, except
        /// pagos, which is always passed on.
        /// </summary>
        List<Retencion200> impuestos;
        List<Dividendos> dividendos;
        List<CampoAdicional> infoAdicional;
        List<DocumentoSustentoRetencion2> documentoSustentos;
        List<ImpuestoDocSustento> impuestoDocSustentos;
        List<ReembolsoDetalle> reembolsos;
        List<detalleImpuesto200> detalleImpuesto200s;
        List<Pago> pagos;



        /// <summary>
        /// With empty lists, the Count checks in crearXMLComprobante skip their blocks. Passing
        /// null through a setter has the same effect for every list except pagos, which goes to
        /// Util without a null or count check.
        /// </summary>
        public ComprobanteRetencion2()
        {
            this.impuestos = new List<Retencion200>();
            this.infoAdicional = new List<CampoAdicional>();
            this.dividendos = new List<Dividendos>();
            this.documentoSustentos = new List<DocumentoSustentoRetencion2>();
            this.reembolsos = new List<ReembolsoDetalle>();
            this.detalleImpuesto200s = new List<detalleImpuesto200>();
            this.impuestoDocSustentos = new List<ImpuestoDocSustento>();
            this.pagos = new List<Pago>();
        }








        #region getters/setters
        /// <summary>
        /// Each getter returns the stored list itself, so adding to it changes what the next build
        /// emits.
        /// </summary>
        public List<Dividendos> getDividendos()
        {
            return dividendos;
        }

        public void setDividendos(List<Dividendos> dividendos)
        {
            this.dividendos = dividendos;
        }

        public List<DocumentoSustentoRetencion2> getDocumentoSustentoRetencion2()
        {
            return documentoSustentos;
        }

        public void setDocumentoSustentoRetencion2(List<DocumentoSustentoRetencion2> documentoSustentos)
        {
            this.documentoSustentos = documentoSustentos;
        }

        public List<ReembolsoDetalle> getReembolsoDetalle()
        {
            return reembolsos;
        }

        public void setReembolsoDetalle(List<ReembolsoDetalle> reembolsos)
        {
            this.reembolsos = reembolsos;
        }

        public List<detalleImpuesto200> getDetalleImpuesto200()
        {
            return detalleImpuesto200s;
        }

        public void setDetalleImpuesto200(List<detalleImpuesto200> detalleImpuesto200s)
        {
            this.detalleImpuesto200s = detalleImpuesto200s;
        }

        public List<ImpuestoDocSustento> getImpuestoDocSustento()
        {
            return impuestoDocSustentos;
        }

        public void setImpuestoDocSustento(List<ImpuestoDocSustento> impuestoDocSustentos)
        {
            this.impuestoDocSustentos = impuestoDocSustentos;
        }

        public List<Pago> getPago()
        {
            return pagos;
        }

        public void setPago(List<Pago> pagos)
        {
            this.pagos = pagos;
        }


        public override XmlDocument crearXMLComprobante()
        {
            Util util = new Util();
            // tipoDoc has to be set before the base call, because the base uses it as the name of
            // the root element.
            this.setTipoDoc("comprobanteRetencion");

            // The base call also generates and caches claveAcc if it is still empty.
            XmlDocument comprobanteRetencion = base.crearXMLComprobante();
            XmlElement comprobanteNode = comprobanteRetencion.DocumentElement;
            // DocumentElement is the root the base created. It is the only element that receives
            // the version and id attributes.
            comprobanteNode.SetAttribute("version", "2.0.0");
            comprobanteNode.SetAttribute("id", "comprobante");

            //INFORMACION DE LA RETENCION
            XmlNode infoCompRetencionNode = comprobanteRetencion.CreateElement("infoCompRetencion");
            // Element order inside infoCompRetencion: fechaEmision, optional dirEstablecimiento,
            // optional contribuyenteEspecial, obligadoContabilidad, the three subject fields, then
            // periodoFiscal.
            XmlNode fechaEmisionNode = comprobanteRetencion.CreateElement("fechaEmision");
            fechaEmisionNode.AppendChild(comprobanteRetencion.CreateTextNode(getFechaEmision()));
            infoCompRetencionNode.AppendChild(fechaEmisionNode);

            if (getDirEstablecimiento() != null && getDirEstablecimiento() != "")
            {
                XmlNode dirEstablecimientoNode = comprobanteRetencion.CreateElement("dirEstablecimiento");
                dirEstablecimientoNode.AppendChild(comprobanteRetencion.CreateTextNode(getDirEstablecimiento()));
                infoCompRetencionNode.AppendChild(dirEstablecimientoNode);
            }

            if (getContribuyenteEspecial() != null && getContribuyenteEspecial() != "")
            {
                XmlNode contribuyenteEspecialNode = comprobanteRetencion.CreateElement("contribuyenteEspecial");
                contribuyenteEspecialNode.AppendChild(comprobanteRetencion.CreateTextNode(getContribuyenteEspecial()));
                infoCompRetencionNode.AppendChild(contribuyenteEspecialNode);
            }

            XmlNode obligadoContabilidadNode = comprobanteRetencion.CreateElement("obligadoContabilidad");
            obligadoContabilidadNode.AppendChild(comprobanteRetencion.CreateTextNode(getObligadoContabilidad()));
            infoCompRetencionNode.AppendChild(obligadoContabilidadNode);

            XmlNode tipoIdentificacionSujetoRetenidoNode = comprobanteRetencion.CreateElement("tipoIdentificacionSujetoRetenido");
            tipoIdentificacionSujetoRetenidoNode.AppendChild(comprobanteRetencion.CreateTextNode(tipoIdentificacionSujetoRetenido));
            infoCompRetencionNode.AppendChild(tipoIdentificacionSujetoRetenidoNode);

            XmlNode razonSocialSujetoRetenidoNode = comprobanteRetencion.CreateElement("razonSocialSujetoRetenido");
            razonSocialSujetoRetenidoNode.AppendChild(comprobanteRetencion.CreateTextNode(razonSocialSujetoRetenido));
            infoCompRetencionNode.AppendChild(razonSocialSujetoRetenidoNode);

            XmlNode identificacionSujetoRetenidoNode = comprobanteRetencion.CreateElement("identificacionSujetoRetenido");
            identificacionSujetoRetenidoNode.AppendChild(comprobanteRetencion.CreateTextNode(identificacionSujetoRetenido));
            infoCompRetencionNode.AppendChild(identificacionSujetoRetenidoNode);

            XmlNode periodoFiscalNode = comprobanteRetencion.CreateElement("periodoFiscal");
            periodoFiscalNode.AppendChild(comprobanteRetencion.CreateTextNode(periodoFiscal));
            infoCompRetencionNode.AppendChild(periodoFiscalNode);
            comprobanteNode.AppendChild(infoCompRetencionNode);
            // Both nodes start as null. Each is created only when its source list has items, and
            // the null checks further down decide what gets attached.
            XmlNode documentoSustentoNode = null;
            XmlNode impuestosNode = null;

            //AGREGO LOS DOCUMENTOS SUSTENTO
            if (documentoSustentos != null && documentoSustentos.Count > 0)
            {
                // Every later step that adds to documentoSustentoNode depends on this node being
                // created. So documentoSustentos must be non-empty whenever taxes or
                // supporting-document taxes are present.
                documentoSustentoNode = util.construirXMLDocumentoSustentoRetencion200(documentoSustentos, comprobanteRetencion);
            }

            if (impuestoDocSustentos != null && impuestoDocSustentos.Count > 0)
            {
                // Supporting-document taxes are appended before the withholdings, so inside the
                // same node their elements come before those built from impuestos.
                documentoSustentoNode.AppendChild(util.construirXMLImpuestosDocSustento200(impuestoDocSustentos, comprobanteRetencion));
            }
            //AGREGO LOS IMPUESTOS
            if (impuestos != null && impuestos.Count > 0)
            {
                documentoSustentoNode.AppendChild(util.construirXMLRetenciones200(impuestos, comprobanteRetencion));
            }

            // The reembolsos count alone decides whether the reimbursement tax details built from
            // detalleImpuesto200s and the dividends are emitted. With no reembolsos, dividendos
            // are left out even when that list has items.
            if (reembolsos != null && reembolsos.Count > 0)
            {
                // A document fragment is used because appending a fragment moves its children
                // rather than the fragment itself. Both blocks therefore land directly under
                // documentoSustentoNode.
                impuestosNode = comprobanteRetencion.CreateDocumentFragment();
                impuestosNode.AppendChild(util.construirXMLDetImpRembolsoRetencion200(detalleImpuesto200s, comprobanteRetencion));

                if (dividendos != null && dividendos.Count > 0)
                {
                    impuestosNode.AppendChild(util.construirXMLDividendosComprobanteRetencion200(dividendos, comprobanteRetencion));
                }
            }


            // impuestosNode is appended only when it is non-null. It starts null and is assigned
            // only in the reimbursement branch.
            if (impuestosNode != null)
            {
                documentoSustentoNode.AppendChild(impuestosNode);
            }

            // Without supporting documents no node is attached here. The payments block that
            // follows then comes straight after infoCompRetencion, and it is appended whatever the
            // size of pagos.
            if (documentoSustentoNode != null)
            {
                comprobanteNode.AppendChild(documentoSustentoNode);
            }
            //pagos
            comprobanteNode.AppendChild(util.construirXMLPagos(pagos, comprobanteRetencion));

            //AGREGO LA INFORMACION ADICIONAL
            if (infoAdicional != null && infoAdicional.Count > 0)
            {
                // Additional fields always come last, after payments, and are skipped when the
                // list is empty.
                comprobanteNode.AppendChild(util.construirXMLInfoAdicional(infoAdicional, comprobanteRetencion));
            }

            return comprobanteRetencion;
        }

        public string getTipoIdentificacionSujetoRetenido()
        {
            return tipoIdentificacionSujetoRetenido;
        }

        public void setTipoIdentificacionSujetoRetenido(string tipoIdentificacionSujetoRetenido)
        {
            this.tipoIdentificacionSujetoRetenido = tipoIdentificacionSujetoRetenido;
        }

        public string getRazonSocialSujetoRetenido()
        {
            return razonSocialSujetoRetenido;
        }

        public void setRazonSocialSujetoRetenido(string razonSocialSujetoRetenido)
        {
            this.razonSocialSujetoRetenido = razonSocialSujetoRetenido;
        }

        public string getIdentificacionSujetoRetenido()
        {
            return identificacionSujetoRetenido;
        }

        public void setIdentificacionSujetoRetenido(string identificacionSujetoRetenido)
        {
            this.identificacionSujetoRetenido = identificacionSujetoRetenido;
        }

        public string getPeriodoFiscal()
        {
            return periodoFiscal;
        }

        public void setPeriodoFiscal(string periodoFiscal)
        {
            this.periodoFiscal = periodoFiscal;
        }

        /// <summary>
        /// These accessors work on the impuestos list, whose withholdings are emitted inside the
        /// supporting-document node.
        /// </summary>
        public List<Retencion200> getRetencion200()
        {
            return impuestos;
        }

        public void setRetencion200(List<Retencion200> impuestos)
        {
            this.impuestos = impuestos;
        }

        public List<CampoAdicional> getInfoAdicional()
        {
            return infoAdicional;
        }

        public void setInfoAdicional(List<CampoAdicional> infoAdicional)
        {
            this.infoAdicional = infoAdicional;
        }

        #endregion
    }
}
