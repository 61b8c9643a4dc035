/*
 * Wraps the reception web service: validarComprobante sends XML bytes as base64 through
 * ClienteSoapSri.Invocar, using a URL fixed at construction. The classes below mirror the reply: a
 * state and, for each comprobante, its access key and messages.
 */
namespace DorraVio.SRI.Recepcion
{
    /// <summary>
    /// Cliente del servicio RecepcionComprobantesOffline del SRI.
    /// </summary>
    public class RecepcionComprobantesOfflineService
    {
        private const string EspacioNombres = "http://ec.gob.sri.ws.recepcion";
        private readonly string url;

        public RecepcionComprobantesOfflineService(string ambiente)
        {
            url = ClienteSoapSri.UrlServicio(ambiente, "RecepcionComprobantesOffline");
        }

        // xml: el comprobante firmado (o el lote); viaja en base64.
        public object[] validarComprobante(byte[] xml)
        {
            // Every 3 bytes become 4 base64 characters, so 30,000 bytes travel as 40,000; a null
            // array throws ArgumentNullException before any request is made.
            return ClienteSoapSri.Invocar(url, EspacioNombres, "validarComprobante", "xml", System.Convert.ToBase64String(xml));
        }
    }

    public interface mensaje
    {
        string identificador { get; set; }
        string mensaje1 { get; set; }
        string informacionAdicional { get; set; }
        string tipo { get; set; }
    }

    public class comprobante
    {
        public string claveAcceso;
        public DorraVio.mensaje[] mensajes;
    }

    public class respuestaSolicitud
    {
        public string estado;
        public comprobante[] comprobantes;
    }
}
