/*
 * Declares async plan operations for payables. The earlier members return no value or a
 * GalvefenTablaDto. The V3 members that save a batch, modify pending items and synchronize a
 * payment all return PlanCxPResultadoV3Dto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPlanCxPService
    {
        Task Agregar(PlanCxPDto input);
        Task<GalvefenTablaDto> ObtenerTodosGrupo(int codempresa, string codproveedor);
        Task PagoPlanificado(PlanCxPPagoPlanificadoInputDto input);
        /// <summary>
        /// Takes the company code before the payment code and returns no value.
        /// </summary>
        Task PagoPlanificadoEdit(int codempresa, int codpago);
        Task Anular(PlanCxPAnularInputDto input);
        Task<PlanCxPAtomicoResultDto> AgregarPlanCxPAtomicoAsync(PlanCxPAtomicoInputDto input);
        Task<PlanCxPResultadoV3Dto> GuardarLoteV3Async(PlanCxPGuardarLoteV3InputDto input);
        /// <summary>
        /// Keys the edit lookup by type string, purchase code and company code, the same keys the
        /// detail service's Top1 uses alongside a quota number.
        /// </summary>
        Task<PlanCxPEdicionV3Dto> ObtenerEdicionV3Async(string tipo, int codcompra, int codempresa);
        Task<PlanCxPResultadoV3Dto> ModificarPendientesV3Async(PlanCxPModificarPendientesV3InputDto input);
        Task<PlanCxPResultadoV3Dto> SincronizarPagoV3Async(PlanCxPSincronizarPagoV3InputDto input);
    }
}
