/*
 * Declares per-company ICE operations: lookup, count, listings, subgroup and group queries, code
 * lookups, existence and movement checks, add, modify and delete. Agregar and Modificar share
 * ICEDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IICEService
{
    Task<ICEDto> Top1(string codICE, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<ICEListaDto>> ObtenerTodos(int codempresa);
    Task<List<ICESubGrupoDto>> CboSubGrupo(int codempresa);
    /// <summary>
    /// Takes codempresa before nombre, the reverse of the order in the other name-based queries.
    /// </summary>
    Task<string> ObtenerUltnum(int codempresa, string nombre);
    Task<string> ObtCodigo(string porcentaje, int codempresa);
    Task<List<ICESubGrupoDto>> CboSubGrupoUnico(string nombre, int codempresa);
    Task<List<ICEGrupoDto>> ObtenerTodosGrupo(string nombre, int codempresa);
    Task<bool> ExisteReg(string codICE, int codempresa);
    Task<bool> ExistenMovimientos(string codICE, int codempresa);
    /// <summary>
    /// ExisteRegDescri checks a name with porcentaje, while ExisteReg2 checks a name with codICE.
    /// </summary>
    Task<bool> ExisteRegDescri(string nombre, string porcentaje, int codempresa);
    Task<bool> ExisteReg2(string nombre, string codICE, int codempresa);
    Task Agregar(ICEDto input);
    Task Modificar(ICEDto input);
    Task Eliminar(string codICE, int codempresa);
}
