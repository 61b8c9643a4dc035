using System;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using DorraVio.Respuesta;

namespace DorraVio.FirmaElectronica
{
    /// <summary>
    /// Firma XAdES-BES envuelta que exige el SRI: RSA-SHA1, digestos SHA1, C14N, y tres
    /// referencias (SignedProperties, el certificado en KeyInfo y el comprobante con la
    /// transformación enveloped). Trabaja sobre el archivo dirXml y lo reescribe firmado.
    /// </summary>
    public class Firma
    {
        private const string NsDs = "http://www.w3.org/2000/09/xmldsig#";
        private const string NsEtsi = "http://uri.etsi.org/01903/v1.3.2#";
        private const string AlgSha1 = "http://www.w3.org/2000/09/xmldsig#sha1";

        public string passCertificado;
        public string dirCertificado;
        public string dirXml;

        public RespuestaInterna FirmarComprobante()
        {
            RespuestaInterna respuesta = new RespuestaInterna();
            try
            {
                X509Certificate2 certificado = ObtenerCertificado();
                RSA clavePrivada = certificado.GetRSAPrivateKey();

                XmlDocument xml = new XmlDocument();
                xml.PreserveWhitespace = true;
                xml.Load(dirXml);
                Firmar(xml, certificado, clavePrivada);
                xml.Save(dirXml);

                respuesta.setEstadoComprobante("FIRMADO");
            }
            catch (Exception ex)
            {
                respuesta.setEstadoComprobante("ERROR");
                respuesta.addMensaje(new MensajeGenerado("1000", "ERROR AL FIRMAR EL COMPROBANTE", ex.Message, "EXCEPCION"));
            }
            return respuesta;
        }

        // El .p12 puede traer la cadena de la entidad: se firma con el certificado que tiene clave privada.
        private X509Certificate2 ObtenerCertificado()
        {
            X509Certificate2Collection certificados = new X509Certificate2Collection();
            certificados.Import(dirCertificado, passCertificado, X509KeyStorageFlags.Exportable);
            foreach (X509Certificate2 certificado in certificados)
            {
                if (certificado.HasPrivateKey)
                    return certificado;
            }
            throw new CryptographicException("EL ARCHIVO DE FIRMA NO TIENE UN CERTIFICADO CON CLAVE PRIVADA");
        }

        private void Firmar(XmlDocument xml, X509Certificate2 certificado, RSA clavePrivada)
        {
            XmlElement raiz = xml.DocumentElement;
            string n = new Random().Next(100000, 999999).ToString();
            string idFirma = "Signature" + n;
            string idPropiedades = idFirma + "-SignedProperties" + n;
            string idCertificado = "Certificate" + n;
            string idReferencia = "Reference-ID-" + n;

            XmlElement firma = Ds(xml, "Signature", null);
            firma.SetAttribute("xmlns:ds", NsDs);
            firma.SetAttribute("Id", idFirma);

            XmlElement signedInfo = Ds(xml, "SignedInfo", firma);
            signedInfo.SetAttribute("Id", "Signature-SignedInfo" + n);
            Ds(xml, "CanonicalizationMethod", signedInfo).SetAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
            Ds(xml, "SignatureMethod", signedInfo).SetAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#rsa-sha1");

            XmlElement refPropiedades = Referencia(xml, signedInfo, "#" + idPropiedades, false);
            refPropiedades.SetAttribute("Id", "SignedPropertiesID" + n);
            refPropiedades.SetAttribute("Type", "http://uri.etsi.org/01903#SignedProperties");
            XmlElement refCertificado = Referencia(xml, signedInfo, "#" + idCertificado, false);
            XmlElement refComprobante = Referencia(xml, signedInfo, "#" + raiz.GetAttribute("id"), true);
            refComprobante.SetAttribute("Id", idReferencia);

            XmlElement valorFirma = Ds(xml, "SignatureValue", firma);
            valorFirma.SetAttribute("Id", "SignatureValue" + n);

            XmlElement keyInfo = Ds(xml, "KeyInfo", firma);
            keyInfo.SetAttribute("Id", idCertificado);
            Ds(xml, "X509Certificate", Ds(xml, "X509Data", keyInfo)).InnerText = Convert.ToBase64String(certificado.RawData);
            RSAParameters parametros = clavePrivada.ExportParameters(false);
            XmlElement rsaKeyValue = Ds(xml, "RSAKeyValue", Ds(xml, "KeyValue", keyInfo));
            Ds(xml, "Modulus", rsaKeyValue).InnerText = Convert.ToBase64String(parametros.Modulus);
            Ds(xml, "Exponent", rsaKeyValue).InnerText = Convert.ToBase64String(parametros.Exponent);

            XmlElement objeto = Ds(xml, "Object", firma);
            objeto.SetAttribute("Id", idFirma + "-Object" + n);
            XmlElement calificadoras = Etsi(xml, "QualifyingProperties", objeto);
            // etsi se declara aquí y no en Signature, para que no quede en el contexto de SignedInfo.
            calificadoras.SetAttribute("xmlns:etsi", NsEtsi);
            calificadoras.SetAttribute("Target", "#" + idFirma);
            XmlElement propiedades = Etsi(xml, "SignedProperties", calificadoras);
            propiedades.SetAttribute("Id", idPropiedades);
            XmlElement propiedadesFirma = Etsi(xml, "SignedSignatureProperties", propiedades);
            Etsi(xml, "SigningTime", propiedadesFirma).InnerText = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
            XmlElement cert = Etsi(xml, "Cert", Etsi(xml, "SigningCertificate", propiedadesFirma));
            XmlElement digestoCert = Etsi(xml, "CertDigest", cert);
            Ds(xml, "DigestMethod", digestoCert).SetAttribute("Algorithm", AlgSha1);
            Ds(xml, "DigestValue", digestoCert).InnerText = Convert.ToBase64String(SHA1.Create().ComputeHash(certificado.RawData));
            XmlElement emisorSerie = Etsi(xml, "IssuerSerial", cert);
            Ds(xml, "X509IssuerName", emisorSerie).InnerText = certificado.Issuer;
            Ds(xml, "X509SerialNumber", emisorSerie).InnerText = NumeroSerie(certificado);
            XmlElement formato = Etsi(xml, "DataObjectFormat", Etsi(xml, "SignedDataObjectProperties", propiedades));
            formato.SetAttribute("ObjectReference", "#" + idReferencia);
            Etsi(xml, "Description", formato).InnerText = "contenido comprobante";
            Etsi(xml, "MimeType", formato).InnerText = "text/xml";

            raiz.AppendChild(firma);

            // Los digestos se calculan con cada elemento ya en su lugar, con los espacios de
            // nombres que hereda, como los calcula quien verifica.
            SetDigesto(refPropiedades, Canonizar(propiedades, null));
            SetDigesto(refCertificado, Canonizar(keyInfo, null));
            SetDigesto(refComprobante, Canonizar(raiz, firma));

            byte[] infoCanonica = Canonizar(signedInfo, null);
            valorFirma.InnerText = Convert.ToBase64String(clavePrivada.SignData(infoCanonica, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
        }

        private static XmlElement Referencia(XmlDocument xml, XmlElement signedInfo, string uri, bool envuelta)
        {
            XmlElement referencia = Ds(xml, "Reference", signedInfo);
            referencia.SetAttribute("URI", uri);
            if (envuelta)
                Ds(xml, "Transform", Ds(xml, "Transforms", referencia)).SetAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            Ds(xml, "DigestMethod", referencia).SetAttribute("Algorithm", AlgSha1);
            Ds(xml, "DigestValue", referencia);
            return referencia;
        }

        private static void SetDigesto(XmlElement referencia, byte[] canonico)
        {
            referencia["DigestValue", NsDs].InnerText = Convert.ToBase64String(SHA1.Create().ComputeHash(canonico));
        }

        /// <summary>
        /// C14N inclusiva del elemento como parte del documento: la copia lleva las declaraciones
        /// de espacio de nombres de sus ancestros; "excluir" (la firma, para la referencia
        /// enveloped) se quita de la copia.
        /// </summary>
        private static byte[] Canonizar(XmlElement elemento, XmlElement excluir)
        {
            XmlDocument copia = new XmlDocument();
            copia.PreserveWhitespace = true;
            XmlElement raiz = (XmlElement)copia.ImportNode(elemento, true);
            copia.AppendChild(raiz);
            for (XmlElement padre = elemento.ParentNode as XmlElement; padre != null; padre = padre.ParentNode as XmlElement)
            {
                foreach (XmlAttribute atributo in padre.Attributes)
                {
                    if (atributo.NamespaceURI == "http://www.w3.org/2000/xmlns/" && raiz.GetAttributeNode(atributo.Name) == null)
                        raiz.Attributes.Append((XmlAttribute)copia.ImportNode(atributo, true));
                }
            }
            if (excluir != null)
            {
                int posicion = 0;
                foreach (XmlNode hijo in elemento.ChildNodes)
                {
                    if (hijo == excluir)
                        break;
                    posicion++;
                }
                raiz.RemoveChild(raiz.ChildNodes[posicion]);
            }
            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(copia);
            using (MemoryStream salida = new MemoryStream())
            {
                ((Stream)c14n.GetOutput(typeof(Stream))).CopyTo(salida);
                return salida.ToArray();
            }
        }

        private static string NumeroSerie(X509Certificate2 certificado)
        {
            byte[] serie = certificado.GetSerialNumber();
            byte[] positivo = new byte[serie.Length + 1];
            Array.Copy(serie, positivo, serie.Length);
            return new BigInteger(positivo).ToString();
        }

        private static XmlElement Ds(XmlDocument xml, string nombre, XmlElement padre)
        {
            XmlElement elemento = xml.CreateElement("ds", nombre, NsDs);
            if (padre != null)
                padre.AppendChild(elemento);
            return elemento;
        }

        private static XmlElement Etsi(XmlDocument xml, string nombre, XmlElement padre)
        {
            XmlElement elemento = xml.CreateElement("etsi", nombre, NsEtsi);
            padre.AppendChild(elemento);
            return elemento;
        }
    }
}
