using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace DorraVio.SRI
{
    /// <summary>
    /// Llamada SOAP 1.1 a los servicios web "offline" del SRI. La dirección base sale del
    /// ajuste SriUrl (appSettings del programa o variable de entorno del mismo nombre); sin él se
    /// usa el servidor del SRI del ambiente: 1 pruebas, 2 producción.
    /// </summary>
    internal static class ClienteSoapSri
    {
        private const string UrlPruebas = "https://celcer.sri.gob.ec";
        private const string UrlProduccion = "https://cel.sri.gob.ec";
        private const int TiempoEsperaMs = 30000;

        public static string UrlServicio(string ambiente, string servicio)
        {
            string baseUrl = ConfigurationManager.AppSettings["SriUrl"];
            if (string.IsNullOrEmpty(baseUrl))
                baseUrl = Environment.GetEnvironmentVariable("SriUrl");
            if (string.IsNullOrEmpty(baseUrl))
                baseUrl = ambiente == "2" ? UrlProduccion : UrlPruebas;
            return baseUrl.TrimEnd('/') + "/comprobantes-electronicos-ws/" + servicio;
        }

        /// <summary>
        /// Envía la operación con un parámetro y devuelve, como los proxies de servicio web, un
        /// object[] cuyo primer elemento es object[] { XmlNode[] } con los elementos hijos de la
        /// respuesta. Un error HTTP sale como WebException.
        /// </summary>
        public static object[] Invocar(string url, string espacioNombres, string operacion, string parametro, string valor)
        {
            string sobre = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ec=\"" + espacioNombres + "\">"
                + "<soapenv:Header/><soapenv:Body><ec:" + operacion + ">"
                + "<" + parametro + ">" + System.Security.SecurityElement.Escape(valor) + "</" + parametro + ">"
                + "</ec:" + operacion + "></soapenv:Body></soapenv:Envelope>";
            byte[] cuerpo = Encoding.UTF8.GetBytes(sobre);

            HttpWebRequest solicitud = (HttpWebRequest)WebRequest.Create(url);
            solicitud.Method = "POST";
            solicitud.ContentType = "text/xml; charset=utf-8";
            solicitud.Headers.Add("SOAPAction", "\"\"");
            solicitud.Timeout = TiempoEsperaMs;
            solicitud.ReadWriteTimeout = TiempoEsperaMs;
            solicitud.ContentLength = cuerpo.Length;
            using (Stream salida = solicitud.GetRequestStream())
            {
                salida.Write(cuerpo, 0, cuerpo.Length);
            }

            XmlDocument respuesta = new XmlDocument();
            using (HttpWebResponse http = (HttpWebResponse)solicitud.GetResponse())
            using (Stream entrada = http.GetResponseStream())
            {
                respuesta.Load(entrada);
            }

            XmlNamespaceManager nsm = new XmlNamespaceManager(respuesta.NameTable);
            nsm.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            nsm.AddNamespace("ec", espacioNombres);
            XmlNode resultado = respuesta.SelectSingleNode("/soap:Envelope/soap:Body/ec:" + operacion + "Response/*", nsm);
            if (resultado == null)
                throw new InvalidOperationException("RESPUESTA SOAP SIN " + operacion + "Response");

            List<XmlNode> hijos = new List<XmlNode>();
            foreach (XmlNode hijo in resultado.ChildNodes)
            {
                if (hijo.NodeType == XmlNodeType.Element)
                    hijos.Add(hijo);
            }
            return new object[] { new object[] { hijos.ToArray() } };
        }
    }
}
