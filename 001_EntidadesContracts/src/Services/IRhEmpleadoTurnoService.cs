/*
 * Lists RhEmpleadoTurno rows per company and adds, modifies or deletes them, each call through a
 * DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhEmpleadoTurnoService
{
    Task<RhEmpleadoTurnoTablaDto> ObtenerTodos(RhEmpleadoTurnoEmpresaInputDto input);
    Task Agregar(RhEmpleadoTurnoDto input);
    Task Modificar(RhEmpleadoTurnoDto input);
    Task Eliminar(RhEmpleadoTurnoEliminarInputDto input);
}
