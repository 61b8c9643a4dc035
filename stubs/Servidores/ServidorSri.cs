// Stand-in: los servicios web "offline" del SRI (Servicio de Rentas Internas del Ecuador) que
// llama DorraVio: RecepcionComprobantesOffline.validarComprobante y
// AutorizacionComprobantesOffline.autorizacionComprobante, SOAP 1.1, en memoria.
// Recuerda cada comprobante recibido bajo su clave de acceso; una clave ya recibida vuelve
// DEVUELTA con el mensaje 43. La firma XML se verifica de verdad: si no verifica, la autorización
// responde NO AUTORIZADO con el mensaje 39.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

/// <summary>
/// Both endpoints pull the first element under the SOAP Body and match its operation name, then
/// read the parameter by its local name and wrap the reply in a SOAP envelope. A non-matching name
/// gets a SOAP fault with status 500. The Recibidos map is shared between the two endpoints, so
/// autorizacionComprobante only finds a key after validarComprobante has stored it. An unknown key
/// replies with numeroComprobantes 0, and the stored map lasts only for the life of the process.
/// </summary>
public static class ServidorSri
{
    private const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";
    private const string NsRecepcion = "http://ec.gob.sri.ws.recepcion";
    private const string NsAutorizacion = "http://ec.gob.sri.ws.autorizacion";

    private sealed class Recibido
    {
        public string Xml;
        public string Ambiente;
        public bool FirmaValida;
        public DateTimeOffset Fecha;
    }

    private static readonly ConcurrentDictionary<string, Recibido> Recibidos = new ConcurrentDictionary<string, Recibido>();

    public static void Mapear(WebApplication app, string[] args)
    {
        app.MapPost("/comprobantes-electronicos-ws/RecepcionComprobantesOffline", async (HttpContext ctx) =>
        {
            XmlElement operacion = await LeerOperacion(ctx);
            if (operacion?.LocalName != "validarComprobante")
                return Falla("Operacion desconocida");
            return Soap(NsRecepcion, "validarComprobante", Recibir(Parametro(operacion, "xml")));
        });

        app.MapPost("/comprobantes-electronicos-ws/AutorizacionComprobantesOffline", async (HttpContext ctx) =>
        {
            XmlElement operacion = await LeerOperacion(ctx);
            if (operacion?.LocalName != "autorizacionComprobante")
                return Falla("Operacion desconocida");
            return Soap(NsAutorizacion, "autorizacionComprobante", Autorizar(Parametro(operacion, "claveAccesoComprobante")));
        });
    }

    private static string Recibir(string xmlBase64)
    {
        string xml;
        XmlDocument documento = new XmlDocument { PreserveWhitespace = true };
        try
        {
            xml = Encoding.UTF8.GetString(Convert.FromBase64String(xmlBase64 ?? ""));
            documento.LoadXml(xml);
        }
        catch (Exception)
        {
            return RespuestaRecepcion("DEVUELTA", "", "35", "ARCHIVO NO CUMPLE ESTRUCTURA XML", "ERROR");
        }

        // Reception here checks only that the XML parses and that claveAcceso has 49 characters,
        // and the signature affects only the later authorization state. The SRI service also
        // validates the document against its XSD schemas and tax rules before answering RECIBIDA.
        string clave = documento.SelectSingleNode("/*/infoTributaria/claveAcceso")?.InnerText ?? "";
        if (clave.Length != 49)
            return RespuestaRecepcion("DEVUELTA", clave, "35", "ARCHIVO NO CUMPLE ESTRUCTURA XML", "ERROR");

        Recibido recibido = new Recibido
        {
            Xml = xml.TrimStart('\uFEFF'),
            Ambiente = documento.SelectSingleNode("/*/infoTributaria/ambiente")?.InnerText,
            FirmaValida = FirmaValida(documento),
            Fecha = DateTimeOffset.Now
        };
        if (!Recibidos.TryAdd(clave, recibido))
            return RespuestaRecepcion("DEVUELTA", clave, "43", "CLAVE ACCESO REGISTRADA", "ERROR");
        return RespuestaRecepcion("RECIBIDA", null, null, null, null);
    }

    // La firma envuelta del comprobante: una ds:Signature cuyas referencias y valor verifican.
    private static bool FirmaValida(XmlDocument documento)
    {
        try
        {
            XmlNodeList firmas = documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (firmas.Count != 1)
                return false;
            SignedXml firmado = new SignedXml(documento);
            firmado.LoadXml((XmlElement)firmas[0]);
            return firmado.CheckSignature();
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string Autorizar(string clave)
    {
        StringBuilder sb = new StringBuilder("<RespuestaAutorizacionComprobante>");
        sb.Append(Elemento("claveAccesoConsultada", clave));
        if (clave == null || !Recibidos.TryGetValue(clave, out Recibido recibido))
        {
            sb.Append("<numeroComprobantes>0</numeroComprobantes><autorizaciones/>");
        }
        else
        {
            bool autorizado = recibido.FirmaValida;
            sb.Append("<numeroComprobantes>1</numeroComprobantes><autorizaciones><autorizacion>");
            sb.Append(Elemento("estado", autorizado ? "AUTORIZADO" : "NO AUTORIZADO"));
            if (autorizado)
                sb.Append(Elemento("numeroAutorizacion", clave));
            sb.Append(Elemento("fechaAutorizacion", recibido.Fecha.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture)));
            sb.Append(Elemento("ambiente", recibido.Ambiente == "2" ? "PRODUCCIÓN" : "PRUEBAS"));
            sb.Append("<comprobante><![CDATA[").Append(recibido.Xml).Append("]]></comprobante>");
            sb.Append("<mensajes>");
            if (!autorizado)
                sb.Append(Mensaje("39", "FIRMA INVALIDA", "La firma del comprobante no verifica", "ERROR"));
            sb.Append("</mensajes></autorizacion></autorizaciones>");
        }
        return sb.Append("</RespuestaAutorizacionComprobante>").ToString();
    }

    private static string RespuestaRecepcion(string estado, string clave, string id, string texto, string tipo)
    {
        StringBuilder sb = new StringBuilder("<RespuestaRecepcionComprobante>");
        sb.Append(Elemento("estado", estado));
        if (id == null)
        {
            sb.Append("<comprobantes/>");
        }
        else
        {
            sb.Append("<comprobantes><comprobante>").Append(Elemento("claveAcceso", clave));
            sb.Append("<mensajes>").Append(Mensaje(id, texto, null, tipo)).Append("</mensajes>");
            sb.Append("</comprobante></comprobantes>");
        }
        return sb.Append("</RespuestaRecepcionComprobante>").ToString();
    }

    private static string Mensaje(string id, string texto, string informacion, string tipo)
    {
        return "<mensaje>" + Elemento("identificador", id) + Elemento("mensaje", texto)
            + (informacion == null ? "" : Elemento("informacionAdicional", informacion))
            + Elemento("tipo", tipo) + "</mensaje>";
    }

    private static string Elemento(string nombre, string valor)
    {
        return "<" + nombre + ">" + System.Security.SecurityElement.Escape(valor ?? "") + "</" + nombre + ">";
    }

    private static async Task<XmlElement> LeerOperacion(HttpContext ctx)
    {
        try
        {
            string cuerpo = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
            XmlDocument sobre = new XmlDocument();
            sobre.LoadXml(cuerpo);
            XmlNamespaceManager nsm = new XmlNamespaceManager(sobre.NameTable);
            nsm.AddNamespace("soap", NsSoap);
            return sobre.SelectSingleNode("/soap:Envelope/soap:Body/*", nsm) as XmlElement;
        }
        catch (XmlException)
        {
            return null;
        }
    }

    private static string Parametro(XmlElement operacion, string nombre)
    {
        foreach (XmlNode hijo in operacion.ChildNodes)
        {
            if (hijo.LocalName == nombre)
                return hijo.InnerText.Trim();
        }
        return null;
    }

    private static IResult Soap(string ns, string operacion, string contenido)
    {
        string sobre = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap:Envelope xmlns:soap=\"" + NsSoap + "\"><soap:Body>"
            + "<ns2:" + operacion + "Response xmlns:ns2=\"" + ns + "\">" + contenido + "</ns2:" + operacion + "Response>"
            + "</soap:Body></soap:Envelope>";
        return Results.Content(sobre, "text/xml; charset=utf-8");
    }

    private static IResult Falla(string texto)
    {
        string sobre = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap:Envelope xmlns:soap=\"" + NsSoap + "\"><soap:Body><soap:Fault>"
            + "<faultcode>soap:Client</faultcode>" + Elemento("faultstring", texto) + "</soap:Fault></soap:Body></soap:Envelope>";
        return Results.Content(sobre, "text/xml; charset=utf-8", Encoding.UTF8, 500);
    }
}
