/*
 * Declares the asynchronous contract for listing accounting anomalies in a date range and for
 * managing their parameters and review marks per company.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAnomaliaContableService
{
    /// <summary>
    /// Listar is the only member with a CancellationToken, and it defaults when omitted. Tipos is a
    /// nullable string filter.
    /// </summary>
    Task<AnomaliaContableListaDto> Listar(int codempresa, DateTime desde, DateTime hasta, string? tipos, bool incluirRevisadas, CancellationToken ct = default);
    Task<List<AnomaliaContableParametroDto>> ObtenerParametros(int codempresa);
    Task<int> GuardarParametros(AnomaliaContableParametrosGuardarInputDto input);
    Task<int> MarcarRevision(AnomaliaContableRevisionInputDto input);
    Task<int> DeshacerRevision(AnomaliaContableRevisionDeshacerInputDto input);
}
