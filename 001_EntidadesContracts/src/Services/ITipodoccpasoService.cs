using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipodoccpasoService
{
    Task<TipodoccpasoDto> Top1(string coddoc);
    Task<List<TipodoccpasoDto>> ObtenerTodos();
    Task<bool> ExisteReg(string coddoc);
}
