/*
 * Builds the shared part of an electronic voucher as an XmlDocument and computes its numeric
 * access key, which ends in a modulo-11 check digit. Callers fill the private string fields
 * through the set methods and then call crearXMLComprobante. That method creates the XML
 * declaration, a root element named after tipoDoc, and an infoTributaria block whose children
 * follow a fixed order. Subclasses override it, call this version first and append their own
 * blocks to the root it returns. The access key is generated during the first build when claveAcc
 * is empty and is then kept in that field. claveAccesoContingencia builds a different key from a
 * supplied contingency code.
 */
using System;
using System.Xml;
using DorraVio.Utiles;

namespace DorraVio.TiposComprobantes
{
    public class ComprobanteGeneral
    {

        /// <summary>
        /// Both configuration objects are only stored and returned here; no method in this class
        /// reads them.
        /// </summary>
        private ConfigAplicacion configAplicacion;
        private ConfigCorreo configCorreo;

        /// <summary>
        /// Every value is kept as a string because it is written verbatim into an XML text node or
        /// concatenated into the access key. The fields that go into the key must hold only digits,
        /// apart from slashes in the date, because modulo11 parses each character as a digit.
        /// </summary>
        string ambiente;
        string tipoEmision;
        string razonSocial;
        string nombreComercial;
        string ruc;
        string codDoc;
        string establecimiento;
        string ptoEmision;
        string secuencial;
        /// <summary>
        /// When this is null or empty, the next build computes the key with claveAcceso(). A value
        /// given through setClaveAcc is written as it is, and its check digit is not recomputed.
        /// </summary>
        string claveAcc;
        string dirMatriz;
        string contribuyenteRimpe;
        string agenteRetencion;
        string dirEstablecimiento;
        string contribuyenteEspecial;
        string obligadoContabilidad;
        string tipoDoc;
        string fechaEmision;
        /// <summary>
        /// Used only inside the access key, between secuencial and tipoEmision; it is never written
        /// as an XML element of its own.
        /// </summary>
        string alterno;

        public virtual XmlDocument crearXMLComprobante()
        {
            XmlDocument comprobante = new XmlDocument();
            XmlNode docNode = comprobante.CreateXmlDeclaration("1.0", "UTF-8", null);
            comprobante.AppendChild(docNode);

            //START DEL XML
            XmlNode comprobanteNode = comprobante.CreateElement(getTipoDoc());

            // The order of children in the output matches the order of the AppendChild calls
            // below. Optional elements appear in their place only when their value is neither null
            // nor empty.
            XmlNode infoTributariaNode = comprobante.CreateElement("infoTributaria");
            XmlNode ambienteNode = comprobante.CreateElement("ambiente");
            ambienteNode.AppendChild(comprobante.CreateTextNode(getAmbiente()));
            infoTributariaNode.AppendChild(ambienteNode);

            XmlNode tipoEmisionNode = comprobante.CreateElement("tipoEmision");
            tipoEmisionNode.AppendChild(comprobante.CreateTextNode(getTipoEmision()));
            infoTributariaNode.AppendChild(tipoEmisionNode);

            XmlNode razonSocialNode = comprobante.CreateElement("razonSocial");
            razonSocialNode.AppendChild(comprobante.CreateTextNode(getRazonSocial()));
            infoTributariaNode.AppendChild(razonSocialNode);

            // Both null and "" skip the element, so an empty nombreComercial never produces an
            // empty tag.
            if (getNombreComercial() != null && nombreComercial != "")
            {
                XmlNode nombreComercialNode = comprobante.CreateElement("nombreComercial");
                nombreComercialNode.AppendChild(comprobante.CreateTextNode(getNombreComercial()));
                infoTributariaNode.AppendChild(nombreComercialNode);
            }
            XmlNode rucNode = comprobante.CreateElement("ruc");
            rucNode.AppendChild(comprobante.CreateTextNode(getRuc()));
            infoTributariaNode.AppendChild(rucNode);

            XmlNode claveAccesoNode = comprobante.CreateElement("claveAcceso");
            // The generated key is stored back into claveAcc. A second build on the same object
            // therefore reuses it, even if a field used in the key has changed in between.
            if (claveAcc == null || claveAcc == "")
            {
                claveAcc = claveAcceso();
            }
            claveAccesoNode.AppendChild(comprobante.CreateTextNode(claveAcc));
            infoTributariaNode.AppendChild(claveAccesoNode);

            XmlNode codDocNode = comprobante.CreateElement("codDoc")
            ;
            codDocNode.AppendChild(comprobante.CreateTextNode(getCodDoc()));
            infoTributariaNode.AppendChild(codDocNode);

            XmlNode establecimientoNode = comprobante.CreateElement("estab");
            establecimientoNode.AppendChild(comprobante.CreateTextNode(getEstablecimiento()));
            infoTributariaNode.AppendChild(establecimientoNode);

            XmlNode ptoEmisionNode = comprobante.CreateElement("ptoEmi");
            ptoEmisionNode.AppendChild(comprobante.CreateTextNode(getPtoEmision()));
            infoTributariaNode.AppendChild(ptoEmisionNode);

            XmlNode secuencialNode = comprobante.CreateElement("secuencial");
            secuencialNode.AppendChild(comprobante.CreateTextNode(getSecuencial()));
            infoTributariaNode.AppendChild(secuencialNode);

            XmlNode dirMatrizNode = comprobante.CreateElement("dirMatriz");
            dirMatrizNode.AppendChild(comprobante.CreateTextNode(getDirMatriz()));
            infoTributariaNode.AppendChild(dirMatrizNode);

            // agenteRetencion and contribuyenteRimpe are independent optional elements placed
            // after dirMatriz, in that order. Either one can appear without the other.
            if (getAgenteRetencion() != null && agenteRetencion != "")
            {
                XmlNode agenteRetencionNode = comprobante.CreateElement("agenteRetencion");
                agenteRetencionNode.AppendChild(comprobante.CreateTextNode(getAgenteRetencion()));
                infoTributariaNode.AppendChild(agenteRetencionNode);
            }

            if (getContribuyenteRimpe() != null && contribuyenteRimpe != "")
            {
                XmlNode contribuyenteRimpeNode = comprobante.CreateElement("contribuyenteRimpe");
                contribuyenteRimpeNode.AppendChild(comprobante.CreateTextNode(getContribuyenteRimpe()));
                infoTributariaNode.AppendChild(contribuyenteRimpeNode);
            }
            // infoTributaria is attached to the root only after all its children are in place. The
            // root is attached after the declaration, so the declaration stays the document's
            // first node.
            comprobanteNode.AppendChild(infoTributariaNode);

            comprobante.AppendChild(comprobanteNode);

            // END DEL XML

            return comprobante;
        }

        //Crear clave de acceso 
        //User para creacion de comprobante
        public string claveAcceso()
        {
            // The key is plain concatenation in this order: emission date without slashes, codDoc,
            // ruc, ambiente, establecimiento, ptoEmision, secuencial, alterno, tipoEmision, and
            // finally one check digit computed over all of that. A null fechaEmision throws here
            // because Replace is called on it. Other null fields add nothing, because C#
            // concatenation treats null as an empty string. No field widths are checked.
            string clave = getFechaEmision().Replace("/", "");
            clave += getCodDoc();
            clave += getRuc();
            clave += getAmbiente();
            string estabPtoEmi = getEstablecimiento() + getPtoEmision();
            clave += estabPtoEmi;
            clave += getSecuencial();
            clave += getAlterno();
            clave += getTipoEmision();
            clave += modulo11(clave);
            return clave;
        }

        //Crear clave de acceso en modo contingencia
        public string claveAccesoContingencia(ComprobanteGeneral comprobante, string claveContingencia)
        {
            // For a GuiaRemision the date comes from its transport start date. Every other voucher
            // type uses its fechaEmision.
            string fechaEmision = "";
            if (comprobante is GuiaRemision)
            {
                fechaEmision = ((GuiaRemision)comprobante).getFechaIniTransporte();
            }
            else
            {
                fechaEmision = comprobante.getFechaEmision();
            }

            // In this key the supplied claveContingencia replaces ruc, ambiente, establishment,
            // point, sequence and alterno. Only fields of the comprobante argument are read, never
            // those of this instance.
            string clave = fechaEmision.Replace("/", "");
            clave += comprobante.getCodDoc();
            clave += claveContingencia;
            clave += comprobante.getTipoEmision();
            clave += modulo11(clave);
            return clave;
        }

        //creacion del codigo
        private string modulo11(string claveAcceso)
        {
            // Weights run from the rightmost digit leftward as 2,3,4,5,6,7 and then wrap back to
            // 2. Example for "1234": 4*2 + 3*3 + 2*4 + 1*5 = 30; 30 % 11 = 8; 11 - 8 = 3, so the
            // result is "3".
            int[] baseMultiplicador = new int[] { 2, 3, 4, 5, 6, 7 };
            int multiplicador = 0;
            int longitud = claveAcceso.Length;
            int aux = 0;
            while (longitud > 0)
            {
                // int.Parse throws FormatException on any character that is not a digit. This is
                // why the slashes are removed from the date before the key reaches this method.
                aux = aux + (int.Parse(claveAcceso.Substring(longitud - 1, 1)) * baseMultiplicador[multiplicador]);
                multiplicador++;
                multiplicador %= 6;
                longitud = longitud - 1;
            }
            // Before mapping, the result lies between 1 and 11. A sum divisible by 11 gives 11,
            // which becomes 0; an empty key also ends up here, with sum 0. A remainder of 1 gives
            // 10, which becomes 1. The returned string is therefore always one digit.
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



        #region getters/setters
        /// <summary>
        /// None of the accessors validates, trims or copies, so whatever is set is written into the
        /// XML and the key exactly as received.
        /// </summary>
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

        public string getRazonSocial()
        {
            return razonSocial;
        }

        public void setRazonSocial(string razonSocial)
        {
            this.razonSocial = razonSocial;
        }

        public string getNombreComercial()
        {
            return nombreComercial;
        }

        public void setNombreComercial(string nombreComercial)
        {
            this.nombreComercial = nombreComercial;
        }

        public string getRuc()
        {
            return ruc;
        }

        public void setRuc(string ruc)
        {
            this.ruc = ruc;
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

        public string getSecuencial()
        {
            return secuencial;
        }

        public void setSecuencial(string secuencial)
        {
            this.secuencial = secuencial;
        }

        public string getDirMatriz()
        {
            return dirMatriz;
        }

        public void setDirMatriz(string dirMatriz)
        {
            this.dirMatriz = dirMatriz;
        }

        public string getContribuyenteRimpe()
        {
            return contribuyenteRimpe;
        }

        public void setContribuyenteRimpe(string contribuyenteRimpe)
        {
            this.contribuyenteRimpe = contribuyenteRimpe;
        }

        public string getAgenteRetencion()
        {
            return agenteRetencion;
        }

        public void setAgenteRetencion(string agenteRetencion)
        {
            this.agenteRetencion = agenteRetencion;
        }

        public string getDirEstablecimiento()
        {
            return dirEstablecimiento;
        }

        public void setDirEstablecimiento(string dirEstablecimiento)
        {
            this.dirEstablecimiento = dirEstablecimiento;
        }

        public string getContribuyenteEspecial()
        {
            return contribuyenteEspecial;
        }

        public void setContribuyenteEspecial(string contribuyenteEspecial)
        {
            this.contribuyenteEspecial = contribuyenteEspecial;
        }

        public string getObligadoContabilidad()
        {
            return obligadoContabilidad;
        }

        public void setObligadoContabilidad(string obligadoContabilidad)
        {
            this.obligadoContabilidad = obligadoContabilidad;
        }

        public string getCodDoc()
        {
            return codDoc;
        }

        public void setCodDoc(string codDoc)
        {
            this.codDoc = codDoc;
        }

        /// <summary>
        /// Used as the name of the root element, so it must be set before crearXMLComprobante runs;
        /// ComprobanteRetencion2 sets it in its override.
        /// </summary>
        public string getTipoDoc()
        {
            return tipoDoc;
        }

        public void setTipoDoc(string tipoDoc)
        {
            this.tipoDoc = tipoDoc;
        }

        public string getFechaEmision()
        {
            return fechaEmision;
        }

        public void setFechaEmision(string fechaEmision)
        {
            this.fechaEmision = fechaEmision;
        }

        public string getAlterno()
        {
            return alterno;
        }

        public void setAlterno(string alterno)
        {
            this.alterno = alterno;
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

        /// <summary>
        /// Stays null or empty until a key is set or a build generates one.
        /// </summary>
        public string getClaveAcc()
        {
            return claveAcc;
        }

        public void setClaveAcc(string claveAcc)
        {
            this.claveAcc = claveAcc;
        }
        #endregion

    }
}
