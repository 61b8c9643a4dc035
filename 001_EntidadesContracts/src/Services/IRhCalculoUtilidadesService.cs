/*
 * One async Calcular method taking employee, year, a double totalUtilidad and company, returning
 * RhResultadoCalculoDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoUtilidadesService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, double totalUtilidad, int codempresa);
}
