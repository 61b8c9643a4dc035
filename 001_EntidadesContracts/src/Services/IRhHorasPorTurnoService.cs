/*
 * Async contract that calculates hours per turno, generates movimientos from its own input DTO and
 * anuls them. The anul call returns RhHorasCabeceraAutTablaDto, the type
 * IRhHorasCabeceraAutService.AnularCalculo also returns.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhHorasPorTurnoService
{
    Task<RhHorasPorTurnoCalcularResultDto> CalcularPorTurno(
        RhHorasPorTurnoCalcularInputDto input);
    /// <summary>
    /// Uses the same input and result types as CalcularPorTurno, so callers can swap between the
    /// two.
    /// </summary>
    Task<RhHorasPorTurnoCalcularResultDto> CalcularPorTurnoFinSemana(
        RhHorasPorTurnoCalcularInputDto input);
    Task<RhHorasPorTurnoGenerarResultDto> GenerarMovimientos(RhHorasPorTurnoGenerarInputDto input);
    Task<RhHorasCabeceraAutTablaDto> AnularMovimientos(RhHorasPorTurnoAnularInputDto input);
}
