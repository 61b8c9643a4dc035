/*
 * Declares two asynchronous queries. Each takes its own input DTO and returns a list of
 * CombosTablaDto rows.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICombosService
    {
        Task<List<CombosTablaDto>> FrmCompra(FrmCompraCombosInputDto input);
        Task<List<CombosTablaDto>> CargaCompra(CargaCompraInputDto input);
    }
}
