/*
 * Holds a branch's daily and monthly sales budget for one company, plus three provision amounts,
 * all as decimals.
 */
namespace Entidades.Contracts.Dtos
{
    public class PresupuestoVentaSucursalDto
    {
        public string codsucursal { get; set; }
        public int codempresa { get; set; }
        public decimal presupuestoVentaDiario { get; set; }
        public decimal presupuestoVentaMes { get; set; }

        public decimal ProvisionIVA { get; set; }
        public decimal ProvisionArriendo { get; set; }
        public decimal ProvisionPrestamo { get; set; }
    }
}
