/*
 * Carries a single integer outcome for a payment activation request.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoActivarResultDto
    {
        public int Resultado { get; set; }
    }
}
