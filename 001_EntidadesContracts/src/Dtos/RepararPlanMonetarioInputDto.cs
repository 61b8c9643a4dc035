/*
 * Repair request naming a company, an account code and usuario.
 */
namespace Entidades.Contracts.Dtos
{
    public class RepararPlanMonetarioInputDto
    {
        public int codempresa { get; set; }
        public string codcuenta { get; set; }
        public string usuario { get; set; }
    }
}
