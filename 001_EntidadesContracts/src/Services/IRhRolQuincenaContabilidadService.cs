using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

/// <summary>
/// Emulación del método Clarion TRolMensual#.ContabilizadRol.
/// Descarga mensual de la quincena Q1 a la contabilidad: crea pContabCabecera +
/// ld_DetalleContable* por cada totalempleado de rhRolQuincena.
/// </summary>
public interface IRhRolQuincenaContabilidadService
{
    /// <summary>
    /// Lista de Q1 MENSUALES del ejercicio, con flag YaMensualContabilizado.
    /// Replica VISTA_PeriodosMensuales del Clarion.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerPeriodosAsync(int codempresa, int anio);

    /// <summary>
    /// Descarga mensual (G3) de un Q1 a la contabilidad. Emite pContabCabecera.
    /// Equivalente a ContabilizadRol del Clarion pero dirigido al motor nuevo.
    /// </summary>
    Task<List<GalvefenTablaDto>> ContabilizarQ1Async(int codRolQuincena, int ejercicio, string usuario);

    /// <summary>
    /// Descarga mensual (G3) de un mes calendario completando las quincenas pendientes
    /// automáticamente. Nunca se cierra un mes incompleto.
    ///
    /// Algoritmo:
    ///   1. Lista los Q1 (Q1+Q2) del mes/año
    ///   2. Si existen Q2 sin Q1 → los completa automáticamente:
    ///        Para cada Q2 sin Q1:
    ///          a. Verifica que FechaCorte ya pasó (Q1 se puede crear)
    ///          b. GenerarQuincenaV2Async (crea Q1), GuardarQuincenaV2Async
    ///          c. PagarQuincenaAsync con forma="EFE"
    ///   3. Descarga mensual de todos los Q1 del mes via IRhRolQuincenaService.ContabilizarMensualQuincenaAsync
    /// </summary>
    Task<List<GalvefenTablaDto>> CerrarMesV2Async(int codempresa, int mes, int anio, string usuario);

    Task<List<GalvefenTablaDto>> RevertirCierreV2Async(int codempresa, int mes, int anio, string usuario);

    /// <summary>
    /// Reversa la contabilización mensual de un Q1: revierte el diario
    /// mediante pRevertirDiario y marca mensualContabilizado=0 en rhRolQuincena.
    /// Permite re-contabilizar con datos actualizados sin eliminar el rol.
    /// </summary>
    Task<List<GalvefenTablaDto>> RevertirQ1Async(int codRolQuincena, string usuario);
}
