/*
 * Declares one asynchronous operation that takes a batch of errors to log and returns a batch
 * result DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDiagnosticoService
{
    Task<LogErrorBatchResultDto> LogErrorsAsync(LogErrorBatchInputDto input);
}
