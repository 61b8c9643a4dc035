/*
 * Declares asynchronous reads and an insert for llegada records scoped by company. The nullable
 * return on Top1 lets it yield null when nothing matches.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ILlegadaPescaService
{
    Task<LlegadaPescaDto?> Top1(int codllegada, int codempresa);
    Task<System.Collections.Generic.List<LlegadaPescaSinGuiaDto>> ObtenerTodosSinGuia(int codempresa);
    Task<System.Collections.Generic.List<LlegadaPescaListaDto>> ObtenerTodos2(int codempresa);
    Task Agregar(LlegadaPescaDto input);
}
