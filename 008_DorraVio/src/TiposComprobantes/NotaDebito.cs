/*
 * Builds the XML for a NotaDebito on top of ComprobanteGeneral, holding the buyer,
 * modified-document and total values as strings and the Impuesto, Motivo and CampoAdicional
 * entries as lists. crearXMLComprobante sets the document type and lets the base class produce the
 * starting XmlDocument. It then fills the root with an infoNotaDebito element, the block Util
 * builds from the Motivo list and, when present, an extra-information block, using Util helpers
 * for all list-based parts. Optional values are written only when they are non-null and non-empty,
 * while required ones are always written. The fields must be filled through the setters before
 * that call, since the method reads them directly.
 */
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DorraVio.TiposComprobantes
{
    public class NotaDebito:ComprobanteGeneral
    {

        /// <summary>
        /// Like every string field here, this starts as null, and crearXMLComprobante writes it
        /// with no null check.
        /// </summary>
        private string tipoIdentificacionComprador;//Obligatorio
        private string razonSocialComprador;//Obligatorio
        private string identificacionComprador;//Obligatorio
        /// <summary>
        /// Optional: crearXMLComprobante emits a rise element only when this value is non-null and
        /// non-empty.
        /// </summary>
        private string rise;//Opcional
        private string codDocModificado;//Obligatorio
        private string numDocModificado;//Obligatorio
        /// <summary>
        /// Optional like rise; an empty string is treated the same as null and produces no element.
        /// </summary>
        private string fechaEmisionDocSustento;//Opcional
        private string totalSinImpuestos;//Obligatorio
        /// <summary>
        /// Starts empty and is handed to Util.construirXMLImpuestos, whose result is placed inside
        /// infoNotaDebito between totalSinImpuestos and valorTotal.
        /// </summary>
        private List<Impuesto> impuestos = new List<Impuesto>(); //Lista de IVA aplicado en la Nota de Débito
        private string valorTotal;//Obligatorio
        /// <summary>
        /// Always passed to construirXMLMotivos without an emptiness check, so whatever the list
        /// holds decides the content of that block.
        /// </summary>
        private List<Motivo> motivos = new List<Motivo>();
        /// <summary>
        /// Produces an extra-information block only when the list is non-null, non-empty and its
        /// first element is non-null.
        /// </summary>
        private List<CampoAdicional> infoAdicional = new List<CampoAdicional>();//Opcional, máximo 15 ocurrencias.
        
        public NotaDebito()
        {
        }

        /// <summary>
        /// Each call creates a new Util and gets a document from the base class, so repeated calls
        /// give separate XmlDocument objects; each call also leaves tipoDoc set to notaDebito on
        /// this instance.
        /// </summary>
        public override XmlDocument crearXMLComprobante()
        {
            Util u = new Util();
            // Set before the base call, so the base method runs with this type already in place.
            this.setTipoDoc("notaDebito");
            XmlDocument xmlComprobante = base.crearXMLComprobante();
            // The root element returned by the base method is where version and id are set and
            // where every block below is appended.
            XmlElement comprobante = xmlComprobante.DocumentElement;
            comprobante.SetAttribute("version", "1.0.0");
            comprobante.SetAttribute("id", "comprobante");
            //Creando un nodo infoNotaDebito.
            XmlNode infoNotaDebito = xmlComprobante.CreateElement("infoNotaDebito");
            //Creando un nodo fechaEmision al nodo infoNotaDebito
            XmlNode fechaEmision = xmlComprobante.CreateElement("fechaEmision");//tag fechaEmision
            // Children of infoNotaDebito are appended in the order of these statements, so moving
            // a statement moves its element in the output.
            fechaEmision.AppendChild(xmlComprobante.CreateTextNode(this.getFechaEmision()));//texto a fechaEmision
            infoNotaDebito.AppendChild(fechaEmision);//Agregando Fecha de Emisión a InfoNotaDebito
            // Both null and empty are checked, so a value of "" is skipped just like a missing one
            // and this element never appears empty.
            if (this.getDirEstablecimiento() != null && this.getDirEstablecimiento() != "")
            {
                XmlNode dirEstablecimiento = xmlComprobante.CreateElement("dirEstablecimiento");//tag dirEstablecimiento
                dirEstablecimiento.AppendChild(xmlComprobante.CreateTextNode(this.getDirEstablecimiento()));//texto a dirEstablecimiento
                infoNotaDebito.AppendChild(dirEstablecimiento);//Agregando la Dirección del Establecimiento a InfoNotaDebito
            }
            XmlNode tipoIdentificacionComprador = xmlComprobante.CreateElement("tipoIdentificacionComprador");//tag tipoIdentificacionComprador
            // Written with no null check, unlike the optional fields around it.
            tipoIdentificacionComprador.AppendChild(xmlComprobante.CreateTextNode(this.getTipoIdentificacionComprador()));//texto a tipoIdentificacionComprador
            infoNotaDebito.AppendChild(tipoIdentificacionComprador);//Agregando el Tipo de Identificación del Comprador a InfoNotaDebito
            XmlNode razonSocialComprador = xmlComprobante.CreateElement("razonSocialComprador");//tag razonSocialComprador
            // Reads the field directly rather than through the getter; both give the same value
            // here.
            razonSocialComprador.AppendChild(xmlComprobante.CreateTextNode(this.razonSocialComprador));//texto a razonSocialComprador
            infoNotaDebito.AppendChild(razonSocialComprador);//Agregando la Razón Social del Comprador a InfoNotaDebito
            XmlNode identificacionComprador = xmlComprobante.CreateElement("identificacionComprador");//tag identificacionComprador
            identificacionComprador.AppendChild(xmlComprobante.CreateTextNode(this.identificacionComprador));//texto a identificacionComprador
            infoNotaDebito.AppendChild(identificacionComprador);//Agregando la identificación del Comprador a InfoNotaDebito
            if (this.getContribuyenteEspecial() != null && this.getContribuyenteEspecial() != "")
            {
                XmlNode contribuyenteEspecial = xmlComprobante.CreateElement("contribuyenteEspecial");//tag contribuyenteEspecial
                contribuyenteEspecial.AppendChild(xmlComprobante.CreateTextNode(this.getContribuyenteEspecial()));//texto a contribuyenteEspecial
                infoNotaDebito.AppendChild(contribuyenteEspecial);//Agregando contribuyente especial a InfoNotaDebito
            }
            //obligadoContabilidad
            XmlNode obligadoContabilidad = xmlComprobante.CreateElement("obligadoContabilidad");
            // An inherited value written unconditionally, placed after the optional
            // contribuyenteEspecial and before rise.
            obligadoContabilidad.AppendChild(xmlComprobante.CreateTextNode(this.getObligadoContabilidad()));
            infoNotaDebito.AppendChild(obligadoContabilidad);
            if (this.getRise() != null && this.getRise() != "")
            {
                XmlNode rise = xmlComprobante.CreateElement("rise");//tag rise
                // The condition tests getRise() but the text uses the field, and both hold the
                // same string.
                rise.AppendChild(xmlComprobante.CreateTextNode(this.rise));//texto a rise
                infoNotaDebito.AppendChild(rise);//rise a infoNotaDebito
            }
            XmlNode codDocModificado = xmlComprobante.CreateElement("codDocModificado");//tag codDocModificado
            codDocModificado.AppendChild(xmlComprobante.CreateTextNode(this.codDocModificado));//texto a codDocModificado
            infoNotaDebito.AppendChild(codDocModificado);//codDocModificado a infoNotaDebito
            XmlNode numDocModificado = xmlComprobante.CreateElement("numDocModificado");//tag numDocModificado
            numDocModificado.AppendChild(xmlComprobante.CreateTextNode(this.numDocModificado));//texto a numDocModificado
            infoNotaDebito.AppendChild(numDocModificado);//numDocModificado a infoNotaDebito
            if (this.fechaEmisionDocSustento != null && this.fechaEmisionDocSustento != "")
            {
                XmlNode fechaEmisionDocSustento = xmlComprobante.CreateElement("fechaEmisionDocSustento");//tag fechaEmisionDocSustento
                fechaEmisionDocSustento.AppendChild(xmlComprobante.CreateTextNode(this.fechaEmisionDocSustento));//texto a fechaEmisionDocSustento
                infoNotaDebito.AppendChild(fechaEmisionDocSustento);//fechaEmisionDocSustento a infoNotaDebito
            }
            XmlNode totalSinImpuestos = xmlComprobante.CreateElement("totalSinImpuestos");//tag totalSinImpuestos
            totalSinImpuestos.AppendChild(xmlComprobante.CreateTextNode(this.totalSinImpuestos));//texto a totalSinImpuestos
            infoNotaDebito.AppendChild(totalSinImpuestos);//agrega totalSinImpuestos a infoNotaDebito
            // Util builds the whole tax element from the list, and appending it here keeps the
            // sequence totalSinImpuestos, taxes, valorTotal.
            infoNotaDebito.AppendChild(u.construirXMLImpuestos(this.impuestos, xmlComprobante));//agrega impuesto a infoNotaDebito
            XmlNode valorTotal = xmlComprobante.CreateElement("valorTotal");//tag valorTotal
            valorTotal.AppendChild(xmlComprobante.CreateTextNode(this.valorTotal));//texto a valorTotal
            infoNotaDebito.AppendChild(valorTotal);//agrega valorTotal a infoNotaDebito
            // infoNotaDebito is attached only after all its children are added and before the
            // Motivo block, which fixes their order under the root.
            comprobante.AppendChild(infoNotaDebito);//infoNotaDebito a comprobante
            // Called on every build with no check on the list, so the Motivo block always follows
            // infoNotaDebito.
            comprobante.AppendChild(u.construirXMLMotivos(this.getMotivos(), xmlComprobante));//agregar información de motivos de la nota de débito a comprobante     
            //Información Adicional (Opcional)
            if (this.getInfoAdicional() != null && infoAdicional.Count > 0 && infoAdicional.ElementAt(0) != null)
                comprobante.AppendChild(u.construirXMLInfoAdicional(this.getInfoAdicional(), xmlComprobante));//agregar información adicional de la nota de débito a comprobante   
            // Returns the base-created document, with infoNotaDebito, the Motivo block and, when
            // added, the extra-information block appended after anything the base already placed
            // under the root.
            return xmlComprobante;
        }

        public string getTipoIdentificacionComprador()
        {
            return tipoIdentificacionComprador;
        }

        public void setTipoIdentificacionComprador(string tipoIdentificacionComprador)
        {
            this.tipoIdentificacionComprador = tipoIdentificacionComprador;
        }

        public string getRazonSocialComprador()
        {
            return razonSocialComprador;
        }

        public void setRazonSocialComprador(string razonSocialComprador)
        {
            this.razonSocialComprador = razonSocialComprador;
        }

        public string getIdentificacionComprador()
        {
            return identificacionComprador;
        }

        public void setIdentificacionComprador(string identificacionComprador)
        {
            this.identificacionComprador = identificacionComprador;
        }

        public string getRise()
        {
            return rise;
        }

        public void setRise(string rise)
        {
            this.rise = rise;
        }

        public string getCodDocModificado()
        {
            return codDocModificado;
        }

        public void setCodDocModificado(string codDocModificado)
        {
            this.codDocModificado = codDocModificado;
        }

        public string getNumDocModificado()
        {
            return numDocModificado;
        }

        public void setNumDocModificado(string numDocModificado)
        {
            this.numDocModificado = numDocModificado;
        }

        public string getFechaEmisionDocSustento()
        {
            return fechaEmisionDocSustento;
        }

        public void setFechaEmisionDocSustento(string fechaEmisionDocSustento)
        {
            this.fechaEmisionDocSustento = fechaEmisionDocSustento;
        }

        public string getTotalSinImpuestos()
        {
            return totalSinImpuestos;
        }

        public void setTotalSinImpuestos(string totalSinImpuestos)
        {
            this.totalSinImpuestos = totalSinImpuestos;
        }

        public List<Impuesto> getImpuestos()
        {
            return impuestos;
        }

        /// <summary>
        /// Keeps the caller's list itself, so a later change to that list changes what the next
        /// crearXMLComprobante call writes.
        /// </summary>
        public void setImpuestos(List<Impuesto> impuestos)
        {
            this.impuestos = impuestos;
        }

        /// <summary>
        /// Returns the live list, so callers can add Motivo entries through it before building.
        /// </summary>
        public List<Motivo> getMotivos()
        {
            return motivos;
        }

        public void setMotivos(List<Motivo> motivos)
        {
            this.motivos = motivos;
        }

        public List<CampoAdicional> getInfoAdicional()
        {
            return infoAdicional;
        }

        /// <summary>
        /// Stores the reference as given; passing null makes crearXMLComprobante skip the
        /// extra-information block, because its check starts with a null test.
        /// </summary>
        public void setInfoAdicional(List<CampoAdicional> infoAdicional)
        {
            this.infoAdicional = infoAdicional;
        }

        public string getValorTotal()
        {
            return valorTotal;
        }

        /// <summary>
        /// Not computed from totalSinImpuestos and the taxes; crearXMLComprobante writes exactly
        /// this string.
        /// </summary>
        public void setValorTotal(string valorTotal)
        {
            this.valorTotal = valorTotal;
        }
    }
}
