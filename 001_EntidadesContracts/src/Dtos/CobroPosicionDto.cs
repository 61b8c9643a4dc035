/*
 * Holds a page number and a row within that page, both as plain integers.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
