/*
 * Holds `TotalPaginas` plus one page of rows in `Datos`, which starts non-null.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumcpPaginadoResultDto
    {
        public int TotalPaginas { get; set; }

        public DocumcpTablaDto Datos { get; set; } = new DocumcpTablaDto();
    }
}
