/*
 * Page number and row that locate a production order within a paged list.
 */
namespace Entidades.Contracts.Dtos
{
    public class OrdenProduccionPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
