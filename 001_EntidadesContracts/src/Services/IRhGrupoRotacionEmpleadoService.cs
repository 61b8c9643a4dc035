/*
 * Async contract over RhGrupoRotacionEmpleadoDto that lists members by grupo and eligible
 * employees. It also offers eligibility and solapamiento checks returning bool, plus add and
 * delete, each through a dedicated input DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhGrupoRotacionEmpleadoService
{
    Task<RhGrupoRotacionEmpleadoTablaDto> ObtenerPorGrupo(RhGrupoRotacionEmpleadoPorGrupoInputDto input);
    Task<RhGrupoRotacionEmpleadoTablaDto> ObtenerEmpleadosElegibles(RhGrupoRotacionEmpleadoEmpresaInputDto input);
    Task<bool> EmpleadoEsElegible(RhGrupoRotacionEmpleadoEmpleadoInputDto input);
    Task<bool> TieneSolapamiento(RhGrupoRotacionEmpleadoSolapamientoInputDto input);
    Task Agregar(RhGrupoRotacionEmpleadoDto input);
    Task Eliminar(RhGrupoRotacionEmpleadoEliminarInputDto input);
}
