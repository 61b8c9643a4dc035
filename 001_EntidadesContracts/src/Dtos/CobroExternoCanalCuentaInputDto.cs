/*
 * Carries a company, an account code and an IdempotencyKey; both strings start null.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoCanalCuentaInputDto
    {
        public int Codempresa { get; set; }
        public string Codcuenta { get; set; }
        public string IdempotencyKey { get; set; }
    }
}
