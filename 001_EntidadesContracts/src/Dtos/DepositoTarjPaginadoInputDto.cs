/*
 * Paged search request: company, requested page number, rows per page and a termino filter.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjPaginadoInputDto
    {
        public int codempresa { get; set; }
        public int paginaSolicitada { get; set; }
        public int registrosPagina { get; set; }
        public string termino { get; set; }
    }
}
