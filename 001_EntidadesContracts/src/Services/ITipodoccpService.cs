using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipodoccpService
{
    Task<TipodoccpDto> Top1(string coddoc);
    Task<List<TipodoccpCboDto>> ObtenerTodos();
    Task<List<TipodoccpCboDto>> ObtenerTodosOrdendeCompra();
    Task<bool> ExisteReg(string coddoc);
}
