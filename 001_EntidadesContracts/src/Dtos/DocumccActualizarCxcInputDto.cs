/*
 * Input holding only a `codcliente` and a `codempresa`. `codcliente` defaults to empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccActualizarCxcInputDto
    {
        public string codcliente { get; set; } = "";
        public int codempresa { get; set; }
    }
}
