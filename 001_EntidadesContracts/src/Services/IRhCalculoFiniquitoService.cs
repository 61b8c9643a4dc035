/*
 * One async Calcular method taking employee, a fechaSalida DateTime, motivo, region and company,
 * returning RhResultadoCalculoDto.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoFiniquitoService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, DateTime fechaSalida, string motivo, string region, int codempresa);
}
