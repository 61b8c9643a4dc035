/*
 * Result of an accounting activation: a numeric code, a message, and optional voucher number,
 * archived reversal number and event id.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ActivacionContableResultDto
    {
        public int Resultado { get; set; }
        public string Mensaje { get; set; } = "";
        public int? NumeroComprobante { get; set; }
        public int? NumeroReversoArchivado { get; set; }
        public Guid? IdEventoArchivo { get; set; }
    }
}
