/*
 * Wraps the single integer resultado returned when activating a cobro.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjActivarCobroResultDto
    {
        public int resultado { get; set; }
    }
}
