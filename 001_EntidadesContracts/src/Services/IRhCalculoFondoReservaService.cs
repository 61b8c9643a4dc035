/*
 * One async Calcular method taking employee, year, month, a modo string and company, returning
 * RhResultadoCalculoDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoFondoReservaService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, int mes, string modo, int codempresa);
}
