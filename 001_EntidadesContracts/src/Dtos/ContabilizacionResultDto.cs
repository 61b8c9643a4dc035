namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Resultado de un intento de contabilización. Ok distingue éxito de fallo y
    /// Motivo trae el mensaje cuando hubo error.
    /// </summary>
    public class ContabilizacionResultDto
    {
        public bool Ok { get; set; }
        public bool ContabilizacionPendiente { get; set; }
        public long PendienteId { get; set; }
        public string Motivo { get; set; } = "";
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string AccionSugerida { get; set; } = "";
        public string Asiento { get; set; }
        public bool ContabilidadDiferida { get; set; }
    }
}
