/*
 * Carries one external payment request against Codfactura: company, amount, branch, cash box and
 * IdempotencyKey. Monto is a string, so its format is left to whatever parses it.
 */
namespace Entidades.Contracts.Dtos
{
    // El monto viaja como texto.
    public class CobroExternoRegistrarInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        public string Monto { get; set; }
        public string Codsucursal { get; set; }
        public string Codcaja { get; set; }
        public string IdempotencyKey { get; set; }
    }
}
