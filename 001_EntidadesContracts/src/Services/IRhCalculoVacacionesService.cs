/*
 * One async Calcular method taking employee, a fechaCorte DateTime, an int diasATomar and company,
 * returning RhResultadoCalculoDto.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCalculoVacacionesService
{
    Task<RhResultadoCalculoDto> Calcular(string codempleado, DateTime fechaCorte, int diasATomar, int codempresa);
}
