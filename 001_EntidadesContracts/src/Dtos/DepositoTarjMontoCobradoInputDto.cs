/*
 * Query input made of a forma string, a codfactura and the company.
 */
namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjMontoCobradoInputDto
    {
        public string forma { get; set; }
        public int codfactura { get; set; }
        public int codempresa { get; set; }
    }
}
