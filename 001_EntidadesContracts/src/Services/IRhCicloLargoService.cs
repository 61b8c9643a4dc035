/*
 * Lists RhCicloLargo rows per company through an input DTO, adds one and returns an int, and
 * modifies one.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCicloLargoService
{
    Task<RhCicloLargoTablaDto> ObtenerTodos(RhCicloLargoEmpresaInputDto input);
    Task<int> Agregar(RhCicloLargoDto input);
    Task Modificar(RhCicloLargoDto input);
}
