using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipodocccService
{
    Task<TipodocccDto> Top1(string coddoc);
    Task<List<TipodocccDto>> ObtenerTodos();
    Task<List<TipodocccDto>> ObtenerTodos2();
    Task<bool> ExisteReg(string coddoc);
}
