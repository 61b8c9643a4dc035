/*
 * Same five-operation shape as the special shift-rule contract, but over ordinary shift-rule DTOs.
 * Agregar and Modificar both take the full record DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhReglaTurnoService
    {
        Task<RhReglaTurnoTablaDto> ObtenerTodos(RhReglaTurnoEmpresaInputDto input);
        Task<bool> Existe(RhReglaTurnoKeyInputDto input);
        Task Agregar(RhReglaTurnoDto input);
        Task Modificar(RhReglaTurnoDto input);
        Task Eliminar(RhReglaTurnoKeyInputDto input);
    }
}
