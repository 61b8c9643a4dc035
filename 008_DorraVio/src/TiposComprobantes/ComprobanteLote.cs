/*
 * Groups a list of ComprobanteGeneral vouchers into one lote XML document. The root lote element
 * carries version 1.0.0, the batch access key, the ruc and a comprobantes element that holds each
 * voucher as CDATA text. crearXMLComprobante builds each voucher through its own override, saves
 * it under the authorised directory from configAplicacion, runs Firma on that file, reloads it and
 * collects its text. The collected text is then spliced into the serialized lote in place of a
 * marker, and the whole string is parsed again. Outcomes of the handled steps are reported through
 * a RespuestaInterna instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DorraVio.FirmaElectronica;
using DorraVio.Respuesta;
using DorraVio.Utiles;

namespace DorraVio.TiposComprobantes
{
    public class ComprobanteLote
    {

        /// <summary>
        /// Must be set before crearXMLComprobante, which reads from it the output directory and the
        /// certificate path and password for signing.
        /// </summary>
        private ConfigAplicacion configAplicacion;
        private ConfigCorreo configCorreo;

        /// <summary>
        /// These header fields feed only the batch access key and the error messages. They are not
        /// taken from the vouchers in comprobantes.
        /// </summary>
        string idUnico;
        string claveAcceso;
        string ruc;
        string fechaEmision;
        string ambiente;
        string tipoEmision;
        string secuencial;
        string codDoc;
        string establecimiento;
        string ptoEmision;

        /// <summary>
        /// Must be non-null before building, because foreach over a null list throws
        /// NullReferenceException. An empty list yields an empty comprobantes element and the state
        /// CREADO.
        /// </summary>
        List<ComprobanteGeneral> comprobantes;




        #region getters/setters


        public string getClaveAcceso()
        {
            return claveAcceso;
        }

        public void setClaveAcceso(string claveAcceso)
        {
            this.claveAcceso = claveAcceso;
        }




        public string getRuc()
        {
            return ruc;
        }

        public void setRuc(string ruc)
        {
            this.ruc = ruc;
        }


        public List<ComprobanteGeneral> getComprobantes()
        {
            return comprobantes;
        }

        public void setComprobantes(List<ComprobanteGeneral> comprobantes)
        {
            this.comprobantes = comprobantes;
        }

        public string getIdUnico()
        {
            return idUnico;
        }

        public void setIdUnico(string idUnico)
        {
            this.idUnico = idUnico;
        }
        #endregion /*getters/setters*/




        public RespuestaInterna crearXMLComprobante()
        {

            RespuestaInterna respuesta = new RespuestaInterna();
            // A single Firma and a single Util serve all vouchers. The three properties of Firma
            // are reassigned on every pass before signing.
            Firma firma = new Firma();
            Util util = new Util();

            //Crear documento XML y nodo para comprobante
            XmlDocument comprobanteLote = new XmlDocument();
            XmlNode docNode = comprobanteLote.CreateXmlDeclaration("1.0", "UTF-8", null);
            comprobanteLote.AppendChild(docNode);

            //START DEL XML
            XmlElement loteNode = comprobanteLote.CreateElement("lote");
            loteNode.SetAttribute("version", "1.0.0");

            XmlElement claveAccesoNode = comprobanteLote.CreateElement("claveAcceso");
            // ClaveAcceso() is computed once, here. The file path later reads the key back from
            // this node, so the two values always match.
            claveAccesoNode.AppendChild(comprobanteLote.CreateTextNode(ClaveAcceso()));
            loteNode.AppendChild(claveAccesoNode);

            XmlElement rucNode = comprobanteLote.CreateElement("ruc");
            rucNode.AppendChild(comprobanteLote.CreateTextNode(getRuc()));
            loteNode.AppendChild(rucNode);

            //AGREGO LOS COMPROBANTES
            XmlElement comprobantesNode = comprobanteLote.CreateElement("comprobantes");
            string comprobantesStr = "";
            // Vouchers are processed in list order. The first failure returns at once, so later
            // vouchers are skipped and files already saved stay on disk.
            foreach (ComprobanteGeneral comprobante in comprobantes)
            {
                XmlDocument comprobanteXml = null;
                try
                {
                    comprobanteXml = comprobante.crearXMLComprobante();

                }
                catch (Exception)
                {
                    // The error text identifies the batch by this lote's own establecimiento,
                    // ptoEmision and secuencial joined with hyphens, for example
                    // 001-002-000000123.
                    string secuencial = this.getEstablecimiento() + "-" + this.getPtoEmision() + "-" + this.getSecuencial();
                    respuesta.setEstadoComprobante("ERROR");
                    respuesta.addMensaje(new MensajeGenerado("1000", "ERROR CREANDO EL XML DEL COMPROBANTE " + secuencial, null, "EXCEPCION"));
                    return respuesta;
                }

            
                //CREANDO EL ARCHIVO XML
                string rutaArchivo = configAplicacion.getDirAutorizados() + "\\" + loteNode.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value + ".xml";
                // The file path joins the authorised directory, a backslash, the batch key and
                // ".xml". That file is what Firma receives through dirXml.
                comprobanteXml.Save(rutaArchivo);

                firma.passCertificado = configAplicacion.getPassFirma();
                firma.dirCertificado = configAplicacion.getDirFirma();
                firma.dirXml = rutaArchivo;
                // respuesta is replaced by the result from Firma, so messages added earlier are
                // not carried forward. Only the state ERROR stops the loop.
                respuesta = firma.FirmarComprobante();
                if (respuesta.getEstadoComprobante() == "ERROR")
                {
                    return respuesta;
                }
                else
                {
                    try
                    {
                        // PreserveWhitespace is set before Load so the file's whitespace is kept
                        // exactly. Reformatting the text after signing would alter the content the
                        // XML signature covers.
                        comprobanteXml.PreserveWhitespace = true;
                        comprobanteXml.Load(rutaArchivo);
                        respuesta.setComprobante(comprobanteXml);
                        // Each voucher's text is wrapped as
                        // <comprobante><![CDATA[...]]></comprobante> and appended to
                        // comprobantesStr in list order.
                        comprobantesStr += "<comprobante><![CDATA[" + util.convertirXMLToString(respuesta.getComprobante()) + "]]></comprobante>";
                    }
                    catch (Exception)
                    {
                        string secuencial = this.getEstablecimiento() + "-" + this.getPtoEmision() + "-" + this.getSecuencial();
                        respuesta.setEstadoComprobante("ERROR");
                        respuesta.addMensaje(new MensajeGenerado("1000", "ERROR CONVIRTIENDO A STRING EL XML DEL COMPROBANTE " + secuencial, null, "EXCEPCION"));
                        return respuesta;
                    }
                }
                // The "insertar" marker stands in for the collected text. It is replaced after
                // serialization below, which keeps the signed XML from being escaped as a
                // text node.
                if (!comprobantesNode.HasChildNodes)
                    comprobantesNode.AppendChild(comprobanteLote.CreateTextNode("insertar"));
            }
            loteNode.AppendChild(comprobantesNode);
            comprobanteLote.AppendChild(loteNode);
            // Serializing, swapping the marker for the collected text and parsing again turns the
            // wrappers into real comprobante elements under comprobantes. The CDATA content is
            // kept as text inside them.
            comprobanteLote = util.convertirStringToXML(util.convertirXMLToString(comprobanteLote).Replace("insertar", comprobantesStr));
            // END DEL XML



            respuesta.setEstadoComprobante("CREADO");
            // The state CREADO is set only after every voucher has been built, signed and
            // collected.
            respuesta.setComprobante(comprobanteLote);
            return respuesta;
        }




        public string ClaveAcceso()
        {
            // Same layout and check digit as ComprobanteGeneral.claveAcceso, except that the fixed
            // digits 12345678 take the place of the alterno field. A null fechaEmision throws on
            // Replace.
            string clave = getFechaEmision().Replace("/", "");
            clave += getCodDoc();
            clave += getRuc();
            clave += getAmbiente();
            string estabPtoEmi = getEstablecimiento() + getPtoEmision();
            clave += estabPtoEmi;
            clave += getSecuencial();
            clave += "12345678";
            clave += getTipoEmision();
            clave += modulo11(clave);
            return clave;
        }

        private string modulo11(string claveAcceso)
        {
            //creacion del codigo
            int[] baseMultiplicador = new int[] { 2, 3, 4, 5, 6, 7 };
            // Same algorithm as ComprobanteGeneral.modulo11: weights 2 to 7 applied from the right
            // and cycling, with 11 mapped to 0 and 10 mapped to 1. Any character that is not a
            // digit makes int.Parse throw.
            int multiplicador = 0;
            int longitud = claveAcceso.Length;
            int aux = 0;
            while (longitud > 0)
            {
                aux = aux + (int.Parse(claveAcceso.Substring(longitud - 1, 1)) * baseMultiplicador[multiplicador]);
                multiplicador++;
                multiplicador %= 6;
                longitud = longitud - 1;
            }
            int verificador = 11 - (aux % 11);
            if (verificador == 11)
            {
                verificador = 0;
            }
            else if (verificador == 10)
            {
                verificador = 1;
            }
            return verificador.ToString();
        }



        #region getters/setter

        public string getFechaEmision()
        {
            return fechaEmision;
        }

        public void setFechaEmision(string fechaEmision)
        {
            this.fechaEmision = fechaEmision;
        }

        public string getAmbiente()
        {
            return ambiente;
        }

        public void setAmbiente(string ambiente)
        {
            this.ambiente = ambiente;
        }

        public string getTipoEmision()
        {
            return tipoEmision;
        }

        public void setTipoEmision(string tipoEmision)
        {
            this.tipoEmision = tipoEmision;
        }

        public string getSecuencial()
        {
            return secuencial;
        }

        public void setSecuencial(string secuencial)
        {
            this.secuencial = secuencial;
        }

        public string getCodDoc()
        {
            return codDoc;
        }

        public void setCodDoc(string codDoc)
        {
            this.codDoc = codDoc;
        }

        public string getEstablecimiento()
        {
            return establecimiento;
        }

        public void setEstablecimiento(string establecimiento)
        {
            this.establecimiento = establecimiento;
        }

        public string getPtoEmision()
        {
            return ptoEmision;
        }

        public void setPtoEmision(string ptoEmision)
        {
            this.ptoEmision = ptoEmision;
        }

        public ConfigAplicacion getConfigAplicacion()
        {
            return configAplicacion;
        }

        public void setConfigAplicacion(ConfigAplicacion configAplicacion)
        {
            this.configAplicacion = configAplicacion;
        }

        public ConfigCorreo getConfigCorreo()
        {
            return configCorreo;
        }

        public void setConfigCorreo(ConfigCorreo configCorreo)
        {
            this.configCorreo = configCorreo;
        }
        #endregion
    }
}
