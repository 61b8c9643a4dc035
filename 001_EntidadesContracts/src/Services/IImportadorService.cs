/*
 * Declares one asynchronous import operation that turns an input DTO into a result DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IImportadorService
{
    Task<ImportarAjusteAtomicoResultDto> ImportarAjusteAtomico(ImportarAjusteAtomicoInputDto input);
}
