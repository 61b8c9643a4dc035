/*
 * Declares one async call, GuardarComandaAtomica, that maps an input DTO to a result DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IComandaAtomicoService
{
    Task<ComandaAtomicoResultDto> GuardarComandaAtomica(ComandaAtomicoInputDto input);
}
