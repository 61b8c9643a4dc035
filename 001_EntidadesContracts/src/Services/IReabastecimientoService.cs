/*
 * Declares one asynchronous operation that turns a ReabastecimientoConsultaDto query into a
 * ReabastecimientoResultadoDto.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IReabastecimientoService
{
    /// <summary>Calcula las sugerencias de reabastecimiento.</summary>
    Task<ReabastecimientoResultadoDto> ObtenerSugerenciasAsync(ReabastecimientoConsultaDto consulta);
}
