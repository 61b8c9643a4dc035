/*
 * Declares three asynchronous journal queries, each scoped by codempresa. The two Consultar
 * queries take the same filter: a date range from desde to hasta, an origin string and a number.
 * ObtenerLineasAsync instead selects lines by voucher number, and its Guid? idEvento lets a caller
 * pass null for the event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDiarioFueraContabilidadService
{
    Task<List<DiarioAnuladoDto>> ConsultarAnuladosAsync(int codempresa, DateTime desde, DateTime hasta, string origen, int numero);
    Task<List<DiarioVersionDto>> ConsultarVersionesAsync(int codempresa, DateTime desde, DateTime hasta, string origen, int numero);
    Task<List<DiarioLineaDto>> ObtenerLineasAsync(int codempresa, int numerocomprobante, Guid? idEvento);
}
