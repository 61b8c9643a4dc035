/*
 * Helpers for the uploaders. They read the first non-blank value among named XML elements, unwrap
 * a document nested in a comprobante element, turn a day-first date into a Spanish month name plus
 * year, and map document codes to folder names. On the SFTP side they normalize remote paths,
 * create each missing folder level from the root, and treat a failed existence check as absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Net;
using System.Globalization;


namespace AplicacionContable.Utilidades
{
    public class XmlOrganizador
    {
        /// <summary>
        /// Scans every element in document order and returns the trimmed InnerText of the first
        /// whose local name is in tags and whose text is not blank, or null if none qualifies.
        /// Namespace prefixes are ignored, and InnerText includes the text of descendants.
        /// </summary>
        public string FindFirstText(XmlDocument doc, string[] tags)
        {
            foreach (XmlNode n in doc.SelectNodes("//*"))
                if (tags.Contains(n.LocalName) && !string.IsNullOrWhiteSpace(n.InnerText))
                    return n.InnerText.Trim();
            return null;
        }

        // ===============================
        // XML INTERNO COMPROBANTE
        // ===============================
        public XmlDocument CargarXmlInternoSiExiste(XmlDocument doc)
        {
            try
            {
                var comp = doc.SelectSingleNode("//*[local-name()='comprobante']");
                if (comp == null)
                    return doc;

                // Si el comprobante viene como nodos XML hijos
                if (comp.HasChildNodes && comp.FirstChild.NodeType == XmlNodeType.Element)
                {
                    // Child elements are parsed again as a document of their own; with more than
                    // one top-level child, LoadXml throws and the catch returns the original doc.
                    var innerDocElem = new XmlDocument { XmlResolver = null };
                    innerDocElem.LoadXml(comp.InnerXml);
                    return innerDocElem;
                }


                // The content here is text or CDATA. Escaped markup such as "&lt;factura&gt;" is
                // decoded to "<factura>" before parsing, while CDATA content already starts with
                // "<".
                string content = comp.InnerText?.Trim();
                if (string.IsNullOrWhiteSpace(content))
                    return doc;

                // Si viene escapado (&lt;)
                if (!content.StartsWith("<"))
                    content = System.Net.WebUtility.HtmlDecode(content);

                var innerDoc = new XmlDocument { XmlResolver = null };
                innerDoc.LoadXml(content);

                return innerDoc;
            }
            catch (Exception)
            {
                // Si algo raro ocurre no rompemos
                return doc;
            }
        }


        static readonly Dictionary<int, string> SpanishMonths = new Dictionary<int, string>
    {
        {1,"enero"},{2,"febrero"},{3,"marzo"},{4,"abril"},
        {5,"mayo"},{6,"junio"},{7,"julio"},{8,"agosto"},
        {9,"septiembre"},{10,"octubre"},{11,"noviembre"},{12,"diciembre"}
    };

        /// <summary>
        /// Throws when fecha matches none of the three day-first formats, and a null fecha fails on
        /// Trim; the callers check for blank values first.
        /// </summary>
        public string MesAnioLetra(string fecha)
        {
            DateTime d;
            if (!DateTime.TryParseExact(
    fecha.Trim(),
    new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss.fff" },
    CultureInfo.InvariantCulture,
    DateTimeStyles.None,
    out d))
                throw new Exception("Fecha inválida: " + fecha);
            // d.Month always lies in 1 to 12, so the lookup cannot miss; a date in month 03 gives
            // "marzo" followed by the four-digit year, with no separator.
            return SpanishMonths[d.Month] + d.Year;
        }

         /// <summary>
         /// Example: "a\b//c/" becomes "/a/b/c", and "/" on its own becomes empty.
         /// </summary>
         static string NormalizeRemotePath(string path)
        {
            path = path.Replace("\\", "/");
            while (path.Contains("//"))
                path = path.Replace("//", "/");
            if (!path.StartsWith("/"))
                path = "/" + path;
            return path.TrimEnd('/');
        }

        /// <summary>
        /// Any exception from Exists is reported as false, so the callers go on to create or
        /// upload.
        /// </summary>
        public bool SafeExists(Renci.SshNet.SftpClient client, string path)
        {
            try { return client.Exists(path); }
            catch { return false; }
        }

        /// <summary>
        /// Builds the path one level at a time from the root: "/a/b" checks /a, then /a/b, creating
        /// whichever is missing.
        /// </summary>
        public void EnsureRemoteDirectory(Renci.SshNet.SftpClient client, string path)
        {
            string current = "";
            var segments = NormalizeRemotePath(path)
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var seg in segments)
            {
                current += "/" + seg;
                if (!SafeExists(client, current))
                    client.CreateDirectory(current);
            }
        }

        /// <summary>
        /// Tries dir/archivo, then inserts (1), (2) and so on before the extension until a name is
        /// free. If "a.xml" and "a(1).xml" exist, the result is dir/a(2).xml.
        /// </summary>
        public string ObtenerRutaSinSobrescribir(
    Renci.SshNet.SftpClient client,
    string dir,
    string archivo)
        {
            string destino = dir + "/" + archivo;
            int n = 1;

            while (SafeExists(client, destino))
            {
                destino = dir + "/" +
                          Path.GetFileNameWithoutExtension(archivo) +
                          "(" + n + ")" +
                          Path.GetExtension(archivo);
                n++;
            }

            return destino;
        }


        /// <summary>
        /// Six document codes with their folder names; callers use "coddoc_" plus the sanitized
        /// code for any other value.
        /// </summary>
        public readonly Dictionary<string, string> CodDocMap = new Dictionary<string, string>
{
    {"01","factura"},
    {"03","liquidacioncompra"},
    {"04","notadecredito"},
    {"05","notadedebito"},
    {"06","guiaremision"},
    {"07","retencion"}
};

    }
}
