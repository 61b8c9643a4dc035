/*
 * Carries an integer esMultiFacturas value for the cobro identified by codcobro within codempresa.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroActualizaMultiplesFacturasInputDto
    {
        public int esMultiFacturas { get; set; }
        public int codcobro { get; set; }
        public int codempresa { get; set; }
    }
}
