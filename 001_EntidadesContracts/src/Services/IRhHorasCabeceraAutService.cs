/*
 * Async contract for RhHorasCabeceraAut offering historial and detalle queries and a
 * CalcularPreRol step with its own result DTO. AnularCalculo returns the same table type rather
 * than nothing.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhHorasCabeceraAutService
{
    Task<RhHorasCabeceraAutTablaDto> ObtenerHistorial(RhHorasCabeceraAutEmpresaInputDto input);
    Task<RhHorasCabeceraAutTablaDto> ObtenerDetalle(RhHorasCabeceraAutDetalleInputDto input);
    Task<RhHorasCabeceraAutCalcularResultDto> CalcularPreRol(RhHorasCabeceraAutCalcularInputDto input);
    Task<RhHorasCabeceraAutTablaDto> AnularCalculo(RhHorasCabeceraAutAnularInputDto input);
}
