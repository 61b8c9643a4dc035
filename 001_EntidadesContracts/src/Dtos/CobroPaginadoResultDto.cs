/*
 * Returns one page as a CobroTablaDto, which starts non-null, together with the total page count.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroPaginadoResultDto
    {
        public int TotalPaginas { get; set; }
        public CobroTablaDto Tabla { get; set; } = new CobroTablaDto();
    }
}
