/*
 * Reads an invoice XML, from a file path or from a string, into a LecturaXmlFacturaSri result.
 * Leer checks the path and loads the text, then hands it to LeerTexto. LeerTexto parses the text
 * and locates the factura element, unwrapping XML that is held as text inside wrapper elements. It
 * then copies the header fields and each detail line, and validates the data it requires. Every
 * element lookup matches by local name, ignoring case, so namespaces and prefixes make no
 * difference. The expected failures are returned through Fallo with a short code and a message
 * instead of being thrown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Entidades.Contracts.Sri
{
    /// <summary>
    /// Lee el XML de una factura electrónica autorizada del SRI y extrae sus datos
    /// fiscales básicos, incluyendo detalle de productos, para precargar el
    /// formulario de compras. Desenvuelve automáticamente el contenido de
    /// <c>&lt;comprobante&gt;</c> cuando el XML de la factura viene adentro del
    /// contenedor de autorización.
    /// </summary>
    public static class LectorXmlFacturaSri
    {
        /// <summary>
        /// BuscarComprobante returns null once profundidad exceeds this value. The search therefore
        /// covers the outer document plus at most five nested re-parses, which bounds recursion on
        /// text that wraps XML repeatedly.
        /// </summary>
        private const int ProfundidadMaximaDesenvoltura = 5;

        /// <summary>Lee el XML desde una ruta y devuelve el resultado de la lectura.</summary>
        /// <param name="rutaXml">Ruta absoluta del archivo XML.</param>
        public static LecturaXmlFacturaSri Leer(string rutaXml)
        {
            if (string.IsNullOrWhiteSpace(rutaXml))
                return LecturaXmlFacturaSri.Fallo("ruta", "No se indico la ruta del archivo XML.");

            if (!System.IO.File.Exists(rutaXml))
                return LecturaXmlFacturaSri.Fallo("ruta", "No se encontro el archivo XML indicado.");

            string contenidoXml;
            // Read errors such as a locked or unreadable file become an "archivo" failure that
            // carries the exception message.
            try
            {
                contenidoXml = System.IO.File.ReadAllText(rutaXml);
            }
            catch (Exception ex)
            {
                return LecturaXmlFacturaSri.Fallo("archivo", "No se pudo leer el archivo XML: " + ex.Message);
            }

            return LectorXmlFacturaSri.LeerTexto(contenidoXml);
        }

        /// <summary>Parsea un XML en string (factura, comprobante de compra o del contenedor de autorización) y extrae los datos.</summary>
        /// <param name="contenidoXml">Contenido XML completo.</param>
        public static LecturaXmlFacturaSri LeerTexto(string contenidoXml)
        {
            if (string.IsNullOrWhiteSpace(contenidoXml))
                return LecturaXmlFacturaSri.Fallo("contenido", "El archivo XML esta vacio.");

            XDocument documento;
            try
            {
                // A leading U+FEFF character is removed from the string before it is parsed.
                documento = System.Xml.Linq.XDocument.Parse(
                    LectorXmlFacturaSri.QuitarBom(contenidoXml),
                    System.Xml.Linq.LoadOptions.None);
            }
            catch (Exception ex)
            {
                return LecturaXmlFacturaSri.Fallo("parse", "El archivo no es un XML valido: " + ex.Message);
            }

            if (documento.Root == null)
                return LecturaXmlFacturaSri.Fallo("parse", "El archivo XML no tiene contenido.");

            // The search starts at depth 0. When no factura is found, the other document types are
            // probed only so the error message can name the wrong type.
            XElement comprobante = LectorXmlFacturaSri.BuscarComprobante(documento.Root, "factura", 0);
            if (comprobante == null)
            {
                string otro = LectorXmlFacturaSri.NombreDeOtroComprobante(documento.Root);
                if (!string.IsNullOrEmpty(otro))
                    return LecturaXmlFacturaSri.Fallo("validacion-tipo",
                        "El XML seleccionado es un comprobante de tipo '" + otro + "'. Solo se puede importar una FACTURA.");
                return LecturaXmlFacturaSri.Fallo("validacion-tipo",
                    "El XML seleccionado no contiene una factura electronica del SRI.");
            }

            LecturaXmlFacturaSri resultado = new LecturaXmlFacturaSri();
            // Either section may be missing. Texto returns "" for a null parent, so missing
            // sections yield empty fields instead of exceptions.
            XElement infoTributaria = LectorXmlFacturaSri.Hijo(comprobante, "infoTributaria");
            XElement infoFactura = LectorXmlFacturaSri.Hijo(comprobante, "infoFactura");

            resultado.Ruc = LectorXmlFacturaSri.Texto(infoTributaria, "ruc");
            resultado.Establecimiento = LectorXmlFacturaSri.Texto(infoTributaria, "estab");
            resultado.PuntoEmision = LectorXmlFacturaSri.Texto(infoTributaria, "ptoEmi");
            resultado.Secuencial = LectorXmlFacturaSri.Texto(infoTributaria, "secuencial");
            resultado.ClaveAcceso = LectorXmlFacturaSri.Texto(infoTributaria, "claveAcceso");
            resultado.RazonSocial = LectorXmlFacturaSri.Texto(infoTributaria, "razonSocial");
            resultado.NombreComercial = LectorXmlFacturaSri.Texto(infoTributaria, "nombreComercial");
            resultado.DirMatriz = LectorXmlFacturaSri.Texto(infoTributaria, "dirMatriz");
            resultado.DirEstablecimiento = LectorXmlFacturaSri.Texto(infoFactura, "dirEstablecimiento");
            // Calling ToUpperInvariant here is valid because Texto never returns null.
            resultado.ObligadoContabilidad = LectorXmlFacturaSri.Texto(infoFactura, "obligadoContabilidad").ToUpperInvariant();

            // Fallback chain for the key: first a claveAcceso anywhere in the outer document, such
            // as in an authorization wrapper, then claveAccesoConsultada, then numeroAutorizacion.
            // Each of these searches runs on documento.Root, not on the unwrapped comprobante.
            if (string.IsNullOrEmpty(resultado.ClaveAcceso))
                resultado.ClaveAcceso = LectorXmlFacturaSri.PrimerValorPorNombre(documento.Root, "claveAcceso");
            if (string.IsNullOrEmpty(resultado.ClaveAcceso))
                resultado.ClaveAcceso = LectorXmlFacturaSri.PrimerValorPorNombre(documento.Root, "claveAccesoConsultada");
            if (string.IsNullOrEmpty(resultado.ClaveAcceso))
                resultado.ClaveAcceso = LectorXmlFacturaSri.PrimerValorPorNombre(documento.Root, "numeroAutorizacion");

            // A missing or unparsable totalDescuento becomes 0, and an unparsable fechaEmision
            // leaves FechaEmision null.
            resultado.TotalDescuento = LectorXmlFacturaSri.ADecimalOCero(LectorXmlFacturaSri.Texto(infoFactura, "totalDescuento"));
            resultado.FechaEmision = LectorXmlFacturaSri.AFecha(LectorXmlFacturaSri.Texto(infoFactura, "fechaEmision"));
            resultado.FechaClaveAcceso = LectorXmlFacturaSri.FechaDesdeClave(resultado.ClaveAcceso);

            // Detalle (productos/servicios) de la factura electrónica.
            XElement detalles = LectorXmlFacturaSri.Descendiente(comprobante, "detalles");
            // Line numbers are 1-based and count only the detalle children of the first detalles
            // element.
            int renglon = 0;
            foreach (XElement d in (detalles == null
                ? System.Linq.Enumerable.Empty<XElement>()
                : detalles.Elements().Where(x => LectorXmlFacturaSri.EsNombre(x, "detalle"))))
            {
                renglon++;
                DetalleXmlFacturaSri item = new DetalleXmlFacturaSri { Renglon = renglon };
                item.CodigoPrincipal = LectorXmlFacturaSri.Texto(d, "codigoPrincipal");
                item.CodigoAuxiliar = LectorXmlFacturaSri.Texto(d, "codigoAuxiliar");
                item.Descripcion = LectorXmlFacturaSri.Texto(d, "descripcion");

                // Cantidad and precioTotalSinImpuesto are required. A failure on either aborts the
                // whole read, discarding the lines already collected. Descuento and precioUnitario
                // default to 0 instead.
                if (!LectorXmlFacturaSri.ADecimal(LectorXmlFacturaSri.Texto(d, "cantidad"), out decimal cantidad))
                    return LecturaXmlFacturaSri.Fallo("detalle",
                        "El detalle " + renglon + " no tiene una cantidad numerica valida.");
                item.Cantidad = cantidad;
                item.Descuento = LectorXmlFacturaSri.ADecimalOCero(LectorXmlFacturaSri.Texto(d, "descuento"));
                item.PrecioUnitario = LectorXmlFacturaSri.ADecimalOCero(LectorXmlFacturaSri.Texto(d, "precioUnitario"));
                if (!LectorXmlFacturaSri.ADecimal(LectorXmlFacturaSri.Texto(d, "precioTotalSinImpuesto"), out decimal precioTotal))
                    return LecturaXmlFacturaSri.Fallo("detalle",
                        "El detalle " + renglon + " no tiene un precio total sin impuesto valido.");
                item.PrecioTotalSinImpuesto = precioTotal;

                XElement impuestos = LectorXmlFacturaSri.Descendiente(d, "impuestos");
                // The first impuesto is kept as a fallback, and the first one whose
                // codigoPorcentaje has a single character replaces it. Example: with codes "10"
                // then "2", the second wins. With "10" then "12", the first stays.
                XElement impuesto = null;
                foreach (XElement imp in (impuestos == null
                    ? System.Linq.Enumerable.Empty<XElement>()
                    : impuestos.Elements().Where(x => LectorXmlFacturaSri.EsNombre(x, "impuesto"))))
                {
                    if (impuesto == null) impuesto = imp;
                    if (LectorXmlFacturaSri.Texto(imp, "codigoPorcentaje").Length == 1)
                    {
                        impuesto = imp;
                        break;
                    }
                }
                // A line without any impuesto keeps the item's default tax fields.
                if (impuesto != null)
                {
                    item.CodigoImpuesto = LectorXmlFacturaSri.Texto(impuesto, "codigo");
                    item.CodigoPorcentaje = LectorXmlFacturaSri.Texto(impuesto, "codigoPorcentaje");
                    item.Tarifa = LectorXmlFacturaSri.ADecimalOCero(LectorXmlFacturaSri.Texto(impuesto, "tarifa"));
                }

                resultado.Detalles.Add(item);
            }

            // These checks run after the detail loop, so an invalid detail line is reported before
            // a missing key or RUC.
            if (string.IsNullOrEmpty(resultado.ClaveAcceso))
                return LecturaXmlFacturaSri.Fallo("validacion-clave", "El XML no contiene la clave de acceso / numero de autorizacion.");
            if (string.IsNullOrEmpty(resultado.Ruc))
                return LecturaXmlFacturaSri.Fallo("validacion-ruc", "El XML no contiene el RUC del proveedor.");
            if (resultado.Detalles.Count == 0)
                return LecturaXmlFacturaSri.Fallo("validacion-detalles", "El XML de la factura no contiene detalles (lineas de producto).");

            resultado.Exito = true;
            return resultado;
        }

        /// <summary>
        /// Searches in three stages: the root itself, then its descendants, then XML text held
        /// inside wrapper elements, which is parsed and searched recursively.
        /// </summary>
        private static XElement BuscarComprobante(XElement raiz, string nombreLocal, int profundidad)
        {
            if (raiz == null || profundidad > LectorXmlFacturaSri.ProfundidadMaximaDesenvoltura)
                return null;
            if (LectorXmlFacturaSri.EsNombre(raiz, nombreLocal))
                return raiz;

            // Descendants excludes the root, which the previous check has already covered.
            XElement encontrado = raiz.Descendants().FirstOrDefault(x => LectorXmlFacturaSri.EsNombre(x, nombreLocal));
            if (encontrado != null)
                return encontrado;

            foreach (XElement envoltura in LectorXmlFacturaSri.Envolturas(raiz))
            {
                string interno = LectorXmlFacturaSri.TextoInterno(envoltura);
                // Only text whose first non-blank character is '<' is parsed. A parse error just
                // skips that candidate, so the remaining wrappers are still tried.
                if (string.IsNullOrWhiteSpace(interno) || interno.TrimStart()[0] != '<')
                    continue;
                XDocument hijo;
                try
                {
                    hijo = System.Xml.Linq.XDocument.Parse(LectorXmlFacturaSri.QuitarBom(interno));
                }
                catch (Exception)
                {
                    continue;
                }
                if (hijo.Root == null)
                    continue;
                XElement desenvuelto = LectorXmlFacturaSri.BuscarComprobante(hijo.Root, nombreLocal, profundidad + 1);
                if (desenvuelto != null)
                    return desenvuelto;
            }
            return null;
        }

        /// <summary>
        /// Yields the comprobante elements first, then every leaf element. The set prevents a leaf
        /// comprobante from being yielded twice. Enumeration is lazy, so it stops as soon as
        /// BuscarComprobante returns.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<XElement> Envolturas(XElement raiz)
        {
            System.Collections.Generic.HashSet<XElement> vistos = new System.Collections.Generic.HashSet<XElement>();
            foreach (XElement e in raiz.DescendantsAndSelf())
                if (LectorXmlFacturaSri.EsNombre(e, "comprobante") && vistos.Add(e))
                    yield return e;
            foreach (XElement e in raiz.DescendantsAndSelf())
                if (!e.HasElements && vistos.Add(e))
                    yield return e;
        }

        private static string TextoInterno(XElement e)
        {
            // A CDATA child is preferred. Otherwise Value concatenates all descendant text.
            XCData cdata = e.Nodes().OfType<XCData>().FirstOrDefault();
            return cdata != null ? cdata.Value : e.Value;
        }

        private static string NombreDeOtroComprobante(XElement raiz)
        {
            // The types are checked in this order, and the first one found is reported.
            foreach (string tipo in new[] { "notaCredito", "notaDebito", "comprobanteRetencion", "guiaRemision", "liquidacionCompra" })
                if (LectorXmlFacturaSri.BuscarComprobante(raiz, tipo, 0) != null)
                    return tipo;
            return "";
        }

        private static bool EsNombre(XElement e, string nombreLocal)
        {
            return e != null && string.Equals(e.Name.LocalName, nombreLocal, StringComparison.OrdinalIgnoreCase);
        }

        private static XElement Hijo(XElement padre, string nombreLocal)
        {
            return padre == null
                ? null
                : padre.Elements().FirstOrDefault(x => LectorXmlFacturaSri.EsNombre(x, nombreLocal));
        }

        private static XElement Descendiente(XElement padre, string nombreLocal)
        {
            return padre == null
                ? null
                : padre.Descendants().FirstOrDefault(x => LectorXmlFacturaSri.EsNombre(x, nombreLocal));
        }

        private static string Texto(XElement padre, string nombreLocal)
        {
            if (padre == null)
                return "";
            // A direct child is preferred over a deeper descendant of the same name. Among
            // descendants, the first one in document order is used.
            XElement e = LectorXmlFacturaSri.Hijo(padre, nombreLocal) ?? LectorXmlFacturaSri.Descendiente(padre, nombreLocal);
            return e != null ? (e.Value ?? "").Trim() : "";
        }

        private static string PrimerValorPorNombre(XElement raiz, string nombreLocal)
        {
            if (raiz == null)
                return "";
            // Unlike Texto, this also matches the root element itself.
            XElement e = raiz.DescendantsAndSelf().FirstOrDefault(x => LectorXmlFacturaSri.EsNombre(x, nombreLocal));
            return e != null ? (e.Value ?? "").Trim() : "";
        }

        /// <summary>
        /// Accepts only an optional sign, digits and a decimal point, without thousands separators.
        /// When that fails, a value with a comma and no point is retried with the comma as the
        /// decimal point. For example, "12,50" gives 12.50, while "1,234.50" and "1.234,50" both
        /// fail.
        /// </summary>
        private static bool ADecimal(string s, out decimal valor)
        {
            valor = 0;
            if (string.IsNullOrWhiteSpace(s))
                return false;
            s = s.Trim();
            if (decimal.TryParse(s, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out valor))
                return true;
            return s.IndexOf(',') >= 0 && s.IndexOf('.') < 0
                && decimal.TryParse(s.Replace(',', '.'), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out valor);
        }

        private static decimal ADecimalOCero(string s)
        {
            return LectorXmlFacturaSri.ADecimal(s, out decimal valor) ? valor : 0m;
        }

        private static DateTime? AFecha(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return null;
            s = s.Trim();
            // The exact formats are tried first. Other strings, such as ISO values with a time
            // part, fall through to the general invariant-culture parse. Anything else gives null.
            string[] formatos = { "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy", "yyyy-MM-dd", "yyyy/MM/dd", "dd/MM/yyyy HH:mm:ss" };
            if (DateTime.TryParseExact(s, formatos, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exacta))
                return exacta;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime generica))
                return generica;
            return null;
        }

        /// <summary>
        /// Reads the first eight characters as ddMMyyyy. A key shorter than eight characters, or
        /// one whose prefix is not a valid date, gives null.
        /// </summary>
        private static DateTime? FechaDesdeClave(string clave)
        {
            if (string.IsNullOrEmpty(clave) || clave.Length < 8)
                return null;
            string ddmmyyyy = clave.Substring(0, 8);
            if (DateTime.TryParseExact(ddmmyyyy, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fecha))
                return fecha;
            return null;
        }

        private static string QuitarBom(string s)
        {
            return !string.IsNullOrEmpty(s) && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }
}
