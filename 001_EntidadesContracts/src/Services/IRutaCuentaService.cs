/*
 * Contract for route-account setup with no company parameter. Estado reads the current state, and
 * each write returns a RutaCuentaResultDto: parameter, roots, assignment, pending creation,
 * concepts and accounting switch.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRutaCuentaService
    {
        Task<RutaCuentaEstadoDto> Estado();
        Task<RutaCuentaResultDto> GuardarParametro(RutaCuentaParametroGuardarDto input);
        Task<RutaCuentaResultDto> CrearRaices();
        Task<RutaCuentaResultDto> Asignar(RutaCuentaAsignarDto input);
        Task<RutaCuentaResultDto> CrearPendientes();
        Task<RutaCuentaResultDto> GuardarConceptos(RutaCuentaConceptosGuardarDto input);
        Task<RutaCuentaResultDto> CambiarContabilizacion(RutaCuentaContabilizacionDto input);
    }
}
