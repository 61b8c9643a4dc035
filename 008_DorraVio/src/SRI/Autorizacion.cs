/*
 * Wraps the authorization web service's two operations, one for a single access key and one for a
 * batch key, and declares the plain classes its replies map onto. The constructor fixes the URL
 * from the SriUrl setting or, without it, from the environment code, where "2" selects production
 * and any other value the test server. Each call passes that URL and this namespace to
 * ClienteSoapSri.Invocar, which returns the reply's child elements wrapped as object[] { object[]
 * { XmlNode[] } }.
 */
using System;

namespace DorraVio.SRI.Autorizacion
{
    /// <summary>
    /// Cliente del servicio AutorizacionComprobantesOffline del SRI.
    /// </summary>
    public class AutorizacionComprobantesOfflineService
    {
        private const string EspacioNombres = "http://ec.gob.sri.ws.autorizacion";
        private readonly string url;

        public AutorizacionComprobantesOfflineService(string ambiente)
        {
            // Resolved once per instance, so a later change to SriUrl is seen only by a newly
            // built service.
            url = ClienteSoapSri.UrlServicio(ambiente, "AutorizacionComprobantesOffline");
        }

        public object[] autorizacionComprobante(string claveAccesoComprobante)
        {
            return ClienteSoapSri.Invocar(url, EspacioNombres, "autorizacionComprobante", "claveAccesoComprobante", claveAccesoComprobante);
        }

        public object[] autorizacionComprobanteLote(string claveAccesoLote)
        {
            return ClienteSoapSri.Invocar(url, EspacioNombres, "autorizacionComprobanteLote", "claveAccesoLote", claveAccesoLote);
        }
    }

    public interface mensaje
    {
        string identificador { get; set; }
        string mensaje1 { get; set; }
        string informacionAdicional { get; set; }
        string tipo { get; set; }
    }

    public class autorizacion
    {
        public string estado;
        public string numeroAutorizacion;
        public DateTime fechaAutorizacion;
        public string ambiente;
        public string comprobante;
        public DorraVio.mensaje[] mensajes;
    }

    public class respuestaComprobante
    {
        public string claveAccesoConsultada;
        public string numeroComprobantes;
        public autorizacion[] autorizaciones;
    }

    public class respuestaLote
    {
        public string claveAccesoLoteConsultada;
        public string numeroComprobantesLote;
        public autorizacion[] autorizaciones;
    }
}
