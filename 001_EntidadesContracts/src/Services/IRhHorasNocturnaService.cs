/*
 * Manual register, anular and fetch by company and registro for horas nocturnas, all three
 * returning RhHorasNocturnaResultDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhHorasNocturnaService
{
    Task<RhHorasNocturnaResultDto> RegistrarManualAsync(RhHorasNocturnaRegistrarInputDto input);
    Task<RhHorasNocturnaResultDto> AnularAsync(RhHorasNocturnaAnularInputDto input);
    Task<RhHorasNocturnaResultDto> ObtenerPorRegistroAsync(int codempresa, int registro);
}
