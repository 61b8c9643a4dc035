/*
 * Async contract over RhCicloLargoEmpleadoDto in which every member takes a dedicated input DTO.
 * The two queries return RhCicloLargoEmpleadoTablaDto, the eligibility and overlap checks return
 * bool, and add and delete return nothing.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCicloLargoEmpleadoService
{
    Task<RhCicloLargoEmpleadoTablaDto> ObtenerPorCiclo(RhCicloLargoEmpleadoPorCicloInputDto input);
    Task<RhCicloLargoEmpleadoTablaDto> ObtenerEmpleadosElegibles(RhCicloLargoEmpleadoEmpresaInputDto input);
    Task<bool> EmpleadoEsElegible(RhCicloLargoEmpleadoEmpleadoInputDto input);
    Task<bool> TieneCicloActivoSolapado(RhCicloLargoEmpleadoSolapadoInputDto input);
    Task Agregar(RhCicloLargoEmpleadoDto input);
    Task Eliminar(RhCicloLargoEmpleadoEliminarInputDto input);
}
