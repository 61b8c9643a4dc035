/*
 * Pairs one page of payment table data with the total page count.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoPaginadoResultDto
    {
        public int TotalPaginas { get; set; }
        public PagoTablaDto Tabla { get; set; } = new PagoTablaDto();
    }
}
