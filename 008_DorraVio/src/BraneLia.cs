using DorraVio.Servicio;
using DorraVio.TiposComprobantes;

namespace DorraVio
{
    /// <summary>
    /// Entrada pública de la librería: emite y autoriza un comprobante, o vuelve a consultar la
    /// autorización de uno pendiente.
    /// </summary>
    public class BraneLia
    {
        // firmar: el comprobante siempre se firma; con true además se envía al SRI.
        public Respuesta.Respuesta procesarComprobante(ComprobanteGeneral comprobante, bool firmar)
        {
            return new ProcesarComprobanteElectronico().procesarComprobante(comprobante, firmar);
        }

        public Respuesta.Respuesta procesarComprobantePendiente(ComprobantePendiente comprobantePendiente)
        {
            return new ProcesarComprobanteElectronico().procesarComprobantePendiente(comprobantePendiente);
        }
    }
}
