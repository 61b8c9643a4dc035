/*
 * Search request scoped to one company with a termino text.
 */
namespace Entidades.Contracts.Dtos
{
    public class DenominacionBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }
}
