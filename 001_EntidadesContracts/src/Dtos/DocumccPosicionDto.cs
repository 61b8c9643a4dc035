/*
 * A page and row index pair, both 0 by default.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
