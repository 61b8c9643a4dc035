/*
 * Locates a record as a page number plus a row within that page.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoCheqPosicionDto
    {
        public int pagina { get; set; }
        public int fila { get; set; }
    }
}
