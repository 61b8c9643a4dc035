/*
 * Declares the asynchronous contract for listing, repairing and logging descuadres. The Listar*
 * members take a company code and a year and each return a DescuadreContableTablaDto. Listar also
 * takes a familias string and a decimal tolerancia, and ListarAsientoVsDocumento takes tolerancia
 * alone. ObtenerDetalleComprobante is keyed by numerocomprobante instead of year. The Reparar* and
 * Log* members each take one input DTO and return an int.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDescuadreContableService
{
    /// <summary>
    /// tolerancia is a decimal, not a double, and familias is passed as a single string.
    /// </summary>
    Task<DescuadreContableTablaDto> Listar(int codempresa, int anio, string familias, decimal tolerancia);
    Task<DescuadreContableTablaDto> ListarAsientoVsDocumento(int codempresa, int anio, decimal tolerancia);
    Task<DescuadreContableTablaDto> ListarNCSeguroCaja(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarReversos(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarCajaVsBanco(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarCancelPairDEV(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarCajaSaldo(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarSaldoCuentaPeriodo(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarCobroRecaudacion(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarCuentaBanco(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarPlanMonetario(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ListarAlertasContables(int codempresa, int anio);
    Task<DescuadreContableTablaDto> ObtenerDetalleComprobante(int codempresa, int numerocomprobante);
    /// <summary>
    /// Five Reparar* members share names with Listar* queries: NCSeguroCaja, CajaSaldo, CancelPair,
    /// CuentaBanco and PlanMonetario.
    /// </summary>
    Task<int> RepararNCSeguroCaja(RepararNCSeguroCajaInputDto input);
    Task<int> RepararMCBan1AsDev(RepararMCBan1AsDevInputDto input);
    Task<int> RepararCajaSaldo(RepararCajaSaldoInputDto input);
    /// <summary>
    /// Takes RepararCancelPairInputDto, while the related listing is named ListarCancelPairDEV.
    /// </summary>
    Task<int> RepararCancelPairAnularI(RepararCancelPairInputDto input);
    Task<int> RepararCuentaBanco(RepararCuentaBancoInputDto input);
    Task<int> RepararPlanMonetario(RepararPlanMonetarioInputDto input);
    Task<int> LogInsertar(DescuadreContableLogInsertarInputDto input);
    /// <summary>
    /// LogMarcarReparado and LogMarcarIgnorado take the same input DTO.
    /// </summary>
    Task<int> LogMarcarReparado(DescuadreContableLogMarcarInputDto input);
    Task<int> LogMarcarIgnorado(DescuadreContableLogMarcarInputDto input);
}
