/*
 * List row for a group: its code, its description and a second description string.
 */
namespace Entidades.Contracts.Dtos
{
   public class GrupoListaDto
    {
        public string codgrupo { get; set; }
        public string descripcion { get; set; }
        public string descripciongrupo { get; set; }
    }
}
