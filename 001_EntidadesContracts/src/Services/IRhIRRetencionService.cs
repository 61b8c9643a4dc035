/*
 * Simulates IR through dedicated input and result DTOs, and reads and saves an annual
 * RhIRDeclaracionAnualDto per company, employee and year.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhIRRetencionService
{
    Task<RhIRSimulacionResultDto> SimularAsync(RhIRSimulacionInputDto input);
    Task<RhIRDeclaracionAnualDto> ObtenerDeclaracionAsync(int codempresa, string codempleado, int anio);
    /// <summary>
    /// Returns an RhIRDeclaracionAnualDto rather than nothing, so callers get a declaration back
    /// after saving.
    /// </summary>
    Task<RhIRDeclaracionAnualDto> GuardarDeclaracionAsync(RhIRDeclaracionAnualDto input);
}
