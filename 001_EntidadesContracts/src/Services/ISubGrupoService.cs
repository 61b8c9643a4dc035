/*
 * Async contract for SubGrupoDto keyed by codsubgrupo and company. It has lists and combo sources,
 * some filtered by codgrupo, several existence checks, a code lookup by descripcion and the last
 * number as a string. It also provides add, modify, delete and search through an input DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ISubGrupoService
{
    /// <summary>
    /// Declared nullable, so a missing codsubgrupo can come back as null.
    /// </summary>
    Task<SubGrupoDto?> Top1(string codsubgrupo, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<SubGrupoListaDto>> ObtenerTodos(int codempresa);
    Task<List<SubGrupoCboDto>> CboSubGrupo(int codempresa);
    Task<List<SubGrupoCboDto>> CboSubGrupoUnico(string codgrupo, int codempresa);
    Task<List<SubGrupoListaDto>> ObtenerTodosGrupo(string codgrupo, int codempresa);
    Task<bool> ExisteReg(string codsubgrupo, int codempresa);
    /// <summary>
    /// Checks the pair codgrupo and codsubgrupo, whereas ExisteReg checks codsubgrupo alone.
    /// </summary>
    Task<bool> ExisteReg2(string codgrupo, string codsubgrupo, int codempresa);
    /// <summary>
    /// Checks a descripcion within one codgrupo rather than across the company.
    /// </summary>
    Task<bool> ExisteRegDescri(string codgrupo, string descripcion, int codempresa);
    Task<bool> ExistenMovimientos(string codsubgrupo, int codempresa);
    Task<string> ObtCodigo(string descripcion, int codempresa);
    Task<string> ObtenerUltnum(int codempresa);
    Task Agregar(SubGrupoDto input);
    Task Modificar(SubGrupoDto input);
    Task Eliminar(string codsubgrupo, int codempresa);
    Task<List<SubGrupoListaDto>> Buscar(SubGrupoBuscarInputDto input);
}
