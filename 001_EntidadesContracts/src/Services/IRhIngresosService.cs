/*
 * Async contract for RhIngresos conceptos per company. It offers a number lookup, concept and
 * per-employee tables, an existence check, plain and atomic add, and Anular and Activar, which
 * share one input DTO. It also seeds concepts and returns double sums by concept or gravable.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhIngresosService
{
    Task<int> ObtenerNumero(RhIngresosEmpresaInputDto input);
    Task<RhIngresosTablaDto> ObtenerConceptos(RhIngresosEmpresaInputDto input);
    Task<RhIngresosTablaDto> ObtenerPorEmpleado(RhIngresosPorEmpleadoInputDto input);
    Task<bool> ExisteConcepto(RhIngresosExisteConceptoInputDto input);
    Task Agregar(RhIngresosDto input);
    Task<RhIngresosGuardarAtomicoResultDto> GuardarAtomico(RhIngresosDto input);
    Task<RhIngresosOperacionResultDto> Anular(RhIngresosAnularInputDto input);
    Task<RhIngresosOperacionResultDto> Activar(RhIngresosAnularInputDto input);
    Task<RhIngresosOperacionResultDto> SembrarConceptos(RhIngresosEmpresaInputDto input);
    Task<double> SumaConcepto(RhIngresosSumaConceptoInputDto input);
    Task<double> SumaGravable(RhIngresosSumaGravableInputDto input);
}
