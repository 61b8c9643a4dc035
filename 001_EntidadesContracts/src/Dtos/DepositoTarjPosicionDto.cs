/*
 * Same page-and-row position shape as DepositoCheqPosicionDto.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjPosicionDto
    {
        public int pagina { get; set; }
        public int fila { get; set; }
    }
}
