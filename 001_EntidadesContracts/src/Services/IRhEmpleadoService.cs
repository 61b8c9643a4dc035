/*
 * Async contract for RhEmpleadoDto records per company. It covers lookups by employee code or ci,
 * GalvefenTablaDto listings and combo sources, rol generation for a month and year, and create and
 * update through RhEmpleadoAgregarInputDto. It also covers bulk load from Excel and reloj link and
 * unlink calls. Most single lookups and table results are declared nullable, so callers must
 * handle null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhEmpleadoService
{
    Task<RhEmpleadoDto?> Top1ByCodempleadoAsync(string codempleado, int codempresa);
    Task<RhEmpleadoDto?> Top1ByCiAsync(string ci, int codempresa);
    Task<bool> ExisteRegAsync(string codempleado, int codempresa);
    Task<GalvefenTablaDto?> ObtenerTodosAsync(int codempresa);
    Task<List<RhEmpleadoSyncRelojDto>> ObtenerParaSyncRelojAsync(int codempresa);
    Task<GalvefenTablaDto?> ObtenerEmpleadosAsync(int codempresa);
    /// <summary>
    /// Takes month, year, company, whereas GeneraRolAsync takes company, month, year; mixing them
    /// up still compiles because all three are ints.
    /// </summary>
    Task<GalvefenTablaDto?> ObtenerEmpleadosPagadosAsync(int mes, int anio, int codempresa);
    Task<GalvefenTablaDto?> ObtenerEmpleadosMovimientosAsync(int codempresa);
    Task<GalvefenTablaDto?> GeneraRolAsync(int codempresa, int mes, int anio);
    /// <summary>
    /// Same company, month and year as GeneraRolAsync, plus a fechaDesdeHoras to fechaCorteHoras
    /// window of DateTime values.
    /// </summary>
    Task<GalvefenTablaDto?> GeneraRolConCorteAsync(int codempresa, int mes, int anio, DateTime fechaDesdeHoras, DateTime fechaCorteHoras);
    /// <summary>
    /// Takes the same inputs as GeneraRolConCorteAsync but returns an RhRolPropuestaDto instead of
    /// a table.
    /// </summary>
    Task<RhRolPropuestaDto?> GeneraRolPropuestaAsync(int codempresa, int mes, int anio, DateTime fechaDesdeHoras, DateTime fechaCorteHoras);
    Task<GalvefenTablaDto?> CboObtenerEmpleadosAsync(int codempresa);
    Task<GalvefenTablaDto?> CboObtenerEmpleadosActivosAsync(int codempresa);
    /// <summary>
    /// Returns the last number as a string, not an int.
    /// </summary>
    Task<string> ObtenerUltnumAsync(int codempresa);
    Task AgregarAsync(RhEmpleadoAgregarInputDto input);
    Task ModificarAsync(RhEmpleadoAgregarInputDto input);
    Task ModificarRUtaAsync(RhEmpleadoModificarRutaInputDto input);
    Task<RhEmpleadoIessDto?> ObtenerIessAsync(string codempleado, int codempresa);
    Task<RhEmpleadoAgregarDesdeExcelResultDto> AgregarDesdeExcelAsync(RhEmpleadoAgregarDesdeExcelInputDto input);
    Task<List<RhEmpleadoParaVincularRelojDto>> ObtenerParaVincularRelojAsync(int codempresa);
    Task VincularRelojAsync(RhEmpleadoVincularRelojInputDto input);
    Task DesvincularRelojAsync(RhEmpleadoDesvincularRelojInputDto input);
}
