/*
 * Search filter for groups of one company; codigo and nombre are nullable so either can be left
 * out, next to a descripcionContiene flag.
 */
namespace Entidades.Contracts.Dtos
{
    public class GrupoBuscarInputDto
    {
        public int codempresa { get; set; }
        public string? codigo { get; set; }
        public string? nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }
}
