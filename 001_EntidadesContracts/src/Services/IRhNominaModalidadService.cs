/*
 * Async contract for nómina modalidad covering configuration, evaluation of a change to
 * modalidadDestino from a cut-off year and month, and cierre state per month. Three commands take
 * input DTOs. Every result type is declared nullable.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhNominaModalidadService
{
    Task<RhNominaConfiguracionDto?> ObtenerConfiguracionAsync(int codempresa);
    Task<RhNominaEvaluacionCambioDto?> EvaluarCambioAsync(int codempresa, string modalidadDestino, int anioCorte, int mesCorte);
    Task<RhNominaCierreEstadoDto?> ObtenerCierreEstadoAsync(int codempresa, int anio, int mes);
    Task<RhNominaCambiarModalidadResultDto?> CambiarModalidadAsync(RhNominaCambiarModalidadInputDto input);
    Task<RhNominaResolverBootstrapResultDto?> ResolverBootstrapAsync(RhNominaResolverBootstrapInputDto input);
    Task<RhNominaCerrarMesTotalResultDto?> CerrarMesTotalAsync(RhNominaCerrarMesTotalInputDto input);
}
