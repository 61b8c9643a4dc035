using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipodocccasoService
{
    Task<TipodocccasoDto> Top1(string coddoc);
    Task<List<TipodocccasoDto>> ObtenerTodos();
    Task<bool> ExisteReg(string coddoc);
}
