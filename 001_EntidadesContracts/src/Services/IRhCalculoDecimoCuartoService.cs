/*
 * One async Calcular method taking employee, year, region and company, returning
 * RhResultadoCalculoDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoDecimoCuartoService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, string region, int codempresa);
}
