/*
 * Declares async maintenance of pools, drivers, adjustment destinations, periods and plan
 * versions, plus plan approval, settlement and payroll import. Save methods return an int, or a
 * long for plan drafts. That long plan version id is what AprobarPlan and ObtenerConciliacion
 * take.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IPoolCifService
    {
        // Pools
        Task<int> GuardarPool(PcifPoolDto dto);
        Task<List<PcifPoolDto>> ObtenerPools(int codempresa);
        /// <summary>
        /// Takes a pool id alongside the company code and returns a list of pool DTOs for it.
        /// </summary>
        Task<List<PcifPoolDto>> ObtenerVersionesPool(int codempresa, int poolid);

        // Drivers
        Task<int> GuardarDriver(PcifDriverDto dto);
        Task<List<PcifDriverDto>> ObtenerDrivers(int codempresa);

        // Destinos de ajuste
        Task<int> GuardarDestinosAjuste(int codempresa, List<PcifDestinoAjusteDto> destinos);
        Task<List<PcifDestinoAjusteDto>> ObtenerDestinosAjuste(int codempresa);

        // Periodos
        Task<int> GuardarPeriodo(PcifPeriodoDto dto);
        Task<List<PcifPeriodoDto>> ObtenerPeriodos(int codempresa, int anio, int mes);

        // Planes
        Task<long> GuardarPlanBorrador(PcifPlanInputDto dto);
        Task<List<PcifPlanDto>> ObtenerPlanes(int codempresa, int anio, int mes);
        Task<bool> AprobarPlan(int codempresa, long planversionid, string usuario);
        Task<List<PcifPlanDetalleDto>> ObtenerConciliacion(int codempresa, long planversionid);

        // Liquidacion
        Task<PcifLiquidacionDto> LiquidarPlan(int codempresa, int anio, int mes, string usuario);

        // Nomina real (referencia, no CIF)
        Task<PcifNominaPeriodoDto> ImportarNomina(int codempresa, int anio, int mes, string usuario);
        Task<List<PcifNominaConciliacionDto>> ObtenerConciliacionNomina(int codempresa, int anio, int mes);
    }
}
