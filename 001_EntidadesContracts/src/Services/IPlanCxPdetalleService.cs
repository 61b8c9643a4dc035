/*
 * Declares async lookup of one detail row by type, purchase, quota number and company, plus adding
 * a detail row.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPlanCxPdetalleService
    {
        Task<PlanCxPdetalleDto> Top1(string tipo, int codcompra, int nCuota, int codempresa);
        Task Agregar(PlanCxPdetalleDto input);
    }
}
