/*
 * Async contract for TabuladorRimunDto keyed only by codtabulador, with no company parameter. It
 * offers fetch, count, grid list, existence, add, modify, delete and search through an input DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITabuladorRimunService
{
    Task<TabuladorRimunDto> Top1(string codtabulador);
    Task<int> CantReg();
    Task<List<TabuladorRimunGridDto>> ObtenerTodos();
    Task<bool> ExisteReg(string codtabulador);
    Task Agregar(TabuladorRimunDto input);
    Task Modificar(TabuladorRimunDto input);
    Task Eliminar(string codtabulador);
    Task<List<TabuladorRimunGridDto>> Buscar(TabuladorRimunBuscarInputDto input);
}
