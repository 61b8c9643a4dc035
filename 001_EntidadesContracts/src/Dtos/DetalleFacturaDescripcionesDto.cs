/*
 * Carries only a descripciondetalle string, which is null unless set.
 */
namespace Entidades.Contracts.Dtos
{
    public partial class DetalleFacturaDescripcionesDto
    {
        public string descripciondetalle { get; set; }
    }
}
