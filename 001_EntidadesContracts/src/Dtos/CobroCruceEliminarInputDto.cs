/*
 * Identifies one cruce by codcruce and codempresa, with an estado string that starts empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroCruceEliminarInputDto
    {
        public int codcruce { get; set; }
        public int codempresa { get; set; }
        public string estado { get; set; } = "";
    }
}
