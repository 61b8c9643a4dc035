/*
 * Locates a payment within paged results by page and row number.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
