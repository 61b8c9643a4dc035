/*
 * Asynchronous contract for special shift-rule records: a table listing filtered by a company
 * input, an existence check, and add, modify and delete operations. Existe and Eliminar share one
 * key DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhReglaTurnoEspecialService
    {
        Task<RhReglaTurnoEspecialTablaDto> ObtenerTodos(RhReglaTurnoEspecialEmpresaInputDto input);
        Task<bool> Existe(RhReglaTurnoEspecialKeyInputDto input);
        Task Agregar(RhReglaTurnoEspecialDto input);
        Task Modificar(RhReglaTurnoEspecialDto input);
        Task Eliminar(RhReglaTurnoEspecialKeyInputDto input);
    }
}
