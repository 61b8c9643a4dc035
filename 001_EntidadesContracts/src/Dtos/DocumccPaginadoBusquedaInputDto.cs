/*
 * Paging and search input. `numero` and `fecha` are nullable, so either filter can be left unset.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccPaginadoBusquedaInputDto
    {
        public int paginaSolicitada { get; set; }
        public int registrosPagina { get; set; }
        public string criterio { get; set; } = "";
        public int? numero { get; set; }
        public System.DateTime? fecha { get; set; }
        public int codempresa { get; set; }
    }
}
