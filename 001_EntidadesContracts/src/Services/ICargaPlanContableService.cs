/*
 * Declares async operations that return GalvefenTablaDto tables of items to parametrize, count
 * rows, upsert an account for each item kind and load a plan. Each lookup and count takes only a
 * codempresa. Each Upsert, Ensure, enrich and load call takes its own input DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICargaPlanContableService
{
    Task<GalvefenTablaDto> CuentasHojaParaLookup(int codempresa);
    Task<GalvefenTablaDto> BancosParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> CajasParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> DocumentosParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> ImpuestosParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> TipoAjusteParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> ConceptosRetencionParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> TipoArticuloParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> CuentasGeneralesParaParametrizar(int codempresa);
    Task<GalvefenTablaDto> ResumenParametrizacion(int codempresa);
    /// <summary>
    /// ContarTipoPatVacios returns an int count, and RepararTipoPatVacios returns a
    /// CargaPlanReparacionDto, both for a codempresa.
    /// </summary>
    Task<int> ContarTipoPatVacios(int codempresa);
    Task<int> ContarMovimientosContables(int codempresa);
    Task UpsertBancoCuenta(CargaPlanUpsertBancoCuentaInputDto input);
    Task UpsertCajaCuenta(CargaPlanUpsertCajaCuentaInputDto input);
    Task UpsertDocumentoCuenta(CargaPlanUpsertDocumentoCuentaInputDto input);
    Task UpsertImpuestoCuenta(CargaPlanUpsertImpuestoCuentaInputDto input);
    Task UpsertTipoAjusteCuenta(CargaPlanUpsertTipoAjusteCuentaInputDto input);
    Task UpsertConceptoRetencionCuenta(CargaPlanUpsertConceptoRetencionCuentaInputDto input);
    Task UpsertTipoArticuloCuenta(CargaPlanUpsertTipoArticuloCuentaInputDto input);
    Task EnsureCuentasGenerales(CargaPlanEnsureCuentasGeneralesInputDto input);
    Task<CargaPlanReparacionDto> RepararTipoPatVacios(int codempresa);
    Task<CargaPlanEnriquecerResultDto> EnriquecerConInferencia(CargaPlanEnriquecerInputDto input);
    /// <summary>
    /// CargarPlan and CargarPlanEnriquecido share the same input and result types, so a caller can
    /// switch between them without changing the object it builds.
    /// </summary>
    Task<CargaPlanResultadoDto> CargarPlan(CargaPlanContableAtomicoInputDto input);
    Task<CargaPlanResultadoDto> CargarPlanEnriquecido(CargaPlanContableAtomicoInputDto input);
}
