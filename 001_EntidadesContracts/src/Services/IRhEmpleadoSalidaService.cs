/*
 * Async contract around employee salidas and their finiquitos. Each write operation takes a
 * dedicated input DTO and returns RhEmpleadoSalidaOperacionResultDto. Queries return
 * RhEmpleadoSalidaTablaDto or typed lists of sustento, pago and línea DTOs. Calculating a
 * finiquito returns a table, and a separate GuardarFiniquito stores it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhEmpleadoSalidaService
{
    Task<RhEmpleadoSalidaOperacionResultDto> Registrar(RegistrarSalidaInputDto input);
    Task<RhEmpleadoSalidaOperacionResultDto> Anular(AnularSalidaInputDto input);
    Task<RhEmpleadoSalidaTablaDto> Historial(SalidaPorEmpleadoInputDto input);
    Task<RhEmpleadoSalidaTablaDto> CalcularFiniquito(CalcularFiniquitoInputDto input);
    Task<RhEmpleadoSalidaOperacionResultDto> GuardarFiniquito(GuardarFiniquitoInputDto input);
    Task<RhEmpleadoSalidaTablaDto> FiniquitosPorEmpleado(SalidaPorEmpleadoInputDto input);
    Task<RhEmpleadoSalidaTablaDto> VerificarCuentas(VerificarCuentasFiniquitoInputDto input);
    Task<RhEmpleadoSalidaOperacionResultDto> Contabilizar(ContabilizarFiniquitoInputDto input);
    Task<RhEmpleadoSalidaOperacionResultDto> AnularContabilizacion(AnularContabilizacionInputDto input);
    Task<List<RhFiniquitoSustentoDto>> Sustento(FiniquitoSustentoInputDto input);
    /// <summary>
    /// Unlike the other members, takes a plain company and finiquito id instead of an input DTO,
    /// and returns raw bytes rather than a DTO.
    /// </summary>
    Task<byte[]> HojaPdf(int codempresa, int idfiniquito);
    Task<RhEmpleadoSalidaOperacionResultDto> ContabilizarSinPago(ContabilizarSinPagoFiniquitoInputDto input);
    Task<RhEmpleadoSalidaOperacionResultDto> RegistrarPago(RegistrarPagoFiniquitoInputDto input);
    Task<RhEmpleadoSalidaOperacionResultDto> AnularPago(AnularPagoFiniquitoInputDto input);
    Task<List<RhFiniquitoPagoDto>> Pagos(FiniquitoIdInputDto input);
    Task<List<RhFiniquitoLineaDto>> Alertas(FiniquitoIdInputDto input);
}
