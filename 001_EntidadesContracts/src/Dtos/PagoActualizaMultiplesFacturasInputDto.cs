/*
 * Has the same three fields as Pago2ActualizaMultipleInputDto and sets esMultiFacturas for the
 * payment keyed by codPago and codempresa.
 */
namespace Entidades.Contracts.Dtos
{
    // Input para actualizar esMultiFacturas
    public class PagoActualizaMultiplesFacturasInputDto
    {
        public int esMultiFacturas { get; set; }
        public int codPago { get; set; }
        public int codempresa { get; set; }
    }
}
