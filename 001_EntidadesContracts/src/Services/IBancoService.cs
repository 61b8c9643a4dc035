/*
 * Declares async reads and writes for banco records keyed by a codbanco string. Unlike most
 * interfaces here, none of its members takes a codempresa.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IBancoService
{
    /// <summary>
    /// The return type is a nullable BancoDto, so callers should expect a null result.
    /// </summary>
    Task<BancoDto?> Top1(string codbanco);
    Task<List<BancoDto>> ObtenerTodos();
    Task<List<BancoCboDto>> CboBanco();
    Task<List<BancoDto>> ObtenerTodosDepCheq();
    Task<bool> ExisteReg(string codbanco);
    Task<int> ObtenerUltnum();
    Task<int> CantReg();
    Task Agregar(BancoDto dto);
    Task Modificar(BancoDto dto);
    Task Eliminar(string codbanco);
}
