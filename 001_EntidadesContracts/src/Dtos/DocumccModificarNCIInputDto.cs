/*
 * Input holding `vnumeroAnterior`, `vnumerodocaso`, the two type codes and `vcodempresa`. Its
 * strings default to empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccModificarNCIInputDto
    {
        public int vnumeroAnterior { get; set; }
        public int vnumerodocaso { get; set; }
        public string vtipodoccaso { get; set; } = "";
        public string vtipodoc { get; set; } = "";
        public int vcodempresa { get; set; }
    }
}
