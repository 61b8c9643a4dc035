/*
 * Async contract for RhPagoAuxDto rows identified by employee, month, year, codmovimiento and
 * company. It provides table queries by employee period, movimiento or date range, an existence
 * check, add, update and upsert. Deletes work per row, per movimiento or for the whole company.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhPagoAuxService
{
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerPorEmpleadoPeriodoAsync(string codempleado, int mes, int anio, int codempresa);
    Task<GalvefenTablaDto> ObtenerPorMovimientoAsync(int codmovimiento, int codempresa);
    Task<GalvefenTablaDto> ObtenerPorRangoFechaAsync(DateTime desde, DateTime hasta, int codempresa);
    /// <summary>
    /// Takes the same five values as EliminarAsync, which together identify one row.
    /// </summary>
    Task<bool> ExisteAsync(string codempleado, int mes, int anio, int codmovimiento, int codempresa);
    Task AgregarAsync(RhPagoAuxDto input);
    Task ActualizarAsync(RhPagoAuxDto input);
    Task UpsertAsync(RhPagoAuxDto input);
    Task EliminarAsync(string codempleado, int mes, int anio, int codmovimiento, int codempresa);
    Task EliminarPorMovimientoAsync(int codmovimiento, int codempresa);
    Task EliminarTodosAsync(int codempresa);
}
