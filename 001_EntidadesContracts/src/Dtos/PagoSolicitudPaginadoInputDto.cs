/*
 * Page request for a company's payment requests: page number and page size.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoSolicitudPaginadoInputDto
    {
        public int codempresa { get; set; }
        public int paginaSolicitada { get; set; }
        public int registrosPagina { get; set; }
    }
}
