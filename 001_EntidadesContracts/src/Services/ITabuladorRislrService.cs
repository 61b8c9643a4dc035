/*
 * Async contract for TabuladorRislrDto keyed by codtabulador alone, with no company parameter:
 * fetch, count, combo list and existence check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITabuladorRislrService
{
    Task<TabuladorRislrDto> Top1(string codtabulador);
    Task<int> CantReg();
    Task<List<TabuladorRislrCboDto>> ObtenerTodos();
    Task<bool> ExisteReg(string codtabulador);
}
