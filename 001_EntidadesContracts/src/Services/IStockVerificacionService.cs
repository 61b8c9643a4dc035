/*
 * One async Verificar method taking StockVerificacionInputDto and returning a list of
 * StockVerificacionResultDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IStockVerificacionService
{
    Task<List<StockVerificacionResultDto>> Verificar(StockVerificacionInputDto input);
}
