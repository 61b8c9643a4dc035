/*
 * Outcome of the atomic withholding operation: failure details plus the codes assigned and the
 * echoed IdempotencyKey.
 */
namespace Entidades.Contracts.Dtos
{
    public class RetencioncAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public int CodRetencionAsignado { get; set; }
        public int CodcobroAsignado { get; set; }
        public int NumerodocasoAsignado { get; set; }
        /// <summary>
        /// Long id, unlike the int codes above it. It stays 0 unless set.
        /// </summary>
        public long ContabilizacionPendienteId { get; set; }
    }
}
