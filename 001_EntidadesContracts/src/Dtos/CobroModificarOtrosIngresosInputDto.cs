/*
 * Carries an integer otros value for the cobro identified by codcobro within codempresa.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroModificarOtrosIngresosInputDto
    {
        public int otros { get; set; }
        public int codcobro { get; set; }
        public int codempresa { get; set; }
    }
}
