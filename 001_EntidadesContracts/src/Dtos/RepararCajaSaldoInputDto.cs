/*
 * Repair request naming a company, a codcaja and the acting usuario.
 */
namespace Entidades.Contracts.Dtos
{
    public class RepararCajaSaldoInputDto
    {
        public int codempresa { get; set; }
        public string codcaja { get; set; }
        public string usuario { get; set; }
    }
}
