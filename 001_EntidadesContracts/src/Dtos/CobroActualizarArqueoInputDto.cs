/*
 * Carries codarqueo and codcobro for one company, plus an origen string that starts empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroActualizarArqueoInputDto
    {
        public string origen { get; set; } = "";
        public int codarqueo { get; set; }
        public int codcobro { get; set; }
        public int codempresa { get; set; }
    }
}
