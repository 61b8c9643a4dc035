/*
 * Inventory type row: code, description and display description.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoInventarioDto
    {
        public string codtipo { get; set; }
        public string descripcion { get; set; }
        public string descripciontipo { get; set; }
    }
   
}
