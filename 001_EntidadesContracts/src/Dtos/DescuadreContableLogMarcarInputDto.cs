/*
 * Identifies one log entry by codempresa and codlog, with the acting usuario and a texto.
 */
namespace Entidades.Contracts.Dtos
{
    public class DescuadreContableLogMarcarInputDto
    {
        public int codempresa { get; set; }
        public int codlog { get; set; }
        public string usuario { get; set; }
        public string texto { get; set; }
    }
}
