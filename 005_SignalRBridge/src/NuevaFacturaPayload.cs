/*
 * Mutable data holder: an integer code, an optional date and two strings.
 */
using System;

namespace SignalRBridge
{
    public class NuevaFacturaPayload
    {
        public int CodFactura { get; set; }
        /// <summary>
        /// Nullable, so a payload may carry no date.
        /// </summary>
        public DateTime? Fecha { get; set; }
        public string Cliente { get; set; }
        public string Ruc { get; set; }
    }
}
