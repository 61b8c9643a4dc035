/*
 * Reports the outcome of an atomic purchase-return save. It carries success, error details, a
 * retry flag and the failing step, the IdempotencyKey, the return code, the credit note and
 * payment codes assigned, a pending accounting id, and an optional accounting result.
 */
namespace Entidades.Contracts.Dtos
{
    public class DevolucionCompraGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }

        public string? PasoQueFallo { get; set; }

        public string IdempotencyKey { get; set; } = "";
        public int Coddevolucioncompra { get; set; }

        public int CodnotacreditoAsignado { get; set; }

        public int CodpagoAsignado { get; set; }

        public bool ContabilizacionPendiente { get; set; }
        public long PendienteContabilizacionId { get; set; }

        public ContabilizacionResultDto? Contabilizacion { get; set; }
    }
}
