using System.IO;
using System.Threading.Tasks;
using System.Xml;
using DorraVio.SRI.Autorizacion;

namespace AplicacionContable
{
    /// <summary>
    /// Vuelve a consultar en el SRI la autorización de una clave de acceso y guarda la respuesta
    /// (RespuestaAutorizacionComprobante) en ruta o, si va vacía, en carpeta + clave + "_sri.xml".
    /// </summary>
    public class Sri_xml
    {
        public async Task LlamarSriAsync(string claveAcceso, string carpeta, string ruta = "", string extra = "")
        {
            string destino = string.IsNullOrEmpty(ruta) ? carpeta + claveAcceso + "_sri.xml" : ruta;
            string ambiente = claveAcceso.Length > 23 ? claveAcceso.Substring(23, 1) : "1";
            object[] respuesta = await Task.Run(() => new AutorizacionComprobantesOfflineService(ambiente).autorizacionComprobante(claveAcceso));

            XmlDocument xml = new XmlDocument();
            XmlElement raiz = xml.CreateElement("RespuestaAutorizacionComprobante");
            xml.AppendChild(raiz);
            foreach (XmlNode hijo in (XmlNode[])((object[])respuesta[0])[0])
                raiz.AppendChild(xml.ImportNode(hijo, true));
            string dir = Path.GetDirectoryName(destino);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            xml.Save(destino);
        }
    }
}
