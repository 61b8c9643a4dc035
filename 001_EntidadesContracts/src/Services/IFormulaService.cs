/*
 * Declares per-company formula operations: lookup, count, listings, position, existence checks,
 * numbering, add, modify, delete and annulment. The listings return GalvefenTablaDto tables.
 * Agregar and Modificar share FormulaAgregarInputDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IFormulaService
{
    Task<FormulaDto> Top1Async(int codformula, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa);
    /// <summary>
    /// registrospagina is the page size for which the formula's position is reported.
    /// </summary>
    Task<FormulaPosicionDto> ObtenerPosicionAsync(int codFormula, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int codformula, int codempresa);
    /// <summary>
    /// Checks by codarticulo rather than by formula number.
    /// </summary>
    Task<bool> ExisteFormulaAsync(string codarticulo, int codempresa);
    Task AgregarAsync(FormulaAgregarInputDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ModificarAsync(FormulaAgregarInputDto input);
    Task EliminarAsync(int codFormula, int codempresa);
    /// <summary>
    /// Takes the new status as a string alongside the formula and company.
    /// </summary>
    Task AnularFormulaAsync(int codFormula, string status, int codempresa);
    /// <summary>
    /// Both criterio queries filter by two article types and an almacen code after the company.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen);
    Task<GalvefenTablaDto> ObtenerTodosArticulosFormsAsync(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen);
}
