/*
 * Declares async operations on conciliacion records keyed by an int codconciliacion and
 * codempresa. These include reads, reports by cuenta and month, an atomic save, PDF evidence and
 * state changes. It also declares date and cuenta corrections on movimientos, cobros, pagos,
 * depositos, documcp and comprobantes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IConciliacionBancariaService
{
    Task<ConciliacionBancariaDto> Top1(int codconciliacion, int codempresa);
    Task<bool> ExisteReg(int codconciliacion, int codempresa);
    Task<int> CantReg(int codempresa);
    /// <summary>
    /// These two take codempresa first, then codcuenta, mes and anio, with month and year passed as
    /// separate ints.
    /// </summary>
    Task<ConciliacionBancariaReporteFechasResultDto> ReporteConciliacionFechas(int codempresa, string codcuenta, int mes, int anio);
    Task<ConciliacionBancariaTablasResultDto> ObtenerHuerfanosConciliacion(int codempresa, string codcuenta, int mes, int anio);
    Task<ConcSimpleResultDto> VincularAsientoAMovimiento(ConciliacionBancariaVincularInputDto input);
    Task<ConcSimpleResultDto> AnularAsiento(ConciliacionBancariaAnularInputDto input);
    Task<ConciliacionGuardarResultDto> GuardarConciliacionAtomicoAsync(ConciliacionGuardarInputDto input);
    Task<ConciliacionEstadoResultDto> RegistrarEvidenciaPdfAsync(ConciliacionEvidenciaPdfInputDto input);
    Task<ConciliacionEvidenciaPdfDto> ObtenerEvidenciaPdfVigenteAsync(int codempresa, int codconciliacion);
    Task<ConciliacionEstadoResultDto> CambiarEstadoAsync(ConciliacionEstadoInputDto input);
    Task<ConcSimpleResultDto> CorregirFechasFilaAtomicoAsync(ConcFechasFilaInputDto input);
    Task<string> ObtenerCuentaActivo(string codcuenta, int codempresa);
    /// <summary>
    /// Each single-record date correction takes the new date as a DateTime together with the record
    /// key. Only CorregirFechaMovimientoCaja returns a value, an int, and it addresses its row by
    /// origen and nroorigen instead of a code.
    /// </summary>
    Task CorregirFechaMovimientoBanco(int codmovimiento, DateTime fecha, int codempresa);
    Task<int> CorregirFechaMovimientoCaja(string origen, int nroorigen, DateTime fecha, int codempresa);
    Task CorregirFechaCobro(int codcobro, DateTime fecha, int codempresa);
    Task CorregirFechaPago(int codpago, DateTime fecha, int codempresa);
    /// <summary>
    /// The key parameter here is named codpago, the same name CorregirFechaPago uses.
    /// </summary>
    Task CorregirFechaDeposito(int codpago, DateTime fecha, int codempresa);
    Task CorregirFechaDocumcp(int numero, DateTime fecha, int codempresa);
    Task CorregirFechaComprobante(ConciliacionBancariaCorregirFechaComprobanteInputDto input);
    Task CorregirCuentaComprobante(ConciliacionBancariaCorregirCuentaComprobanteInputDto input);
    Task<List<ConciliacionBancariaListaDto>> ObtenerTodos(int codempresa);
    /// <summary>
    /// The account argument is named codctabco here, while other members call it codcuenta.
    /// </summary>
    Task<List<ConciliacionBancariaListaDto>> ObtenerTodosCta(int codempresa, string codctabco);
    Task Agregar(ConciliacionBancariaDto input);
    Task Modificar(ConciliacionBancariaDto input);
    Task Eliminar(int codconciliacion, int codempresa);
}
