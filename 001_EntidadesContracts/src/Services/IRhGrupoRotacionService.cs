/*
 * Lists RhGrupoRotacion rows per company, adds one returning an int, and modifies one; Task is
 * fully qualified since no using imports it.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhGrupoRotacionService
{
    System.Threading.Tasks.Task<RhGrupoRotacionTablaDto> ObtenerTodos(RhGrupoRotacionEmpresaInputDto input);
    System.Threading.Tasks.Task<int> Agregar(RhGrupoRotacionDto input);
    System.Threading.Tasks.Task Modificar(RhGrupoRotacionDto input);
}
