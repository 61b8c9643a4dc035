/*
 * Async contract for RhMovimientos per company keyed by an int codmovimiento. It covers lookup,
 * count, full and paginado tables, next number, existence, add, modify, delete, anular and
 * activar. Atomic variants with their own input and result DTOs include a batch save and a
 * rol-payment revert.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhMovimientosService
{
    Task<RhMovimientosDto> Top1Async(int codmovimiento, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa);
    /// <summary>
    /// Takes a page size, registrospagina, alongside the key and company.
    /// </summary>
    Task<RhMovimientosPosicionDto> ObtenerPosicionAsync(int codmovimiento, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int codmovimiento, int codempresa);
    /// <summary>
    /// Matches on rol, employee and a double valorEsperado, so the amount passed is part of the
    /// condition.
    /// </summary>
    Task<bool> ExistePagoRolEmpleadoExactoAsync(int codRol, string codempleado, double valorEsperado, int codempresa);
    Task AgregarAsync(RhMovimientosAgregarInputDto input);
    Task ModificarAsync(RhMovimientosAgregarInputDto input);
    /// <summary>
    /// Takes anulado as an int flag before the key, while AnularMovimientoAsync takes only the key.
    /// </summary>
    Task AnularMOvAsync(int anulado, int codmovi, int codempresa);
    Task EliminarAsync(int codmovimiento, int codempresa);
    Task AnularMovimientoAsync(int codmovimiento, int codempresa);
    Task<RhMovimientosActivarResultDto> ActivarMovimientoAsync(int codmovimiento, int codempresa);
    Task<RhMovimientosGuardarAtomicoResultDto> GuardarAtomicoAsync(RhMovimientosGuardarAtomicoInputDto input);
    Task<RhMovimientosGuardarLoteAtomicoResultDto> GuardarLoteAtomicoAsync(RhMovimientosGuardarLoteAtomicoInputDto input);
    Task<RhMovimientoEstadoAtomicoResultDto> AnularAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input);
    Task<RhMovimientoEstadoAtomicoResultDto> ActivarAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input);
    Task<RhMovimientoEstadoAtomicoResultDto> RevertirPagoRolAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input);
}
