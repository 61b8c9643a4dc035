/*
 * Declares asynchronous dashboard queries that each return a DashBoardTablaDto, except
 * CarVsCob_FechaMin. Date-ranged members take fecha1 and fecha2 before the company code.
 * DashContable, the CXC_ and CXP_ aging, client and supplier members, and CarVsCob_Sucursales take
 * the company code alone. The three CarVsCob table queries each take one shared input DTO.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDashBoardService
{
    Task<DashBoardTablaDto> DashContable(int codempresa);
    Task<DashBoardTablaDto> KPI_ContabilidadDashboard(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> CXC_GRID(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> CXP_GRID(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> CXC_AGING(int codempresa);
    Task<DashBoardTablaDto> CXP_AGING(int codempresa);
    Task<DashBoardTablaDto> CXC_Clientes(int codempresa);
    Task<DashBoardTablaDto> CXP_Proveedores(int codempresa);
    Task<DashBoardTablaDto> BANCOS_MOV(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> BANCOS_SALDOS(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> CAJA_MOV(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> CAJA_ARQUEO(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> EmpleadoResumen(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> EmpleadoMenos8H(DateTime fecha1, DateTime fecha2, int codempresa);
    Task<DashBoardTablaDto> CarVsCob_Sucursales(int codempresa);
    /// <summary>
    /// Returns a nullable DateTime, so callers must check for null before reading the date.
    /// </summary>
    Task<DateTime?> CarVsCob_FechaMin(int codempresa);
    /// <summary>
    /// CarVsCob_AR, CarVsCob_Cobros and CarVsCob_Efectivo all take the same
    /// DashBoardCarVsCobInputDto, so one input object can feed all three.
    /// </summary>
    Task<DashBoardTablaDto> CarVsCob_AR(DashBoardCarVsCobInputDto input);
    Task<DashBoardTablaDto> CarVsCob_Cobros(DashBoardCarVsCobInputDto input);
    Task<DashBoardTablaDto> CarVsCob_Efectivo(DashBoardCarVsCobInputDto input);
}
