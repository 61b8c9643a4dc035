using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipoMovimientoCajaService
{
    Task<TipoMovimientoCajaDto> Top1(string codtipo);
    Task<List<TipoMovimientoCajaDto>> ObtenerTodos();
    Task<List<TipoMovimientoCajaCboDto>> ObtenerTodos2();
    Task<List<TipoMovimientoCajaCboDto>> CboMovimiento();
    Task<bool> ExisteReg(string codtipo);
}
