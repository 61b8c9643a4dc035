/*
 * Turns lists of data objects into System.Xml element trees, and parses or serialises whole
 * documents through two small helpers. Each construirXML method creates one wrapper element and
 * adds one child element per list item, in list order. Each child is filled with leaf elements
 * whose text or attributes come from the item's getters, and some optional leaves are skipped when
 * their value is null or empty. Several builders nest others: construirXMLDetallesFactura and
 * construirXMLDetallesNotaCredito call construirXMLDetallesAdicionales and construirXMLImpuestos,
 * construirXMLDestinatarios calls construirXMLDetallesGuiaRemision, and
 * construirXMLReembolsosRetencion200 calls construirXMLDetImpRembolsoRetencion200. Every node is
 * created by the XmlDocument passed in and is returned unattached, so the caller must append it
 * into that same document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using static DorraVio.TiposComprobantes.Factura;
using DorraVio.TiposComprobantes.Bloques;

namespace DorraVio.Utiles
{
    /// <summary>
    /// Holds no fields, so an instance carries no state between calls. The only shared state is the
    /// XmlDocument each builder receives, which owns every node created from it.
    /// </summary>
    class Util
    {
        /// <summary>
        /// Parses a complete XML string into a new XmlDocument. LoadXml throws XmlException when
        /// the text is not well-formed, and nothing is caught here, so the exception reaches the
        /// caller.
        /// </summary>
        public XmlDocument convertirStringToXML(String comprobante)
        {
            // A new document is created on each call, so each parse result is independent of any
            // document built earlier.
            XmlDocument xmlComprobante = new XmlDocument();
            xmlComprobante.LoadXml(comprobante);

            return xmlComprobante;

        }

        /// <summary>
        /// Returns the markup of the whole document, including any declaration or other top-level
        /// nodes it holds. It is the counterpart of convertirStringToXML, so a document assembled
        /// from the fragments below can be turned back into text.
        /// </summary>
        public string convertirXMLToString(XmlDocument xmlComprobante)
        {
            // OuterXml is computed when read, so changes made to the document after one call
            // appear in the next.
            return xmlComprobante.OuterXml;
        }

        /// <summary>
        /// Builds a totalConImpuestos element with one totalImpuesto child per list entry. An empty
        /// list yields an empty totalConImpuestos element, and a null list makes the foreach throw
        /// NullReferenceException. Example: an entry with descuentoAdicional "" and tarifa "5"
        /// produces codigo, codigoPorcentaje, baseImponible, tarifa and valor, with no
        /// descuentoAdicional.
        /// </summary>
        public XmlNode construirXMLTotalConImpuestos(List<TotalImpuesto> totalConImpuestos, XmlDocument xmlComprobante)
        {

            // CreateElement only gives the node an owner document, and the node stays detached
            // until the caller appends the returned value. Appending it into a different
            // XmlDocument throws ArgumentException unless it is imported first.
            XmlNode totalConImpuestosNode = xmlComprobante.CreateElement("totalConImpuestos");

            // The loop keeps list order, so entries appear in the XML in the order the list holds
            // them. Duplicate entries are written twice.
            foreach (TotalImpuesto totalImpuesto in totalConImpuestos)
            {

                // A fresh totalImpuesto is created for each entry, so entries never share child
                // nodes.
                XmlNode totalImpuestoNode = xmlComprobante.CreateElement("totalImpuesto");

                // Leaf elements are appended in the order written here, and that order becomes
                // their order in the output. Moving a block changes the XML produced.
                XmlNode codigoNode = xmlComprobante.CreateElement("codigo");
                codigoNode.AppendChild(xmlComprobante.CreateTextNode(totalImpuesto.getCodigo()));
                totalImpuestoNode.AppendChild(codigoNode);

                XmlNode codigoPorcentajeNode = xmlComprobante.CreateElement("codigoPorcentaje");
                codigoPorcentajeNode.AppendChild(xmlComprobante.CreateTextNode(totalImpuesto.getCodigoPorcentaje()));
                totalImpuestoNode.AppendChild(codigoPorcentajeNode);

                // descuentoAdicional is optional: the element is written only when the getter
                // returns a string that is neither null nor empty. A value made only of spaces
                // still passes the test and is written.
                if (totalImpuesto.getDescuentoAdicional() != null && totalImpuesto.getDescuentoAdicional() != "")
                {
                    XmlNode descuentoAdicionalNode = xmlComprobante.CreateElement("descuentoAdicional");
                    descuentoAdicionalNode.AppendChild(xmlComprobante.CreateTextNode(totalImpuesto.getDescuentoAdicional()));
                    totalImpuestoNode.AppendChild(descuentoAdicionalNode);
                }

                // baseImponible is unconditional: an empty string from the getter still yields a
                // baseImponible element with empty text.
                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponible");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(totalImpuesto.getBaseImponible()));
                totalImpuestoNode.AppendChild(baseImponibleNode);

                // tarifa follows the same rule as descuentoAdicional. When present, it sits
                // between baseImponible and valor.
                if(totalImpuesto.getTarifa() != null && totalImpuesto.getTarifa() != "")
                {
                    XmlNode tarifaNode = xmlComprobante.CreateElement("tarifa");
                    tarifaNode.AppendChild(xmlComprobante.CreateTextNode(totalImpuesto.getTarifa()));
                    totalImpuestoNode.AppendChild(tarifaNode);
                }

                XmlNode valorNode = xmlComprobante.CreateElement("valor");
                valorNode.AppendChild(xmlComprobante.CreateTextNode(totalImpuesto.getValor()));
                totalImpuestoNode.AppendChild(valorNode);

                // The entry is attached to the wrapper only after all its leaves are built.
                totalConImpuestosNode.AppendChild(totalImpuestoNode);

            }

            return totalConImpuestosNode;

        }

        /// <summary>
        /// Builds an impuestos element with one impuesto per entry, each with exactly five leaves:
        /// codigo, codigoPorcentaje, tarifa, baseImponible and valor. Unlike
        /// construirXMLTotalConImpuestos, here tarifa is always written and comes before
        /// baseImponible. construirXMLDetallesFactura and construirXMLDetallesNotaCredito call this
        /// method once for each line item.
        /// </summary>
        public XmlNode construirXMLImpuestos(List<Impuesto> impuestos, XmlDocument xmlComprobante)
        {

            XmlNode impuestosNode = xmlComprobante.CreateElement("impuestos");

            // Uses the same fresh-node-per-entry pattern as construirXMLTotalConImpuestos. Nothing
            // is merged or de-duplicated.
            foreach (Impuesto impuesto in impuestos)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("impuesto");

                XmlNode codigoNode = xmlComprobante.CreateElement("codigo");
                codigoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigo()));
                impuestoNode.AppendChild(codigoNode);

                XmlNode codigoPorcentajeNode = xmlComprobante.CreateElement("codigoPorcentaje");
                codigoPorcentajeNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigoPorcentaje()));
                impuestoNode.AppendChild(codigoPorcentajeNode);

                // tarifa has no null or empty check here, so an empty value still produces a
                // tarifa element.
                XmlNode tarifaNode = xmlComprobante.CreateElement("tarifa");
                tarifaNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTarifa()));
                impuestoNode.AppendChild(tarifaNode);

                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponible");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getBaseImponible()));
                impuestoNode.AppendChild(baseImponibleNode);

                XmlNode valorNode = xmlComprobante.CreateElement("valor");
                valorNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getValor()));
                impuestoNode.AppendChild(valorNode);

                impuestosNode.AppendChild(impuestoNode);

            }

            return impuestosNode;

        }

        /// <summary>
        /// Builds detalles with one detalle per DetalleFactura. Each detalle carries
        /// codigoPrincipal, an optional codigoAuxiliar, descripcion, cantidad, precioUnitario, an
        /// optional descuento and precioTotalSinImpuesto. After those come an optional
        /// detallesAdicionales block and, last, an impuestos block from construirXMLImpuestos. All
        /// nested nodes come from the same xmlComprobante, so they can be appended without import.
        /// </summary>
        public XmlNode construirXMLDetallesFactura(List<DetalleFactura> detalles, XmlDocument xmlComprobante)
        {
            // The element name detalles is also used by construirXMLDetallesGuiaRemision and
            // construirXMLDetallesNotaCredito, so the name alone does not show which builder
            // produced a block.
            XmlNode detallesNode = xmlComprobante.CreateElement("detalles");

            foreach (DetalleFactura detalle in detalles)
            {

                XmlNode detalleNode = xmlComprobante.CreateElement("detalle");

                XmlNode codigoPrincipalNode = xmlComprobante.CreateElement("codigoPrincipal");
                codigoPrincipalNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCodigoPrincipal()));
                detalleNode.AppendChild(codigoPrincipalNode);

                // codigoAuxiliar is dropped when it is null or empty.
                if (detalle.getCodigoAuxiliar() != null && detalle.getCodigoAuxiliar() != "")
                {
                    XmlNode codigoAuxiliarNode = xmlComprobante.CreateElement("codigoAuxiliar");
                    codigoAuxiliarNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCodigoAuxiliar()));
                    detalleNode.AppendChild(codigoAuxiliarNode);
                }

                XmlNode descripcionNode = xmlComprobante.CreateElement("descripcion");
                descripcionNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getDescripcion()));
                detalleNode.AppendChild(descripcionNode);

                XmlNode cantidadNode = xmlComprobante.CreateElement("cantidad");
                cantidadNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCantidad()));
                detalleNode.AppendChild(cantidadNode);

                XmlNode precioUnitarioNode = xmlComprobante.CreateElement("precioUnitario");
                precioUnitarioNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getPrecioUnitario()));
                detalleNode.AppendChild(precioUnitarioNode);

                // descuento follows the same rule. A zero written as text, such as "0.00", is not
                // empty and is still emitted.
                if (detalle.getDescuento() != null && detalle.getDescuento() != "")
                {
                    XmlNode descuentoNode = xmlComprobante.CreateElement("descuento");
                    descuentoNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getDescuento()));
                    detalleNode.AppendChild(descuentoNode);
                }

                XmlNode precioTotalSinImpuestoNode = xmlComprobante.CreateElement("precioTotalSinImpuesto");
                precioTotalSinImpuestoNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getPrecioTotalSinImpuesto()));
                detalleNode.AppendChild(precioTotalSinImpuestoNode);

                // The detallesAdicionales block is emitted only when the list exists, has at least
                // one entry and that first entry is non-null. A null or empty list skips the block
                // entirely rather than writing an empty detallesAdicionales element. Example: for
                // a list of two entries whose first is non-null, the whole list is handed to
                // construirXMLDetallesAdicionales.
                if (detalle.getDetalleAdicional() != null && detalle.getDetalleAdicional().Count > 0 && detalle.getDetalleAdicional().ElementAt(0) != null)
                {
                    // The nested builder receives the same xmlComprobante, which keeps every node
                    // under one owner document.
                    detalleNode.AppendChild(construirXMLDetallesAdicionales(detalle.getDetalleAdicional(), xmlComprobante));
                }

                // The impuestos block is always appended, and always last in the detalle.
                // getImpuestos must return a list, because construirXMLImpuestos iterates it
                // directly and a null list throws.
                detalleNode.AppendChild(construirXMLImpuestos(detalle.getImpuestos(), xmlComprobante));

                detallesNode.AppendChild(detalleNode);
            }

            return detallesNode;

        }

        /// <summary>
        /// Builds detalles with one detalle per DetalleGuiaRemision: codigoInterno, an optional
        /// codigoAdicional, descripcion, cantidad and an optional detallesAdicionales block. No
        /// price or tax elements are written for these entries. construirXMLDestinatarios calls
        /// this once per Destinatario, so each destinatario carries its own detalles.
        /// </summary>
        public XmlNode construirXMLDetallesGuiaRemision(List<DetalleGuiaRemision> detalles, XmlDocument xmlComprobante)
        {
            XmlNode detallesNode = xmlComprobante.CreateElement("detalles");

            foreach (DetalleGuiaRemision detalle in detalles)
            {

                XmlNode detalleNode = xmlComprobante.CreateElement("detalle");

                XmlNode codigoInternoNode = xmlComprobante.CreateElement("codigoInterno");
                codigoInternoNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCodigoInterno()));
                detalleNode.AppendChild(codigoInternoNode);

                // codigoAdicional is written only when it is neither null nor empty.
                if (detalle.getCodigoAdicional() != null && detalle.getCodigoAdicional() != "")
                {
                    XmlNode codigoAdicionalNode = xmlComprobante.CreateElement("codigoAdicional");
                    codigoAdicionalNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCodigoAdicional()));
                    detalleNode.AppendChild(codigoAdicionalNode);
                }

                XmlNode descripcionNode = xmlComprobante.CreateElement("descripcion");
                descripcionNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getDescripcion()));
                detalleNode.AppendChild(descripcionNode);

                XmlNode cantidadNode = xmlComprobante.CreateElement("cantidad");
                cantidadNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCantidad()));
                detalleNode.AppendChild(cantidadNode);

                // Uses the same three-part guard as construirXMLDetallesFactura. This type exposes
                // its list through getDetallesAdicionales rather than getDetalleAdicional.
                if (detalle.getDetallesAdicionales() != null && detalle.getDetallesAdicionales().Count > 0 && detalle.getDetallesAdicionales().ElementAt(0) != null)
                {
                    detalleNode.AppendChild(construirXMLDetallesAdicionales(detalle.getDetallesAdicionales(), xmlComprobante));
                }

                detallesNode.AppendChild(detalleNode);
            }

            return detallesNode;

        }

        /// <summary>
        /// Builds pagos with one pago per Pago. Each pago always holds formaPago and total, then
        /// plazo and unidadTiempo only when each is neither null nor empty. The two optional fields
        /// are tested independently, so a pago can carry plazo without unidadTiempo, or the
        /// reverse. Example: plazo "" and unidadTiempo "" give a pago holding only formaPago and
        /// total.
        /// </summary>
        public XmlNode construirXMLPagos(List<Pago> pagos, XmlDocument xmlComprobante)
        {

            XmlNode pagosNode = xmlComprobante.CreateElement("pagos");

            foreach(Pago pago in pagos)
            {

                XmlNode pagoNode = xmlComprobante.CreateElement("pago");

                XmlNode formaPagoNode = xmlComprobante.CreateElement("formaPago");
                formaPagoNode.AppendChild(xmlComprobante.CreateTextNode(pago.getFormaPago()));
                pagoNode.AppendChild(formaPagoNode);

                XmlNode totalNode = xmlComprobante.CreateElement("total");
                totalNode.AppendChild(xmlComprobante.CreateTextNode(pago.getTotal()));
                pagoNode.AppendChild(totalNode);

                // When both are present, plazo comes before unidadTiempo in the output.
                if(pago.getPlazo() != null && pago.getPlazo() != "")
                {
                    XmlNode plazoNode = xmlComprobante.CreateElement("plazo");
                    plazoNode.AppendChild(xmlComprobante.CreateTextNode(pago.getPlazo()));
                    pagoNode.AppendChild(plazoNode);
                }

                // unidadTiempo is checked on its own, with no dependence on plazo.
                if (pago.getUnidadTiempo() != null && pago.getUnidadTiempo() != "")
                {
                    XmlNode unidadTiempoNode = xmlComprobante.CreateElement("unidadTiempo");
                    unidadTiempoNode.AppendChild(xmlComprobante.CreateTextNode(pago.getUnidadTiempo()));
                    pagoNode.AppendChild(unidadTiempoNode);
                }

                pagosNode.AppendChild(pagoNode);

            }

            return pagosNode;

        }

        /// <summary>
        /// Builds detallesAdicionales with one empty detAdicional element per entry, carrying its
        /// data in the nombre and valor attributes instead of child text. An empty list yields an
        /// empty wrapper. The builders in this class only call it after checking that the list has
        /// a non-null first entry.
        /// </summary>
        public XmlNode construirXMLDetallesAdicionales(List<DetalleAdicional> detallesAdicional, XmlDocument xmlComprobante)
        {
            XmlNode detallesAdicionales = xmlComprobante.CreateElement("detallesAdicionales");

            // Nothing is filtered inside the loop: every entry, including those after the first,
            // is read through getNombre and getValor. A null entry in the list therefore throws
            // NullReferenceException.
            foreach(DetalleAdicional detalle in detallesAdicional)
            {
                // XmlElement is used rather than XmlNode because SetAttribute is defined on
                // XmlElement. Setting an attribute name that already exists overwrites it, so each
                // detAdicional holds one nombre and one valor.
                XmlElement detAdicional = xmlComprobante.CreateElement("detAdicional");
                detAdicional.SetAttribute("nombre", detalle.getNombre());
                detAdicional.SetAttribute("valor", detalle.getValor());

                detallesAdicionales.AppendChild(detAdicional);
            }

            return detallesAdicionales;

        }

        /// <summary>
        /// Builds infoAdicional with one campoAdicional per entry. Here nombre goes in an attribute
        /// while the value becomes the element's text, unlike detAdicional, where both are
        /// attributes. Example: nombre "Nota" and valor "abc" give &lt;campoAdicional
        /// nombre="Nota"&gt;abc&lt;/campoAdicional&gt;.
        /// </summary>
        public XmlNode construirXMLInfoAdicional(List<CampoAdicional> infoAdicional, XmlDocument xmlComprobante)
        {
            // An empty list returns an empty infoAdicional element, not null.
            XmlNode infoAdicionalNode = xmlComprobante.CreateElement("infoAdicional");

            foreach (CampoAdicional campo in infoAdicional)
            {
                XmlElement campoAdicional = xmlComprobante.CreateElement("campoAdicional");
                campoAdicional.SetAttribute("nombre", campo.getNombre());
                // CreateTextNode stores raw text. Characters such as < and & are escaped when the
                // document is serialised, so values need no manual escaping.
                campoAdicional.AppendChild(xmlComprobante.CreateTextNode(campo.getValor()));

                infoAdicionalNode.AppendChild(campoAdicional);
            }

            return infoAdicionalNode;

        }

        /// <summary>
        /// Builds impuestos with one impuesto per ImpuestoComprobanteRetencion. It always writes
        /// codigo, codigoRetencion, baseImponible, porcentajeRetener, valorRetenido and
        /// codDocSustento, then numDocSustento and fechaEmisionDocSustento when present.
        /// construirXMLImpuestosComprobanteRetencion200 takes the same type but stops after
        /// valorRetenido.
        /// </summary>
        public XmlNode construirXMLImpuestosComprobanteRetencion(List<ImpuestoComprobanteRetencion> impuestos, XmlDocument xmlComprobante)
        {
            XmlNode impuestosNode = xmlComprobante.CreateElement("impuestos");

            foreach (ImpuestoComprobanteRetencion impuesto in impuestos)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("impuesto");

                XmlNode codigoNode = xmlComprobante.CreateElement("codigo");
                codigoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigo()));
                impuestoNode.AppendChild(codigoNode);

                XmlNode codigoRetencionNode = xmlComprobante.CreateElement("codigoRetencion");
                codigoRetencionNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigoRetencion()));
                impuestoNode.AppendChild(codigoRetencionNode);

                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponible");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getBaseImponible()));
                impuestoNode.AppendChild(baseImponibleNode);

                XmlNode porcentajeRetenerNode = xmlComprobante.CreateElement("porcentajeRetener");
                porcentajeRetenerNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPorcentajeRetener()));
                impuestoNode.AppendChild(porcentajeRetenerNode);

                XmlNode valorRetenidoNode = xmlComprobante.CreateElement("valorRetenido");
                valorRetenidoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getValorRetenido()));
                impuestoNode.AppendChild(valorRetenidoNode);

                XmlNode codDocSustentoNode = xmlComprobante.CreateElement("codDocSustento");
                codDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodDocSustento()));
                impuestoNode.AppendChild(codDocSustentoNode);

                // Only null is tested here, not empty, so an empty string still produces a
                // numDocSustento element. This differs from the null-or-empty checks used by the
                // other builders.
                if (impuesto.getNumDocSustento() != null)
                {
                    XmlNode numDocSustentoNode = xmlComprobante.CreateElement("numDocSustento");
                    numDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getNumDocSustento()));
                    impuestoNode.AppendChild(numDocSustentoNode);
                }

                // fechaEmisionDocSustento follows the same null-only rule. When both exist, it is
                // written after numDocSustento.
                if (impuesto.getFechaEmisionDocSustento() != null)
                {
                    XmlNode fechaEmisionDocSustentoNode = xmlComprobante.CreateElement("fechaEmisionDocSustento");
                    fechaEmisionDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getFechaEmisionDocSustento()));
                    impuestoNode.AppendChild(fechaEmisionDocSustentoNode);
                }

                impuestosNode.AppendChild(impuestoNode);


            }

            return impuestosNode;

        }

        /// <summary>
        /// Builds a retenciones wrapper with one retencion child per Retencion200. Each child holds
        /// the same five leaves, in the same order, as
        /// construirXMLImpuestosComprobanteRetencion200, but under different wrapper names. All
        /// five leaves are unconditional.
        /// </summary>
        public XmlNode construirXMLRetenciones200(List<Retencion200> impuestos, XmlDocument xmlComprobante)
        {
            // The local variables are named impuestos, but the elements written are retenciones
            // and retencion.
            XmlNode impuestosNode = xmlComprobante.CreateElement("retenciones");

            // Each Retencion200 becomes exactly one retencion element with five children.
            foreach (Retencion200 impuesto in impuestos)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("retencion");

                XmlNode codigoNode = xmlComprobante.CreateElement("codigo");
                codigoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigo()));
                impuestoNode.AppendChild(codigoNode);

                XmlNode codigoRetencionNode = xmlComprobante.CreateElement("codigoRetencion");
                codigoRetencionNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigoRetencion()));
                impuestoNode.AppendChild(codigoRetencionNode);

                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponible");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getBaseImponible()));
                impuestoNode.AppendChild(baseImponibleNode);

                XmlNode porcentajeRetenerNode = xmlComprobante.CreateElement("porcentajeRetener");
                porcentajeRetenerNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPorcentajeRetener()));
                impuestoNode.AppendChild(porcentajeRetenerNode);

                XmlNode valorRetenidoNode = xmlComprobante.CreateElement("valorRetenido");
                valorRetenidoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getValorRetenido()));
                impuestoNode.AppendChild(valorRetenidoNode);

                impuestosNode.AppendChild(impuestoNode);
            }

            return impuestosNode;

        }

        /// <summary>
        /// Takes the same ImpuestoComprobanteRetencion list as
        /// construirXMLImpuestosComprobanteRetencion but writes only the first five leaves.
        /// codDocSustento, numDocSustento and fechaEmisionDocSustento are never emitted here, even
        /// when the objects hold them.
        /// </summary>
        public XmlNode construirXMLImpuestosComprobanteRetencion200(List<ImpuestoComprobanteRetencion> impuestos, XmlDocument xmlComprobante)
        {
            // The output structure is impuestos/impuesto, the same wrapper names as
            // construirXMLImpuestos, though the leaves differ.
            XmlNode impuestosNode = xmlComprobante.CreateElement("impuestos");

            foreach (ImpuestoComprobanteRetencion impuesto in impuestos)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("impuesto");

                XmlNode codigoNode = xmlComprobante.CreateElement("codigo");
                codigoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigo()));
                impuestoNode.AppendChild(codigoNode);

                XmlNode codigoRetencionNode = xmlComprobante.CreateElement("codigoRetencion");
                codigoRetencionNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigoRetencion()));
                impuestoNode.AppendChild(codigoRetencionNode);

                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponible");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getBaseImponible()));
                impuestoNode.AppendChild(baseImponibleNode);

                XmlNode porcentajeRetenerNode = xmlComprobante.CreateElement("porcentajeRetener");
                porcentajeRetenerNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPorcentajeRetener()));
                impuestoNode.AppendChild(porcentajeRetenerNode);

                XmlNode valorRetenidoNode = xmlComprobante.CreateElement("valorRetenido");
                valorRetenidoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getValorRetenido()));
                impuestoNode.AppendChild(valorRetenidoNode);

                impuestosNode.AppendChild(impuestoNode);


            }

            return impuestosNode;

        }

        /// <summary>
        /// Returns a single retencion element holding one dividendos child per Dividendos entry,
        /// each with fechaPagoDiv, imRentaSoc and ejerFisUtDiv. Unlike the other builders, the
        /// outer element is the singular retencion and the repeated child is dividendos. An empty
        /// list gives an empty retencion element. Example: two entries give one retencion with two
        /// dividendos children.
        /// </summary>
        public XmlNode construirXMLDividendosComprobanteRetencion200(List<Dividendos> dividendos, XmlDocument xmlComprobante)
        {
            XmlNode retencionNode = xmlComprobante.CreateElement("retencion");

            // Only the retencion element is created outside the loop, so all dividendos end up
            // side by side inside it.
            foreach (Dividendos dividendo in dividendos)
            {

                XmlNode dividendosNode = xmlComprobante.CreateElement("dividendos");

                XmlNode fechaPagoDivNode = xmlComprobante.CreateElement("fechaPagoDiv");
                fechaPagoDivNode.AppendChild(xmlComprobante.CreateTextNode(dividendo.getFechaPagoDiv()));
                dividendosNode.AppendChild(fechaPagoDivNode);

                XmlNode imRentaSocNode = xmlComprobante.CreateElement("imRentaSoc");
                imRentaSocNode.AppendChild(xmlComprobante.CreateTextNode(dividendo.getImRentaSoc()));
                dividendosNode.AppendChild(imRentaSocNode);

                XmlNode ejerFisUtDivNode = xmlComprobante.CreateElement("ejerFisUtDiv");
                ejerFisUtDivNode.AppendChild(xmlComprobante.CreateTextNode(dividendo.getEjerFisUtDiv()));
                dividendosNode.AppendChild(ejerFisUtDivNode);

                retencionNode.AppendChild(dividendosNode);

            }

            return retencionNode;

        }

        /// <summary>
        /// Builds reembolsos with one reembolsoDetalle per entry. Nine leaves are written
        /// unconditionally, in fixed order from tipoIdentificacionProveedorReembolso to
        /// numeroAutorizacionDocReemb. An optional detalleImpuestos block from
        /// construirXMLDetImpRembolsoRetencion200 follows them.
        /// </summary>
        public XmlNode construirXMLReembolsosRetencion200(List<ReembolsoDetalle> reembolsoDetalles, XmlDocument xmlComprobante)
        {
            XmlNode impuestosNode = xmlComprobante.CreateElement("reembolsos");

            // The loop variable is named impuesto but holds a ReembolsoDetalle.
            foreach (ReembolsoDetalle impuesto in reembolsoDetalles)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("reembolsoDetalle");

                XmlNode tipoIdentificacionProveedorReembolsoNode = xmlComprobante.CreateElement("tipoIdentificacionProveedorReembolso");
                tipoIdentificacionProveedorReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTipoIdentificacionProveedorReembolso()));
                impuestoNode.AppendChild(tipoIdentificacionProveedorReembolsoNode);

                XmlNode identificacionProveedorReembolsoNode = xmlComprobante.CreateElement("identificacionProveedorReembolso");
                identificacionProveedorReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getIdentificacionProveedorReembolso()));
                impuestoNode.AppendChild(identificacionProveedorReembolsoNode);

                // The local names codPaisPagoNode and tipoReembolsoNode are shorter than the
                // elements they write, codPaisPagoProveedorReembolso and tipoProveedorReembolso.
                XmlNode codPaisPagoNode = xmlComprobante.CreateElement("codPaisPagoProveedorReembolso");
                codPaisPagoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodPaisPagoProveedorReembolso()));
                impuestoNode.AppendChild(codPaisPagoNode);

                XmlNode tipoReembolsoNode = xmlComprobante.CreateElement("tipoProveedorReembolso");
                tipoReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTipoProveedorReembolso()));
                impuestoNode.AppendChild(tipoReembolsoNode);

                XmlNode codDocReembolsoNode = xmlComprobante.CreateElement("codDocReembolso");
                codDocReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodDocReembolso()));
                impuestoNode.AppendChild(codDocReembolsoNode);

                XmlNode estabDocReembolsoNode = xmlComprobante.CreateElement("estabDocReembolso");
                estabDocReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getEstabDocReembolso()));
                impuestoNode.AppendChild(estabDocReembolsoNode);

                XmlNode ptoEmiDocReembolsoNode = xmlComprobante.CreateElement("ptoEmiDocReembolso");
                ptoEmiDocReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPtoEmiDocReembolso()));
                impuestoNode.AppendChild(ptoEmiDocReembolsoNode);

                XmlNode secuencialDocReembolsoNode = xmlComprobante.CreateElement("secuencialDocReembolso");
                secuencialDocReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getSecuencialDocReembolso()));
                impuestoNode.AppendChild(secuencialDocReembolsoNode);

                XmlNode fechaEmisionDocReembolsoNode = xmlComprobante.CreateElement("fechaEmisionDocReembolso");
                fechaEmisionDocReembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getFechaEmisionDocReembolso()));
                impuestoNode.AppendChild(fechaEmisionDocReembolsoNode);

                XmlNode numeroAutorizacionDocReembNode = xmlComprobante.CreateElement("numeroAutorizacionDocReemb");
                numeroAutorizacionDocReembNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getNumeroAutorizacionDocReemb()));
                impuestoNode.AppendChild(numeroAutorizacionDocReembNode);

                // The tax block is appended only when getDetalleImpuesto200 returns a list with at
                // least one entry whose first element is non-null. Otherwise the reembolsoDetalle
                // ends at numeroAutorizacionDocReemb.
                if(impuesto.getDetalleImpuesto200() != null && impuesto.getDetalleImpuesto200().Count > 0 && impuesto.getDetalleImpuesto200().ElementAt(0) != null)
                {
                    // The nested detalleImpuestos block follows numeroAutorizacionDocReemb, making
                    // it the last child of reembolsoDetalle.
                    impuestoNode.AppendChild(construirXMLDetImpRembolsoRetencion200(impuesto.getDetalleImpuesto200(), xmlComprobante));
                }

                impuestosNode.AppendChild(impuestoNode);

            }

            return impuestosNode;



        }

        /// <summary>
        /// Builds detalleImpuestos with one detalleImpuesto per entry: codigo, codigoPorcentaje,
        /// tarifa and baseImponibleReembolso, all unconditional. The base value is written under
        /// baseImponibleReembolso, not baseImponible as in the other tax builders.
        /// </summary>
        public XmlNode construirXMLDetImpRembolsoRetencion200(List<detalleImpuesto200> detalleImpuesto200s, XmlDocument xmlComprobante)
        {
            XmlNode impuestosNode = xmlComprobante.CreateElement("detalleImpuestos");

            foreach (detalleImpuesto200 impuesto in detalleImpuesto200s)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("detalleImpuesto");

                XmlNode codigoNode = xmlComprobante.CreateElement("codigo");
                codigoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigo()));
                impuestoNode.AppendChild(codigoNode);

                XmlNode codigoPorcentajeNode = xmlComprobante.CreateElement("codigoPorcentaje");
                codigoPorcentajeNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigoPorcentaje()));
                impuestoNode.AppendChild(codigoPorcentajeNode);

                XmlNode tarifaNode = xmlComprobante.CreateElement("tarifa");
                tarifaNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTarifa()));
                impuestoNode.AppendChild(tarifaNode);

                // The local name baseImponibleNode writes an element named baseImponibleReembolso.
                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponibleReembolso");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getBaseImponibleReembolso()));
                impuestoNode.AppendChild(baseImponibleNode);

                impuestosNode.AppendChild(impuestoNode);

            }

            return impuestosNode;

        }

        /// <summary>
        /// Builds docsSustento with one docSustento per entry and seventeen leaves, each written
        /// unconditionally, so every field produces an element even when its value is empty.
        /// Nothing here appends impuestosDocSustento or reembolsos blocks into a docSustento.
        /// </summary>
        public XmlNode construirXMLDocumentoSustentoRetencion200(List<DocumentoSustentoRetencion2> documentoSustentos, XmlDocument xmlComprobante)
        {
            // The wrapper is named docsSustento, and each entry becomes a docSustento.
            XmlNode documentoSustentoNode = xmlComprobante.CreateElement("docsSustento");

            foreach (DocumentoSustentoRetencion2 impuesto in documentoSustentos)
            {

                XmlNode docSustentoNode = xmlComprobante.CreateElement("docSustento");

                XmlNode codSustentoNode = xmlComprobante.CreateElement("codSustento");
                codSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodSustento()));
                docSustentoNode.AppendChild(codSustentoNode);

                XmlNode codDocSustentoNode = xmlComprobante.CreateElement("codDocSustento");
                codDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodDocSustento()));
                docSustentoNode.AppendChild(codDocSustentoNode);

                XmlNode numDocSustentoNode = xmlComprobante.CreateElement("numDocSustento");
                numDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getNumDocSustento()));
                docSustentoNode.AppendChild(numDocSustentoNode);

                XmlNode fechaEmisionNode = xmlComprobante.CreateElement("fechaEmisionDocSustento");
                fechaEmisionNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getFechaEmisionDocSustento()));
                docSustentoNode.AppendChild(fechaEmisionNode);

                XmlNode fechaRegistroContableNode = xmlComprobante.CreateElement("fechaRegistroContable");
                fechaRegistroContableNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getFechaRegistroContable()));
                docSustentoNode.AppendChild(fechaRegistroContableNode);

                XmlNode numAutDocSustentoNode = xmlComprobante.CreateElement("numAutDocSustento");
                numAutDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getNumAutDocSustento()));
                docSustentoNode.AppendChild(numAutDocSustentoNode);

                XmlNode pagoLocExtNode = xmlComprobante.CreateElement("pagoLocExt");
                pagoLocExtNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPagoLocExt()));
                docSustentoNode.AppendChild(pagoLocExtNode);

                XmlNode tipoRegiNode = xmlComprobante.CreateElement("tipoRegi");
                tipoRegiNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTipoRegi()));
                docSustentoNode.AppendChild(tipoRegiNode);

                XmlNode paisEfecPagoNode = xmlComprobante.CreateElement("paisEfecPago");
                paisEfecPagoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPaisEfecPago()));
                docSustentoNode.AppendChild(paisEfecPagoNode);

                XmlNode aplicConvenioNode = xmlComprobante.CreateElement("aplicConvDobTrib");
                aplicConvenioNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getAplicConvDobTrib()));
                docSustentoNode.AppendChild(aplicConvenioNode);

                XmlNode aplicCopagoNode = xmlComprobante.CreateElement("aplicCopagExtSujRetNorLegnvDobTrib");
                aplicCopagoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPagExtSujRetNorLeg()));
                docSustentoNode.AppendChild(aplicCopagoNode);

                XmlNode pagoRegFisNode = xmlComprobante.CreateElement("pagoRegFis");
                pagoRegFisNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getPagoRegFis()));
                docSustentoNode.AppendChild(pagoRegFisNode);

                // The three reimbursement totals are always written. An entry with no
                // reimbursements still yields totalComprobantesReembolso,
                // totalBaseImponibleReembolso and totalImpuestoReembolso elements, holding
                // whatever text the getters return.
                XmlNode totalCompRembolsoNode = xmlComprobante.CreateElement("totalComprobantesReembolso");
                totalCompRembolsoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTotalComprobantesReembolso()));
                docSustentoNode.AppendChild(totalCompRembolsoNode);

                XmlNode importeTotBaseimpReeNode = xmlComprobante.CreateElement("totalBaseImponibleReembolso");
                importeTotBaseimpReeNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTotalBaseImponibleReembolso()));
                docSustentoNode.AppendChild(importeTotBaseimpReeNode);

                XmlNode totalImpuestReemboNode = xmlComprobante.CreateElement("totalImpuestoReembolso");
                totalImpuestReemboNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTotalImpuestoReembolso()));
                docSustentoNode.AppendChild(totalImpuestReemboNode);

                XmlNode totalSinImpuestosNode = xmlComprobante.CreateElement("totalSinImpuestos");
                totalSinImpuestosNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTotalSinImpuestos()));
                docSustentoNode.AppendChild(totalSinImpuestosNode);

                XmlNode importeTotalNode = xmlComprobante.CreateElement("importeTotal");
                importeTotalNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getImporteTotal()));
                docSustentoNode.AppendChild(importeTotalNode);

                documentoSustentoNode.AppendChild (docSustentoNode);
            }

            return documentoSustentoNode;


        }

        /// <summary>
        /// Builds impuestosDocSustento with one impuestoDocSustento per entry:
        /// codImpuestoDocSustento, codigoPorcentaje, baseImponible, tarifa and valorImpuesto, all
        /// unconditional. The order places baseImponible before tarifa, the reverse of
        /// construirXMLImpuestos.
        /// </summary>
        public XmlNode construirXMLImpuestosDocSustento200(List<ImpuestoDocSustento> impuestoDocSustentos, XmlDocument xmlComprobante)
        {
            XmlNode impuestoDocSustentoNode = xmlComprobante.CreateElement("impuestosDocSustento");

            foreach (ImpuestoDocSustento impuesto in impuestoDocSustentos)
            {

                XmlNode impuestoNode = xmlComprobante.CreateElement("impuestoDocSustento");

                XmlNode codImpuestoDocSustentoNode = xmlComprobante.CreateElement("codImpuestoDocSustento");
                codImpuestoDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodImpuestoDocSustento()));
                impuestoNode.AppendChild(codImpuestoDocSustentoNode);

                XmlNode codigoPorcentajeNode = xmlComprobante.CreateElement("codigoPorcentaje");
                codigoPorcentajeNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getCodigoPorcentaje()));
                impuestoNode.AppendChild(codigoPorcentajeNode);

                XmlNode baseImponibleNode = xmlComprobante.CreateElement("baseImponible");
                baseImponibleNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getBaseImponible()));
                impuestoNode.AppendChild(baseImponibleNode);

                XmlNode tarifaNode = xmlComprobante.CreateElement("tarifa");
                tarifaNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getTarifa()));
                impuestoNode.AppendChild(tarifaNode);

                // valorImpuesto comes last and is written unconditionally.
                XmlNode valorImpuestoNode = xmlComprobante.CreateElement("valorImpuesto");
                valorImpuestoNode.AppendChild(xmlComprobante.CreateTextNode(impuesto.getValorImpuesto()));
                impuestoNode.AppendChild(valorImpuestoNode);

                impuestoDocSustentoNode.AppendChild(impuestoNode);

            }

            return impuestoDocSustentoNode;

        }

        /// <summary>
        /// Builds destinatarios with one destinatario per Destinatario: four required leaves, up to
        /// seven optional ones, then that entry's detalles block from
        /// construirXMLDetallesGuiaRemision. Example: an entry whose only filled optional field is
        /// ruta gives identificacionDestinatario, razonSocialDestinatario, dirDestinatario,
        /// motivoTraslado, ruta and detalles.
        /// </summary>
        public XmlNode construirXMLDestinatarios(List<Destinatario> destinatarios, XmlDocument xmlComprobante)
        {
            XmlNode destinatariosNode = xmlComprobante.CreateElement("destinatarios");

            foreach (Destinatario destinatario in destinatarios)
            {

                // Four leaves follow unconditionally: identificacionDestinatario,
                // razonSocialDestinatario, dirDestinatario and motivoTraslado.
                XmlNode destinatarioNode = xmlComprobante.CreateElement("destinatario");

                XmlNode identificacionNode = xmlComprobante.CreateElement("identificacionDestinatario");
                identificacionNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getIdentificacionDestinatario()));
                destinatarioNode.AppendChild(identificacionNode);

                XmlNode razonSocialNode = xmlComprobante.CreateElement("razonSocialDestinatario");
                razonSocialNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getRazonSocialDestinatario()));
                destinatarioNode.AppendChild(razonSocialNode);

                XmlNode dirDestinatarioNode = xmlComprobante.CreateElement("dirDestinatario");
                dirDestinatarioNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getDirDestinatario()));
                destinatarioNode.AppendChild(dirDestinatarioNode);

                XmlNode motivoTrasladoNode = xmlComprobante.CreateElement("motivoTraslado");
                motivoTrasladoNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getMotivoTraslado()));
                destinatarioNode.AppendChild(motivoTrasladoNode);

                // Each optional leaf is written only when its getter returns a string that is
                // neither null nor empty. The checks are independent, so any subset may appear,
                // always in this fixed order.
                if (destinatario.getDocAduaneroUnico() != null && destinatario.getDocAduaneroUnico() != "")
                {
                    XmlNode docAduaneroUnicoNode = xmlComprobante.CreateElement("docAduaneroUnico");
                    docAduaneroUnicoNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getDocAduaneroUnico()));
                    destinatarioNode.AppendChild(docAduaneroUnicoNode);
                }

                if (destinatario.getCodEstabDestino() != null && destinatario.getCodEstabDestino() != "")
                {
                    XmlNode codDestinoNode = xmlComprobante.CreateElement("codEstabDestino");
                    codDestinoNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getCodEstabDestino()));
                    destinatarioNode.AppendChild(codDestinoNode);
                }

                if (destinatario.getRuta() != null && destinatario.getRuta() != "")
                {
                    XmlNode rutaNode = xmlComprobante.CreateElement("ruta");
                    rutaNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getRuta()));
                    destinatarioNode.AppendChild(rutaNode);
                }

                if (destinatario.getCodDocSustento() != null && destinatario.getCodDocSustento() != "")
                {
                    XmlNode codDocSustentoNode = xmlComprobante.CreateElement("codDocSustento");
                    codDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getCodDocSustento()));
                    destinatarioNode.AppendChild(codDocSustentoNode);
                }

                if (destinatario.getNumDocSustento() != null && destinatario.getNumDocSustento() != "")
                {
                    XmlNode numDocSustentoNode = xmlComprobante.CreateElement("numDocSustento");
                    numDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getNumDocSustento()));
                    destinatarioNode.AppendChild(numDocSustentoNode);
                }

                if (destinatario.getNumAutDocSustento() != null && destinatario.getNumAutDocSustento() != "")
                {
                    XmlNode numAutDocSustentoNode = xmlComprobante.CreateElement("numAutDocSustento");
                    numAutDocSustentoNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getNumAutDocSustento()));
                    destinatarioNode.AppendChild(numAutDocSustentoNode);
                }

                if (destinatario.getFechaEmisionDocSustento() != null && destinatario.getFechaEmisionDocSustento() != "")
                {
                    XmlNode fechaEmisionNode = xmlComprobante.CreateElement("fechaEmisionDocSustento");
                    fechaEmisionNode.AppendChild(xmlComprobante.CreateTextNode(destinatario.getFechaEmisionDocSustento()));
                    destinatarioNode.AppendChild(fechaEmisionNode);
                }

                // The detalles block is appended unconditionally and last. getDetalles must not
                // return null, because construirXMLDetallesGuiaRemision iterates it directly. An
                // empty list gives an empty detalles element.
                destinatarioNode.AppendChild(construirXMLDetallesGuiaRemision(destinatario.getDetalles(), xmlComprobante));

                destinatariosNode.AppendChild(destinatarioNode);

            }

            return destinatariosNode;

        }

        /// <summary>
        /// Builds motivos with one motivo per entry, each holding razon then valor. Both leaves are
        /// always written.
        /// </summary>
        public XmlNode construirXMLMotivos(List<Motivo> motivos, XmlDocument xmlComprobante)
        {
            XmlNode motivosNode = xmlComprobante.CreateElement("motivos");

            // Every Motivo yields one motivo, so an empty list produces an empty motivos element.
            foreach(Motivo motivoTemp in motivos)
            {
                XmlNode motivoNode = xmlComprobante.CreateElement("motivo");

                XmlNode razonNode = xmlComprobante.CreateElement("razon");
                razonNode.AppendChild(xmlComprobante.CreateTextNode(motivoTemp.getRazon()));
                motivoNode.AppendChild(razonNode);

                XmlNode valorNode = xmlComprobante.CreateElement("valor");
                valorNode.AppendChild(xmlComprobante.CreateTextNode(motivoTemp.getValor()));
                motivoNode.AppendChild(valorNode);

                motivosNode.AppendChild(motivoNode);
            }

            return motivosNode;

        }

        /// <summary>
        /// Uses the same layout as construirXMLDetallesFactura, except that the first code element
        /// is codigoInterno and the optional second one is codigoAdicional. The detallesAdicionales
        /// block uses the same three-part guard, and the impuestos block from construirXMLImpuestos
        /// is always last.
        /// </summary>
        public XmlNode construirXMLDetallesNotaCredito(List<DetalleNotaCredito> detalles, XmlDocument xmlComprobante)
        {
            XmlNode detallesNode = xmlComprobante.CreateElement("detalles");

            foreach (DetalleNotaCredito detalle in detalles)
            {

                XmlNode detalleNode = xmlComprobante.CreateElement("detalle");

                XmlNode codigoInternoNode = xmlComprobante.CreateElement("codigoInterno");
                codigoInternoNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCodigoInterno()));
                detalleNode.AppendChild(codigoInternoNode);

                // codigoAdicional is dropped when null or empty, matching codigoAuxiliar in
                // construirXMLDetallesFactura.
                if (detalle.getCodigoAdicional() != null && detalle.getCodigoAdicional() != "")
                {
                    XmlNode codigoAdicionalNode = xmlComprobante.CreateElement("codigoAdicional");
                    codigoAdicionalNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCodigoAdicional()));
                    detalleNode.AppendChild(codigoAdicionalNode);
                }

                XmlNode descripcionNode = xmlComprobante.CreateElement("descripcion");
                descripcionNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getDescripcion()));
                detalleNode.AppendChild(descripcionNode);

                XmlNode cantidadNode = xmlComprobante.CreateElement("cantidad");
                cantidadNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getCantidad()));
                detalleNode.AppendChild(cantidadNode);

                XmlNode precioUnitarioNode = xmlComprobante.CreateElement("precioUnitario");
                precioUnitarioNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getPrecioUnitario()));
                detalleNode.AppendChild(precioUnitarioNode);

                // descuento is optional under the same null-or-empty rule.
                if (detalle.getDescuento() != null && detalle.getDescuento() != "")
                {
                    XmlNode descuentoNode = xmlComprobante.CreateElement("descuento");
                    descuentoNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getDescuento()));
                    detalleNode.AppendChild(descuentoNode);
                }

                XmlNode precioTotalSinImpuestoNode = xmlComprobante.CreateElement("precioTotalSinImpuesto");
                precioTotalSinImpuestoNode.AppendChild(xmlComprobante.CreateTextNode(detalle.getPrecioTotalSinImpuesto()));
                detalleNode.AppendChild(precioTotalSinImpuestoNode);

                // The guard matches the one in construirXMLDetallesFactura: a null list, an empty
                // list or a null first entry each skip the block.
                if (detalle.getDetallesAdicionales() != null && detalle.getDetallesAdicionales().Count > 0 && detalle.getDetallesAdicionales().ElementAt(0) != null)
                {
                    detalleNode.AppendChild(construirXMLDetallesAdicionales(detalle.getDetallesAdicionales(), xmlComprobante));
                }

                // getImpuestos must return a list: null makes the foreach in construirXMLImpuestos
                // throw NullReferenceException, and an empty list writes an empty impuestos
                // element.
                detalleNode.AppendChild(construirXMLImpuestos(detalle.getImpuestos(), xmlComprobante));

                detallesNode.AppendChild(detalleNode);
            }

            return detallesNode;


        }


    }
}
