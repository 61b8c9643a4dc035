/*
 * Declares per-company production-sheet operations. They cover lookup, count, listings, position,
 * existence checks, numbering, add, modify, delete, creating an ajuste, annulment, lot handling
 * and an atomic state change. Agregar and Modificar share HojadeProduccionDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IHojadeProduccionService
{
    Task<HojadeProduccionDto> Top1Async(int codHojadeProduccion, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
    /// <summary>
    /// registrospagina is the page size for which the sheet's position is reported.
    /// </summary>
    Task<HojadeProduccionPosicionDto> ObtenerPosicionAsync(int codHojadeProduccion, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int codHojadeProduccion, int codempresa);
    /// <summary>
    /// Checks by codajuste rather than by sheet number.
    /// </summary>
    Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa);
    Task AgregarAsync(HojadeProduccionDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ModificarAsync(HojadeProduccionDto input);
    Task EliminarAsync(int codHojadeProduccion, int codempresa);
    Task CrearAjustePorHojadeProduccionAsync(int codHojadeProduccion, int codempresa);
    /// <summary>
    /// Takes the new status as a string.
    /// </summary>
    Task AnularHojadeProduccionAsync(int codHojadeProduccion, string status, int codempresa);
    /// <summary>
    /// ObtenerLoteAsync and ActualizaHojaProcesadaAsync select by codcliente and codarticulo rather
    /// than by sheet number.
    /// </summary>
    Task<string> ObtenerLoteAsync(string codcliente, string codarticulo, int codempresa);
    Task ActualizaHojaProcesadaAsync(string codcliente, string codarticulo, int codempresa);
    /// <summary>
    /// Changes state through dedicated atomic input and result DTOs.
    /// </summary>
    Task<HojaProduccionEstadoAtomicoResultDto> CambiarEstadoAtomicoAsync(HojaProduccionEstadoAtomicoInputDto input);
}
