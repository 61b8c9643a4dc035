/*
 * Builds the XML for a factura voucher on top of the document produced by the inherited
 * ComprobanteGeneral builder. The class holds buyer data, totals and optional foreign-trade fields
 * as strings, plus four lists: tax totals, payments, detail lines and additional fields. Callers
 * fill these through setters or through the live lists the getters return. crearXMLComprobante
 * records the type name, takes the base root, stamps version and id, then fills an infoFactura
 * block in a fixed order. It appends most optional elements only when their value is non-null and
 * non-empty. Util turns each list into its node, and the detalles and infoAdicional blocks follow
 * infoFactura under the root.
 */
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DorraVio.TiposComprobantes
{
    /// <summary>
    /// All amounts and codes are kept as strings and written as given; the builder does no
    /// formatting or arithmetic on them.
    /// </summary>
    public class Factura : ComprobanteGeneral
    {
        
        private string tipoIdentificacionComprador;
        private string guiaRemision;
        private string razonSocialComprador;
        private string direccionComprador;
        private string identificacionComprador;
        private string totalSinImpuestos;
        private string totalDescuento;
        private string propina;

        /// <summary>
        /// Foreign-trade fields. Each is written inside infoFactura only when it holds a non-empty
        /// string, so leaving them null leaves them out of the output.
        /// </summary>
        private string comercioExterior;
        private string incoTermFactura;
        private string lugarIncoTerm;
        private string paisOrigen;
        private string puertoEmbarque;
        private string puertoDestino;
        private string paisDestino;
        private string paisAdquisicion;
        private string incoTermTotalSinImpuestos;

        /// <summary>
        /// Tax totals list. It is passed to Util for the totalConImpuestos node on every build,
        /// even when empty.
        /// </summary>
        private List<TotalImpuesto> totalConImpuesto;
        private string importeTotal;
        private string moneda;
        private string placa;
        /// <summary>
        /// Payments list. Like the tax totals, it is handed to Util on every build with no null or
        /// empty check.
        /// </summary>
        private List<Pago> pagos;
        private List<DetalleFactura> detalles;
        private List<CampoAdicional> infoAdicional;

        /// <summary>
        /// Every list starts empty so callers can fill them through the getters without a set call
        /// first.
        /// </summary>
        public Factura()
        {
            totalConImpuesto = new List<TotalImpuesto>();
            pagos = new List<Pago>();
            detalles = new List<DetalleFactura>();
            infoAdicional = new List<CampoAdicional>();
        }

        /// <summary>
        /// Each call asks the base builder for a document and returns it after appending. Element
        /// order inside infoFactura follows the order of the append calls, so moving a block moves
        /// its element in the output.
        /// </summary>
        public override XmlDocument crearXMLComprobante()
        {
            Util util = new Util();
            /**Setear valores de tipo de documento y secuencial*/
            setTipoDoc("factura");
            // The type name is set just before this call, so the inherited state already holds it
            // while the base builder runs. The returned root is then extended in place.
            XmlDocument xmlDocumento = base.crearXMLComprobante();
            XmlElement rootElement = xmlDocumento.DocumentElement;
            rootElement.SetAttribute("version", "1.1.0");
            rootElement.SetAttribute("id", "comprobante");

            /******Construcción del bloque infoFactura*******/
            XmlNode infoFactura = xmlDocumento.CreateElement("infoFactura");

            /**Elemento fechaEmision*/
            XmlNode fechaEmision = xmlDocumento.CreateElement("fechaEmision");
            // fechaEmision is always written, with no check, as the first child of infoFactura.
            fechaEmision.AppendChild(xmlDocumento.CreateTextNode(this.getFechaEmision()));
            infoFactura.AppendChild(fechaEmision);

            /**Elemento dirEstablecimiento*/
            if(this.getDirEstablecimiento() != null && this.getDirEstablecimiento() != "")
            {
                // Optional elements follow one pattern: the element is created only when the value
                // is non-null and differs from the empty string. The comparison is by value, so an
                // empty string has the same effect as null.
                XmlNode dirEstablecimiento = xmlDocumento.CreateElement("dirEstablecimiento");
                dirEstablecimiento.AppendChild(xmlDocumento.CreateTextNode(this.getDirEstablecimiento()));
                infoFactura.AppendChild(dirEstablecimiento);
            }

            /**Elemento contribuyenteEspecial*/
            if(this.getContribuyenteEspecial() != null && this.getContribuyenteEspecial() != "")
            {
                XmlNode contribuyenteEspecial = xmlDocumento.CreateElement("contribuyenteEspecial");
                contribuyenteEspecial.AppendChild(xmlDocumento.CreateTextNode(this.getContribuyenteEspecial()));
                infoFactura.AppendChild(contribuyenteEspecial);
            }

            /**Elemento obligadoContabilidad*/
            XmlNode ObligadoContabilidad = xmlDocumento.CreateElement("obligadoContabilidad");
            // obligadoContabilidad is created and appended unconditionally, whatever its value.
            ObligadoContabilidad.AppendChild(xmlDocumento.CreateTextNode(this.getObligadoContabilidad()));
            infoFactura.AppendChild(ObligadoContabilidad);

            /**Elemento comercioExterior*/
            if (this.getComercioExterior() != null && this.getComercioExterior() != "")
            {
                // The foreign-trade elements from here to paisAdquisicion are each optional and
                // independent; setting one neither requires nor adds any other.
                XmlNode comercioExterior = xmlDocumento.CreateElement("comercioExterior");
                comercioExterior.AppendChild(xmlDocumento.CreateTextNode(this.getComercioExterior()));
                infoFactura.AppendChild(comercioExterior);
            }
            /**Elemento incoTermFactura */
            if (this.getIncoTermFactura() != null && this.getIncoTermFactura() != "")
            {
                XmlNode incoTermFactura = xmlDocumento.CreateElement("incoTermFactura");
                incoTermFactura.AppendChild(xmlDocumento.CreateTextNode(this.getIncoTermFactura()));
                infoFactura.AppendChild(incoTermFactura);
            }
            /**Elemento lugarIncoTerm */
            if (this.getLugarIncoTerm() != null && this.getLugarIncoTerm() != "")
            {
                XmlNode lugarIncoTerm = xmlDocumento.CreateElement("lugarIncoTerm");
                lugarIncoTerm.AppendChild(xmlDocumento.CreateTextNode(this.getLugarIncoTerm()));
                infoFactura.AppendChild(lugarIncoTerm);
            }

            /**Elemento paisOrigen */
            if (this.getPaisOrigen() != null && this.getPaisOrigen() != "")
            {
                XmlNode paisOrigen = xmlDocumento.CreateElement("paisOrigen");
                paisOrigen.AppendChild(xmlDocumento.CreateTextNode(this.getPaisOrigen()));
                infoFactura.AppendChild(paisOrigen);
            }
            /**Elemento puertoEmbarque */
            if (this.getPuertoEmbarque() != null && this.getPuertoEmbarque() != "")
            {
                XmlNode puertoEmbarque = xmlDocumento.CreateElement("puertoEmbarque");
                puertoEmbarque.AppendChild(xmlDocumento.CreateTextNode(this.getPuertoEmbarque()));
                infoFactura.AppendChild(puertoEmbarque);
            }
            /**Elemento puertoDestino */
            if (this.getPuertoDestino() != null && this.getPuertoDestino() != "")
            {
                XmlNode puertoDestino = xmlDocumento.CreateElement("puertoDestino");
                puertoDestino.AppendChild(xmlDocumento.CreateTextNode(this.getPuertoDestino()));
                infoFactura.AppendChild(puertoDestino);
            }
            /**Elemento paisDestino */
            if (this.getPaisDestino() != null && this.getPaisDestino() != "")
            {
                XmlNode paisDestino = xmlDocumento.CreateElement("paisDestino");
                paisDestino.AppendChild(xmlDocumento.CreateTextNode(this.getPaisDestino()));
                infoFactura.AppendChild(paisDestino);
            }
            /**Elemento paisAdquisicion */
            if (this.getPaisAdquisicion() != null && this.getPaisAdquisicion() != "")
            {
                XmlNode paisAdquisicion = xmlDocumento.CreateElement("paisAdquisicion");
                paisAdquisicion.AppendChild(xmlDocumento.CreateTextNode(this.getPaisAdquisicion()));
                infoFactura.AppendChild(paisAdquisicion);
            }
            
            /**Elemento tipoIdentificacionComprador*/
            XmlNode tipoIdentificacionComprador = xmlDocumento.CreateElement("tipoIdentificacionComprador");
            // tipoIdentificacionComprador, razonSocialComprador, direccionComprador,
            // totalSinImpuestos and importeTotal are created and appended without any check on
            // their value.
            tipoIdentificacionComprador.AppendChild(xmlDocumento.CreateTextNode(this.getTipoIdentificacionComprador()));
            infoFactura.AppendChild(tipoIdentificacionComprador);

            /**Elemento guiaRemision*/
            if(this.getGuiaRemision() != null && guiaRemision != "")
            {
                // Inside this block, the local XmlNode named guiaRemision hides the field. The
                // condition above sits outside the block, so both its getter call and its plain
                // name read the field.
                XmlNode guiaRemision = xmlDocumento.CreateElement("guiaRemision");
                guiaRemision.AppendChild(xmlDocumento.CreateTextNode(this.getGuiaRemision()));
                infoFactura.AppendChild(guiaRemision);
            }

            /**Elemento razonSocialComprador*/
            XmlNode razonSocialComprador = xmlDocumento.CreateElement("razonSocialComprador");
            razonSocialComprador.AppendChild(xmlDocumento.CreateTextNode(this.getRazonSocialComprador()));
            infoFactura.AppendChild(razonSocialComprador);

            /**Elemento identificacionComprador*/
            if(identificacionComprador != null && identificacionComprador != "")
            {
                // identificacionComprador is optional here, unlike the other buyer fields. The
                // condition reads the field directly, because the local of the same name exists
                // only inside this block.
                XmlNode identificacionComprador = xmlDocumento.CreateElement("identificacionComprador");
                identificacionComprador.AppendChild(xmlDocumento.CreateTextNode(this.getIdentificacionComprador()));
                infoFactura.AppendChild(identificacionComprador);
            }

            /**Elemento direccionComprador*/
            XmlNode direccionComprador = xmlDocumento.CreateElement("direccionComprador");
            direccionComprador.AppendChild(xmlDocumento.CreateTextNode(this.getDireccionComprador()));
            infoFactura.AppendChild(direccionComprador);

            /**Elemento totalSinImpuestos*/
            XmlNode totalSinImpuestos = xmlDocumento.CreateElement("totalSinImpuestos");
            totalSinImpuestos.AppendChild(xmlDocumento.CreateTextNode(this.getTotalSinImpuestos()));
            infoFactura.AppendChild(totalSinImpuestos);

            /*Elemento incoTermTotalSinImpuestos */
            if (this.getIncoTermTotalSinImpuestos() != null && this.getIncoTermTotalSinImpuestos() != "")
            {
                // incoTermTotalSinImpuestos sits right after totalSinImpuestos and before
                // totalDescuento, apart from the other foreign-trade elements.
                XmlNode incoTermTotalSinImpuestos = xmlDocumento.CreateElement("incoTermTotalSinImpuestos");
                incoTermTotalSinImpuestos.AppendChild(xmlDocumento.CreateTextNode(this.getIncoTermTotalSinImpuestos()));
                infoFactura.AppendChild(incoTermTotalSinImpuestos);
            }

            /**Elemento totalDescuento*/
            if(this.getTotalDescuento() != null && totalDescuento != "")
            {
                XmlNode totalDescuento = xmlDocumento.CreateElement("totalDescuento");
                totalDescuento.AppendChild(xmlDocumento.CreateTextNode(this.getTotalDescuento()));
                // Closes the optional totalDescuento. The totalConImpuestos node that follows is
                // built by Util from the live list and appended with no null or empty check.
                infoFactura.AppendChild(totalDescuento);
            }

            /**Elemento totalConImpuestos*/
            infoFactura.AppendChild(util.construirXMLTotalConImpuestos(this.totalConImpuesto, xmlDocumento));

            /**Elemento propina*/
            if(this.propina != null && propina != "")
            {
                // The local node shares the field's name, so inside the block the field is reached
                // as this.propina. moneda and placa below use the same pattern.
                XmlNode propina = xmlDocumento.CreateElement("propina");
                propina.AppendChild(xmlDocumento.CreateTextNode(this.propina));
                infoFactura.AppendChild(propina);
            }

            /**Elemento importeTotal*/
            XmlNode importeTotal = xmlDocumento.CreateElement("importeTotal");
            // importeTotal is always written, and it is read from the field directly rather than
            // through the getter.
            importeTotal.AppendChild(xmlDocumento.CreateTextNode(this.importeTotal));
            infoFactura.AppendChild(importeTotal);

            /**Elemento moneda*/
            if(this.moneda != null && moneda != "")
            {
                XmlNode moneda = xmlDocumento.CreateElement("moneda");
                moneda.AppendChild(xmlDocumento.CreateTextNode(this.moneda));
                infoFactura.AppendChild(moneda);
            }

            /**Elemento placa*/
            if (this.placa != null && placa != "")
            {
                // placa is optional and is the last conditional child. The pagos node, built by
                // Util with no check, follows it before infoFactura is attached to the root.
                XmlNode placa = xmlDocumento.CreateElement("placa");
                placa.AppendChild(xmlDocumento.CreateTextNode(this.placa));
                infoFactura.AppendChild(placa);
            }

            /**Elemento pagos*/
            infoFactura.AppendChild(util.construirXMLPagos(pagos, xmlDocumento));

            /**Agregar el bloque infoFactura al nodo raíz*/
            rootElement.AppendChild(infoFactura);

            /**Construcción del bloque detalles*/
            rootElement.AppendChild(util.construirXMLDetallesFactura(detalles, xmlDocumento));

            /**Construcción del bloque infoAdicional*/
            if (infoAdicional != null && infoAdicional.Count > 0 && infoAdicional.ElementAt(0) != null)
            {
                // infoAdicional is added only when the list is non-null, has at least one item and
                // its first item is non-null. Later items are not checked here. The detalles block
                // appended just before it has no such check.
                rootElement.AppendChild(util.construirXMLInfoAdicional(infoAdicional, xmlDocumento));
            }
            // The returned document is the base builder's document with these blocks appended; the
            // method keeps no reference to it on the instance.
            return xmlDocumento;
        }
        /* Métodos GET y SET */
        public string getGuiaRemision() { return guiaRemision; }
        public void setGuiaRemision(string guiaRemision) { this.guiaRemision = guiaRemision; }

        public string getRazonSocialComprador() { return razonSocialComprador; }
        public void setRazonSocialComprador(string razonSocialComprador) { this.razonSocialComprador = razonSocialComprador; }

        public string getDireccionComprador() { return direccionComprador; }
        public void setDireccionComprador(string direccionComprador) { this.direccionComprador = direccionComprador; }

        public string getIdentificacionComprador() { return identificacionComprador; }
        public void setIdentificacionComprador(string identificacionComprador) { this.identificacionComprador = identificacionComprador; }

        public string getTotalSinImpuestos() { return totalSinImpuestos; }
        public void setTotalSinImpuestos(string totalSinImpuestos) { this.totalSinImpuestos = totalSinImpuestos; }

        public string getTotalDescuento() { return totalDescuento; }
        public void setTotalDescuento(string totalDescuento) { this.totalDescuento = totalDescuento; }

        /// <summary>
        /// Returns the live tax-totals list, not a copy, so items added through it are included in
        /// the next build. getDetalles, getInfoAdicional and getPagos behave the same way.
        /// </summary>
        public List<TotalImpuesto> getTotalConImpuesto() { return totalConImpuesto; }
        public string getPropina() { return propina; }
        public void setPropina(string propina) { this.propina = propina; }

        public string getImporteTotal() { return importeTotal; }
        public void setImporteTotal(string importeTotal) { this.importeTotal = importeTotal; }

        public string getMoneda() { return moneda; }
        public void setMoneda(string moneda) { this.moneda = moneda; }

        public string getPlaca() { return placa; }
        public void setPlaca(string placa) { this.placa = placa; }

        public List<DetalleFactura> getDetalles() { return detalles; }

        public List<CampoAdicional> getInfoAdicional() { return infoAdicional; }

        /// <summary>
        /// A replaced list takes effect on the next build. A null totalConImpuesto or detalles is
        /// still passed to Util, since neither has a null check, while a null infoAdicional is
        /// skipped.
        /// </summary>
        public void setTotalConImpuesto(List<TotalImpuesto> totalConImpuesto) { this.totalConImpuesto = totalConImpuesto; }

        public void setDetalles(List<DetalleFactura> detalles) { this.detalles = detalles; }

        public void setInfoAdicional(List<CampoAdicional> infoAdicional) { this.infoAdicional = infoAdicional; }

        public string getTipoIdentificacionComprador() { return tipoIdentificacionComprador; }
        public void setTipoIdentificacionComprador(string tipoIdentificacionComprador) { this.tipoIdentificacionComprador = tipoIdentificacionComprador; }
        public List<Pago> getPagos()
        {
            return pagos;
        }
        public void setPagos(List<Pago> pagos)
        {
            this.pagos = pagos;
        }
        /**Nuevos Campos Factura*/
        public string getComercioExterior() { return comercioExterior; }
        /// <summary>
        /// An empty string passed to these setters has the same effect as null, because the builder
        /// leaves the element out in both cases.
        /// </summary>
        public void setComercioExterior(string comercioExterior) { this.comercioExterior = comercioExterior; }

        public string getIncoTermFactura() { return incoTermFactura; }
        public void setIncoTermFactura(string incoTermFactura) { this.incoTermFactura = incoTermFactura; }

        public string getLugarIncoTerm() { return lugarIncoTerm; }
        public void setLugarIncoTerm(string lugarIncoTerm) { this.lugarIncoTerm = lugarIncoTerm; }

        public string getPaisOrigen() { return paisOrigen; }
        public void setPaisOrigen(string paisOrigen) { this.paisOrigen = paisOrigen; }

        public string getPuertoEmbarque() { return puertoEmbarque; }
        public void setPuertoEmbarque(string puertoEmbarque) { this.puertoEmbarque = puertoEmbarque; }

        public string getPuertoDestino() { return puertoDestino; }
        public void setPuertoDestino(string puertoDestino) { this.puertoDestino = puertoDestino; }

        public string getPaisDestino() { return paisDestino; }
        public void setPaisDestino(string paisDestino) { this.paisDestino = paisDestino; }

        public string getPaisAdquisicion() { return paisAdquisicion; }
        public void setPaisAdquisicion(string paisAdquisicion) { this.paisAdquisicion = paisAdquisicion; }

        public string getIncoTermTotalSinImpuestos() { return incoTermTotalSinImpuestos; }
        public void setIncoTermTotalSinImpuestos(string incoTermTotalSinImpuestos) { this.incoTermTotalSinImpuestos = incoTermTotalSinImpuestos; }

    }
}
