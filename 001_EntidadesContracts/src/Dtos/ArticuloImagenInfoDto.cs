/*
 * Carries a bool outcome, error text, a code and one image item together.
 */
namespace Entidades.Contracts.Dtos
{
    public class ArticuloImagenInfoDto
    {
        public bool Exito { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public ArticuloImagenItemDto Imagen { get; set; }
    }
}
