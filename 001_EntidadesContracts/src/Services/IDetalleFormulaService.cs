/*
 * Asynchronous contract over formula lines, keyed by formula code and company, plus recipe and
 * formula reads by article.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleFormulaService
{
    Task<DetalleFormulaDto> Top1(int registro, int codFormula, int codempresa);
    Task<int> CantReg(int codFormula, int codempresa);
    /// <summary>
    /// Keyed by a string codigo rather than the int formula code.
    /// </summary>
    Task<List<DetalleFormulaRecetaDto>> ObtenerReceta(string codigo, int codempresa);
    Task<List<DetalleFormulaListaDto>> ObtenerTodos(int codFormula, int codempresa);
    /// <summary>
    /// The warehouse comes after the company code, so both string arguments must be placed
    /// carefully.
    /// </summary>
    Task<List<DetalleFormulaFormulaDto>> ObtenerFormula(string codarticulo, int codempresa, string almacen);
    Task<bool> ExisteReg(int registro, string codFormula, int codempresa);
    Task Agregar(DetalleFormulaDto input);
    Task Modificar(DetalleFormulaDto input);
    Task Eliminar(int codFormula, int codempresa);
}
