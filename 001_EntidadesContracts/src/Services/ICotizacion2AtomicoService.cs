/*
 * Declares one asynchronous call that takes a Cotizacion2AtomicoInputDto and returns a result DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICotizacion2AtomicoService
{
    Task<Cotizacion2AtomicoResultDto> GuardarAtomica(Cotizacion2AtomicoInputDto input);
}
