/*
 * Holds the input and result for cancelling a credit note tied to a returned-invoice record. The
 * input names the company and the return, and carries an optional cancellation id, a reason and an
 * impact confirmation with its phrase. The result reports the linked document codes or the failure
 * details, and echoes the idempotency key.
 */
namespace Entidades.Contracts.Dtos
{
    // Entrada estrictamente tipada para /Devoluciones/Anulacionconfirmada.
    // UsuarioSolicita y PcSolicita no se aceptan: provienen del JWT.
    public class NotaCreditoAnulacionInputDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        /// <summary>
        /// Nullable, so a request may come with no cancellation record id.
        /// </summary>
        public long? AnulacionId { get; set; }
        public string? Motivo { get; set; }
        public bool ConfirmacionImpacto { get; set; }
        public string? FraseConfirmacion { get; set; }

        // Informativos/auditoría.
        public string? usuario { get; set; }
        public string? pc { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class NotaCreditoAnulacionResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int coddevolucionfactura { get; set; }
        public int codnotacredito { get; set; }
        public int codcobro { get; set; }
        public int codmovimiento { get; set; }
        public string? Status { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
}
