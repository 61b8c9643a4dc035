/*
 * Input naming a company's payment and its new excedente value.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoActualizaExcedenteInputDto
    {
        public double excedente { get; set; }
        public int codPago { get; set; }
        public int codempresa { get; set; }
    }
}
