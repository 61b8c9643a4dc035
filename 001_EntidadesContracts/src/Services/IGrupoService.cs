/*
 * Declares per-company group operations: lookup, count, listings, combo entries, existence and
 * movement checks, name validation, code lookups, add, modify, delete, search and atomic save.
 * Agregar and Modificar share GrupoDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGrupoService
{
    Task<GrupoDto> Top1(string codgrupo, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<GrupoListaDto>> ObtenerTodos(int codempresa);
    Task<List<GrupoCboDto>> CboGrupo(int codempresa);
    Task<bool> ExisteReg(string codgrupo, int codempresa);
    Task<bool> ExistenMovimientos(string codgrupo, int codempresa);
    Task<bool> ExisteRegNombre(string nombre, int codempresa);
    /// <summary>
    /// Unlike ExisteRegNombre, this also takes codgrupo and returns a validation DTO instead of a
    /// bool.
    /// </summary>
    Task<GrupoValidarNombreDto> ValidarNombre(string nombre, string codgrupo, int codempresa);
    /// <summary>
    /// ObtCodigo returns a code string for a description, and ObtenerUltnum returns a string for
    /// the company.
    /// </summary>
    Task<string> ObtCodigo(string descripcion, int codempresa);
    Task<string> ObtenerUltnum(int codempresa);
    Task Agregar(GrupoDto input);
    Task Modificar(GrupoDto input);
    Task Eliminar(string codgrupo, int codempresa);
    Task<List<GrupoListaDto>> Buscar(GrupoBuscarInputDto input);
    /// <summary>
    /// GuardarAtomico uses its own input and result DTOs, separate from Agregar and Modificar.
    /// </summary>
    Task<GrupoGuardarAtomicoResultDto> GuardarAtomico(GrupoGuardarAtomicoInputDto input);
}
