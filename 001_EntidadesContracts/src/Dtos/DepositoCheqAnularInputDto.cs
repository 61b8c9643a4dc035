namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input atómico para anular un depósito de cheques.
    /// </summary>
    public class DepositoCheqAnularInputDto
    {
        public int Codempresa { get; set; }
        public int Coddepositocheq { get; set; }
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// Cobros asociados al depósito.
        /// </summary>
        public System.Collections.Generic.List<DepositoCheqAtomicoDocDepositadoDto> Documentos { get; set; }
            = new System.Collections.Generic.List<DepositoCheqAtomicoDocDepositadoDto>();
        public string Motivo { get; set; } = "";
    }
}
