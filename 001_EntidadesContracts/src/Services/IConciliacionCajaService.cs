/*
 * Declares async queries over caja data for a codempresa and codcaja, over a date range or a
 * single day, plus a date correction and a movement lookup by codmovimiento.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IConciliacionCajaService
{
    Task<List<ConciliacionCajaCajaCboDto>> CajasActivas(int codempresa);
    Task<ConciliacionCajaTablaDto> ResumenDiario(int codempresa, string codcaja, DateTime desde, DateTime hasta);
    Task<ConciliacionCajaDetalleDiaDto> DetalleDia(int codempresa, string codcaja, DateTime fecha);
    Task<ConciliacionCajaTablaDto> Huerfanos(int codempresa, string codcaja, DateTime desde, DateTime hasta);
    Task<ConciliacionCajaMovimientoResumenDto> ObtenerMovimientoResumen(int codempresa, int codmovimiento);
    /// <summary>
    /// Takes two bool flags, sincronizar and aplicar, and returns a ConciliacionCajaTablaDto rather
    /// than only a Task.
    /// </summary>
    Task<ConciliacionCajaTablaDto> CorregirFecha(int codempresa, int codmovimiento, DateTime fechaNueva, bool sincronizar, bool aplicar);
}
