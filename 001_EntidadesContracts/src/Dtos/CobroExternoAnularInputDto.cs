/*
 * Identifies one external cobro by company and IdCobroExterno, with a Motivo text and an
 * IdempotencyKey; both strings start null.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoAnularInputDto
    {
        public int Codempresa { get; set; }
        public int IdCobroExterno { get; set; }
        public string Motivo { get; set; }
        public string IdempotencyKey { get; set; }
    }
}
