/*
 * Request and reply for cancelling a bank movement by its origin. The reply echoes the idempotency
 * key, origin and document, and reports which step failed and whether a retry is allowed.
 */
namespace Entidades.Contracts.Dtos
{
    public class MovimientoBancoAnularPorOrigenInputDto
    {
        public int Codempresa { get; set; }
        public int Codmovimiento { get; set; }
        /// <summary>
        /// This defaults to an empty string, so a request built without a key never carries null
        /// here.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
        public string Origen { get; set; } = "";
        public int Nroorigen { get; set; }
        public string Motivo { get; set; } = "";
        public bool AceptaSaldoNegativo { get; set; }
    }

    public class MovimientoBancoAnularPorOrigenResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Origen { get; set; } = "";
        public string Documento { get; set; } = "";
        public string PasoQueFallo { get; set; }
        public bool Retryable { get; set; }
    }
}
