namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input atómico para eliminar un cheque de un depósito.
    /// </summary>
    public class DepositoCheqEliminarInputDto
    {
        public int Codempresa { get; set; }
        public int Coddepositocheq { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public System.Collections.Generic.List<DepositoCheqAtomicoDocDepositadoDto> Documentos { get; set; }
            = new System.Collections.Generic.List<DepositoCheqAtomicoDocDepositadoDto>();
    }
}
