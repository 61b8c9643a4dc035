/*
 * Declares the asynchronous contract for auxiliary article records, keyed by a string codigo, an
 * int tipo1 and codempresa, and optionally narrowed by a string tipo2. Reads return DTOs, lists,
 * flags or strings. Writes reuse the same ArticuloAuxiliarDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IArticuloAuxiliarService
{
    /// <summary>
    /// Both Top1 forms return null when no record matches the key.
    /// </summary>
    Task<ArticuloAuxiliarDto?> Top1(string codigo, int tipo1, int codempresa);
    Task<ArticuloAuxiliarDto?> Top1ByTipo2(string codigo, int tipo1, string tipo2, int codempresa);
    Task<List<ArticuloAuxiliarDto>> ObtenerTodos(int tipo1, int codempresa);
    Task<List<ArticuloAuxiliarDto>> ObtenerTodosByTipo2(int tipo1, string tipo2, int codempresa);
    Task<List<ArticuloAuxiliarCboDto>> Cbo1(int tipo1, int codempresa);
    Task<bool> ExisteReg(string codigo, int tipo1, int codempresa);
    Task<bool> ExistenMovimientos(string codigo, int tipo1, int codempresa);
    /// <summary>
    /// The number comes back as a string here, not an int.
    /// </summary>
    Task<string> ObtenerUltnum(int tipo1, int codempresa);
    Task<List<ArticuloAuxiliarDto>> Buscar(ArticuloAuxiliarBuscarInputDto input);
    Task Agregar(ArticuloAuxiliarDto dto);
    Task Modificar(ArticuloAuxiliarDto dto);
    Task Eliminar(string codigo, int tipo1, int codempresa);
}
