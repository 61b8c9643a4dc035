/*
 * Declares async production-plan operations. Saving a plan returns a PphAtomicoResultDto, as do
 * Aprobar, Cerrar and GenerarOrdenes, each keyed by company and plan id. The read and report
 * members return row DTOs, mostly as lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPlanProduccionHibService
    {
        Task<PphAtomicoResultDto> GuardarPlanAtomico(PphAtomicoInputDto input);
        Task<PphAtomicoResultDto> Aprobar   (int codempresa, int planid);
        Task<PphAtomicoResultDto> Cerrar    (int codempresa, int planid);
        Task<PphAtomicoResultDto> GenerarOrdenes (int codempresa, int planid);
        Task<List<PphFilaDto>>  ObtenerTodos    (int codempresa);
        /// <summary>
        /// Returns one row DTO rather than a list, for a single plan id.
        /// </summary>
        Task<PphFilaDto>        ObtenerPorCodigo(int codempresa, int planid);
        Task<List<PphDetalleDto>> ObtenerDetalle(int codempresa, int planid);
        Task<List<PphMrpDto>>        RptMrp          (int codempresa, int planid);
        Task<List<PphModDto>>        RptCargaMod     (int codempresa, int planid);
        Task<List<PphPresupuestoDto>> RptPresupuesto (int codempresa, int planid);
        Task<List<PphPlanVsRealDto>> RptPlanVsReal   (int codempresa, int planid);
        Task<List<PphProdRealVsPresupDto>> RptProduccionRealVsPresup(int codempresa, int planid);
        /// <summary>
        /// Unlike the other reports, this one is keyed by a year and a monthly hours figure rather
        /// than a plan id.
        /// </summary>
        Task<List<PphCapacidadDto>>  RptCapacidad    (int codempresa, int anio, int horasDispMes);
    }
}
