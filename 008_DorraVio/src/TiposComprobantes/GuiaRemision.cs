/*
 * Builds the XML for a guiaRemision voucher on top of the document produced by the inherited
 * ComprobanteGeneral builder. Before calling the base builder, crearXMLComprobante records the
 * type name and passes the transport start date to the inherited setFechaEmision. It then stamps
 * id and version on the root and appends an infoGuiaRemision block of carrier, date and vehicle
 * data. Util turns the destinatarios list into its block, and an infoAdicional block follows only
 * when that list has a non-null first item. All data lives in string fields and two lists that
 * callers fill before building.
 */
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DorraVio.TiposComprobantes
{
    public class GuiaRemision : ComprobanteGeneral
    {
        private string dirPartida;
        private string razonSocialTransportista;
        private string tipoIdentificacionTransportista;
        private string rucTransportista;
        private string rise;
        private string fechaIniTransporte;
        private string fechaFinTransporte;
        private string placa;
        /// <summary>
        /// Recipients list. It is handed to Util on every build, with no null or empty check.
        /// </summary>
        private List<Destinatario> destinatarios;
        private List<CampoAdicional> infoAdicional;

        /// <summary>
        /// Both lists start empty so callers can add items through the getters.
        /// </summary>
        public GuiaRemision()
        {
            destinatarios = new List<Destinatario>();
            infoAdicional = new List<CampoAdicional>();
        }

        /// <summary>
        /// Element order inside infoGuiaRemision follows the append calls below. Unlike the factura
        /// and ComprobanteRetencion builders, this block writes no fechaEmision element of its own.
        /// </summary>
        public override XmlDocument crearXMLComprobante()
        {
            Util util = new Util();
            /**Setear valores de tipo de documento, secuencial y fecha de emisión*/
            setTipoDoc("guiaRemision");
            // On every build, fechaIniTransporte is passed to the inherited setFechaEmision before
            // the base builder runs, so the emission date there comes from the transport start
            // date.
            setFechaEmision(this.fechaIniTransporte);
            XmlDocument xmlDocumento = base.crearXMLComprobante();
            XmlElement rootElement = xmlDocumento.DocumentElement;
            // The attributes are set in id-then-version order, the reverse of the other builders;
            // attribute order does not change their meaning in XML.
            rootElement.SetAttribute("id", "comprobante");
            rootElement.SetAttribute("version", "1.0.0");

            /******Construcción del bloque infoGuiaRemision*******/
            XmlNode infoGuiaRemision = xmlDocumento.CreateElement("infoGuiaRemision");

            /**Elemento dirEstablecimiento*/
            if(this.getDirEstablecimiento() != null && this.getDirEstablecimiento() != "")
            {
                // dirEstablecimiento is the only conditional element before the carrier data; it
                // is skipped for null or empty strings.
                XmlNode dirEstablecimiento = xmlDocumento.CreateElement("dirEstablecimiento");
                dirEstablecimiento.AppendChild(xmlDocumento.CreateTextNode(this.getDirEstablecimiento()));
                infoGuiaRemision.AppendChild(dirEstablecimiento);
            }

            /**Elemento dirPartida*/
            XmlNode dirPartida = xmlDocumento.CreateElement("dirPartida");
            // dirPartida and the three carrier elements below are always created and appended,
            // whatever their value.
            dirPartida.AppendChild(xmlDocumento.CreateTextNode(this.dirPartida));
            infoGuiaRemision.AppendChild(dirPartida);

            /**Elemento razonSocialTransportista*/
            XmlNode razonSocialTransportista = xmlDocumento.CreateElement("razonSocialTransportista");
            razonSocialTransportista.AppendChild(xmlDocumento.CreateTextNode(this.razonSocialTransportista));
            infoGuiaRemision.AppendChild(razonSocialTransportista);

            /**Elemento tipoIdentificacionTransportista*/
            XmlNode tipoIdentificacionTransportista = xmlDocumento.CreateElement("tipoIdentificacionTransportista");
            tipoIdentificacionTransportista.AppendChild(xmlDocumento.CreateTextNode(this.tipoIdentificacionTransportista));
            infoGuiaRemision.AppendChild(tipoIdentificacionTransportista);

            /**Elemento rucTransportista*/
            XmlNode rucTransportista = xmlDocumento.CreateElement("rucTransportista");
            rucTransportista.AppendChild(xmlDocumento.CreateTextNode(this.rucTransportista));
            infoGuiaRemision.AppendChild(rucTransportista);

            /**Elemento rise*/
            if (this.rise != null && this.rise != "")
            {
                // rise is optional and is left out for null or empty strings. The local node hides
                // the field, so the field is read as this.rise.
                XmlNode rise = xmlDocumento.CreateElement("rise");
                rise.AppendChild(xmlDocumento.CreateTextNode(this.rise));
                infoGuiaRemision.AppendChild(rise);
            }

            /**Elemento obligadoContabilidad*/
            XmlNode ObligadoContabilidad = xmlDocumento.CreateElement("obligadoContabilidad");
            // Here obligadoContabilidad comes before contribuyenteEspecial, the reverse of their
            // order in the Factura and ComprobanteRetencion builders.
            ObligadoContabilidad.AppendChild(xmlDocumento.CreateTextNode(this.getObligadoContabilidad()));
            infoGuiaRemision.AppendChild(ObligadoContabilidad);

            /**Elemento contribuyenteEspecial*/
            if(this.getContribuyenteEspecial() != null && this.getContribuyenteEspecial() != "")
            {
                XmlNode contribuyenteEspecial = xmlDocumento.CreateElement("contribuyenteEspecial");
                contribuyenteEspecial.AppendChild(xmlDocumento.CreateTextNode(this.getContribuyenteEspecial()));
                infoGuiaRemision.AppendChild(contribuyenteEspecial);
            }

            /**Elemento fechaIniTransporte*/
            XmlNode fechaIniTransporte = xmlDocumento.CreateElement("fechaIniTransporte");
            // Both transport dates and placa are written unconditionally. fechaIniTransporte also
            // supplied the emission date passed on at the start of this method.
            fechaIniTransporte.AppendChild(xmlDocumento.CreateTextNode(this.fechaIniTransporte));
            infoGuiaRemision.AppendChild(fechaIniTransporte);

            /**Elemento fechaFinTransporte*/
            XmlNode fechaFinTransporte = xmlDocumento.CreateElement("fechaFinTransporte");
            fechaFinTransporte.AppendChild(xmlDocumento.CreateTextNode(this.fechaFinTransporte));
            infoGuiaRemision.AppendChild(fechaFinTransporte);

            /**Elemento placa*/
            XmlNode placa = xmlDocumento.CreateElement("placa");
            placa.AppendChild(xmlDocumento.CreateTextNode(this.placa));
            infoGuiaRemision.AppendChild(placa);

            /**Agregar el bloque infoGuiaRemison al nodo raíz*/
            rootElement.AppendChild(infoGuiaRemision);

            /**Construcción del bloque destinatarios*/
            rootElement.AppendChild(util.construirXMLDestinatarios(destinatarios, xmlDocumento));

            /**Construcción del bloque infoAdicional*/
            if (infoAdicional != null && infoAdicional.Count > 0 && infoAdicional.ElementAt(0) != null)
            {
                // The destinatarios block is appended just before this with no check.
                // infoAdicional, by contrast, needs a non-null list, at least one item and a
                // non-null first item.
                rootElement.AppendChild(util.construirXMLInfoAdicional(infoAdicional, xmlDocumento));
            }
            return xmlDocumento;
        }

        /*Métodos Get y Set*/
        public string getDirPartida() { return dirPartida; }
        public void setDirPartida(string dirPartida) { this.dirPartida = dirPartida; }

        public string getRazonSocialTransportista() { return razonSocialTransportista; }
        public void setRazonSocialTransportista(string razonSocialTransportista) { this.razonSocialTransportista = razonSocialTransportista; }

        public string getTipoIdentificacionTransportista() { return tipoIdentificacionTransportista; }
        public void setTipoIdentificacionTransportista(string tipoIdentificacionTransportista) { this.tipoIdentificacionTransportista = tipoIdentificacionTransportista; }

        public string getRucTransportista() { return rucTransportista; }
        public void setRucTransportista(string rucTransportista) { this.rucTransportista = rucTransportista; }

        public string getRise() { return rise; }
        public void setRise(string rise) { this.rise = rise; }

        /// <summary>
        /// A new start date also becomes the value passed to setFechaEmision on the next build,
        /// because crearXMLComprobante copies it across.
        /// </summary>
        public string getFechaIniTransporte() { return fechaIniTransporte; }
        public void setFechaIniTransporte(string fechaIniTransporte) { this.fechaIniTransporte = fechaIniTransporte; }

        public string getFechaFinTransporte() { return fechaFinTransporte; }
        public void setFechaFinTransporte(string fechaFinTransporte) { this.fechaFinTransporte = fechaFinTransporte; }

        public string getPlaca() { return placa; }
        public void setPlaca(string placa) { this.placa = placa; }

        public List<Destinatario> getDestinatarios() { return destinatarios; }

        public void setDestinatarios(List<Destinatario> destinatarios) { this.destinatarios = destinatarios; }

        public List<CampoAdicional> getInfoAdicional() { return infoAdicional; }
        public void setInfoAdicional(List<CampoAdicional> infoAdicional) { this.infoAdicional = infoAdicional; }
    }
}
