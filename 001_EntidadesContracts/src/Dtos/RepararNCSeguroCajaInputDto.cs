/*
 * Repair request carrying an integer codDevolucionFactura, with company and usuario.
 */
namespace Entidades.Contracts.Dtos
{
    public class RepararNCSeguroCajaInputDto
    {
        public int codempresa { get; set; }
        public int codDevolucionFactura { get; set; }
        public string usuario { get; set; }
    }
}
