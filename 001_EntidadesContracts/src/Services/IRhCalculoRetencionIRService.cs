/*
 * One async Calcular method taking employee, year, mesActual and company, returning
 * RhResultadoCalculoDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoRetencionIRService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, int mesActual, int codempresa);
}
