/*
 * One async Calcular method taking employee, year, forma and company, returning
 * RhResultadoCalculoDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoDecimoTerceroService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, string forma, int codempresa);
}
