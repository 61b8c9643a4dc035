/*
 * Holds one page of rows as a `DocumccTablaDto`, created non-null, plus `TotalPaginas`.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccPaginadoResultDto
    {
        public DocumccTablaDto Tabla { get; set; } = new DocumccTablaDto();
        public int TotalPaginas { get; set; }
    }
}
