using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITarjetasService
{
    Task<TarjetasDto?> Top1(string codtarjeta, int codempresa);
    Task<List<TarjetasDto>> ObtenerTodos(int codempresa);
    Task<List<TarjetasCboDto>> CboTarjetas(int codempresa);
    Task<List<TarjetasBancoTarjDto>> ObtenerTodosTarj(int codempresa);
    Task<List<TarjetasDto>> ObtenerTodosDeposito(int codempresa);
    Task<bool> ExisteReg(string codtarjeta, int codempresa);
    Task<bool> ExistenMovimientos(string codcuenta, int codempresa);
    Task<int> ObtenerUltnum(int codempresa);
    Task<List<TarjetasConciliacionDto>> ObtenerConciliacion(int codempresa, string codbanco);
    Task<List<TarjetasConciliacionDto>> ObtenerConciliacionTodas(int codempresa);
    Task<List<TarjetasConciliacionDto>> ObtenerConciliacionDepositado(int codempresa, int nrodeposito);
    Task<List<TarjetasBuscarDto>> Buscar(TarjetasBuscarInputDto input);
    Task Agregar(TarjetasDto input);
    Task Modificar(TarjetasDto input);
    Task Eliminar(string codtarjeta, int codempresa);
}
