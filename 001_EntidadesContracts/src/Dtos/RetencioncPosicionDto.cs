/*
 * Page and row numbers locating a record in a paged list.
 */
namespace Entidades.Contracts.Dtos
{
    public class RetencioncPosicionDto
    {
        public int pagina { get; set; }
        public int fila { get; set; }
    }
}
