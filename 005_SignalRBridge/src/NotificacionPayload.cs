/*
 * Plain data carrier for the notification messages that the notification bridge receives and
 * sends. Ambiente and Fecha are nullable, so an absent value stays null instead of becoming zero
 * or the default date.
 */
using System;

namespace SignalRBridge
{
    public class NotificacionPayload
    {
        public string Tipo { get; set; }
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public string MotivoEnrutamiento { get; set; }
        public string Estado { get; set; }
        public int? Ambiente { get; set; }
        public string Desde { get; set; }
        public DateTime? Fecha { get; set; }
        public string Ruc { get; set; }
        public string Emisor { get; set; }
        public string Sala { get; set; }
        public string MensajeId { get; set; }
    }
}
