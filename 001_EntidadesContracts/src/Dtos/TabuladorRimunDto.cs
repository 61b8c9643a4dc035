/*
 * Holds a tabulador row: code, description and person type code.
 */
namespace Entidades.Contracts.Dtos
{
    public class TabuladorRimunDto
    {
        public string codtabulador { get; set; }
        public string descripcion { get; set; }
        public string codtipopersona { get; set; }
    }
}
