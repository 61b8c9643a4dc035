/*
 * Declares a read of the price items of one purchase in one company, and an update that takes an
 * input DTO and returns a result DTO.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompraPreciosService
    {
        Task<List<CompraPreciosItemDto>> ObtenerAsync(int codcompra, int codempresa);
        Task<CompraPreciosActualizarResultDto> ActualizarAsync(CompraPreciosActualizarInputDto input);
    }
}
