/*
 * Declares one asynchronous paginated query over comprobantes, taking an input DTO and returning a
 * paginated result DTO.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IComprobantePaginadoService
    {
        Task<ComprobantePaginadoResultDto> ObtenerPaginadoAsync(ComprobantePaginadoInputDto input);
    }
}
