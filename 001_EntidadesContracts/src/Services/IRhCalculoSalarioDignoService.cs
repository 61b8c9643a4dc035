/*
 * One async Calcular method keyed by employee, year and company, returning RhResultadoCalculoDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoSalarioDignoService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, int codempresa);
}
