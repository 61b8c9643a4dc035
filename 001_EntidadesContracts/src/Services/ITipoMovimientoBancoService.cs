using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipoMovimientoBancoService
{
    Task<TipoMovimientoBancoDto> Top1(string codtipo);
    Task<List<TipoMovimientoBancoDto>> ObtenerTodos();
    Task<List<TipoMovimientoBancoMovDto>> ObtenerTodosMovimientos();
    Task<List<TipoMovimientoBancoMovDto>> ObtenerTodosMovimientosByOp(string op);
    Task<List<TipoMovimientoBancoMovDto>> ObtenerPronosticoVendedor(string op);
    Task<List<TipoMovimientoBancoMovDto>> ObtenerPronosticoVendedorALL();
    Task<List<TipoMovimientoBancoDto>> ObtenerTodosObmerex();
    Task<bool> ExisteReg(string codtipo);
}
