/*
 * Pairs two ints, Pagina and Fila, with no behavior or defaults.
 */
namespace Entidades.Contracts.Dtos
{
    public class FacturaPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
