/*
 * Wraps the single integer resultado of the activate operation.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoCheqActivarResultadoDto
    {
        public int resultado { get; set; }
    }
}
