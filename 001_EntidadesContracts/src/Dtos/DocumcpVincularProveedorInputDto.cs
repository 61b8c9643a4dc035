/*
 * Input pairing a document's `numero`, `tipodoc` and `codempresa` with a `codproveedor` and a
 * `descripcion`. Its strings default to empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumcpVincularProveedorInputDto
    {
        public int numero { get; set; }
        public int codempresa { get; set; }
        public string codproveedor { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string descripcion { get; set; } = "";
    }
}
