/*
 * Declares async lookup, existence check, save and delete of a branch sales budget, keyed by
 * branch code and company code; Guardar takes the whole DTO.
 */
using Entidades.Contracts.Dtos;

using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IPresupuestoVentaSucursalService
    {
        Task<PresupuestoVentaSucursalDto> ObtenerPorSucursal(string codsucursal, int codempresa);

        Task<bool> Existe(string codsucursal, int codempresa);

        Task Guardar(PresupuestoVentaSucursalDto input);

        Task Eliminar(string codsucursal, int codempresa);
    }
}
