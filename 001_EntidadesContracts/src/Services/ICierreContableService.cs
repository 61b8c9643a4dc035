/*
 * Declares close operations. The depreciation calculation and posting calls return
 * ActivoFijoOperacionResultDto, and the document posting calls return a string.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICierreContableService
{
    Task<ActivoFijoOperacionResultDto> CalculoDepreciacion(CierreContableCalculoDepreciacionInputDto input);
    Task<ActivoFijoOperacionResultDto> ContabilizarDepreciacion(CierreContableContabilizarDepreciacionInputDto input);
    /// <summary>
    /// These two take nroorigen as a long together with codempresa directly, while the other
    /// posting calls take input DTOs.
    /// </summary>
    Task<string> ContabilizarDocumentosIndividual_RegistroArqueo(long nroorigen, int codempresa);
    Task<string> ContabilizarDocumentosIndividual_Revision_Arqueo(long nroorigen, int codempresa);
    Task<string> ContabilizarDocumentosIndividual(CierreContableContabilizarDocumentosInputDto input);
    Task<string> ContabilizarCobroCxc(CierreContableContabilizarDocumentosInputDto input);
    Task<string> ContabilizarDocumentosNC_Reverso(CierreContableContabilizarNCReversoInputDto input);
}
