/*
 * Declares asynchronous operations for a company number: a context read, invoice listing by
 * sucursal, date range and number, and solicitud listing by ambito, sucursal and optional dates.
 * Creating, answering and cancelling solicitudes each take their own input DTO and share one
 * operation result DTO, and saving a supervisor uses that result DTO too. GenerarAtomicoAsync
 * returns its own result type, and a supervisor list is read per company.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencionLoteria3Service
{
    Task<RetencionLoteria3ContextoDto> ContextoAsync(int codempresa);
    Task<List<RetencionLoteria3FacturaDto>> FacturasAsync(int codempresa, string sucursal, DateTime desde, DateTime hasta, string numero);
    /// <summary>
    /// Both dates are nullable here, unlike the invoice query, so callers can leave either bound
    /// unset.
    /// </summary>
    Task<List<RetencionLoteria3SolicitudDto>> SolicitudesAsync(int codempresa, string ambito, string sucursal, DateTime? desde, DateTime? hasta);
    Task<RetencionLoteria3OperacionResultDto> CrearSolicitudAsync(RetencionLoteria3SolicitudCrearInputDto input);
    Task<RetencionLoteria3OperacionResultDto> ResponderAsync(RetencionLoteria3ResponderInputDto input);
    Task<RetencionLoteria3OperacionResultDto> CancelarAsync(RetencionLoteria3CancelarInputDto input);
    Task<RetencionLoteria3AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria3AtomicoInputDto input);
    Task<RetencionLoteria3SupervisoresDto> SupervisoresAsync(int codempresa);
    Task<RetencionLoteria3OperacionResultDto> GuardarSupervisorAsync(RetencionLoteria3SupervisorGuardarInputDto input);
}
