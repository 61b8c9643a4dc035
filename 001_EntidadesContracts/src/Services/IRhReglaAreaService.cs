/*
 * Lists, checks, adds, modifies and deletes RhReglaArea rows, with a key input DTO for the
 * existence check and delete.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhReglaAreaService
{
    Task<RhReglaAreaTablaDto> ObtenerTodos(RhReglaAreaEmpresaInputDto input);
    Task<bool> Existe(RhReglaAreaKeyInputDto input);
    Task Agregar(RhReglaAreaDto input);
    Task Modificar(RhReglaAreaDto input);
    Task Eliminar(RhReglaAreaKeyInputDto input);
}
