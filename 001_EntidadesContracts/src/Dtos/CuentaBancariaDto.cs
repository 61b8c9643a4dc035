/*
 * A single bank account record with its codes, company, type, branch and city, conciliated and
 * bank balances as double, a numeric inactiva value, and an optional holder, routing code and bank
 * name.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// DTO para la entidad CuentaBancaria (Contratos Compartidos)
    /// </summary>
    public class CuentaBancariaDto
    {
        public string codcuenta { get; set; }
        public string cuenta { get; set; }
        public string codbanco { get; set; }
        public int codempresa { get; set; }
        public string tipocuenta { get; set; }
        public string sucursal { get; set; }
        public double saldoconciliado { get; set; }
        public double saldobanco { get; set; }
        public int inactiva { get; set; }
        public string ciudad { get; set; }
        public string? titular { get; set; }
        public string? routingaba { get; set; }
        public string? NombreBanco { get; set; }
    }
}
