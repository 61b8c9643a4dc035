/*
 * Declares asynchronous operations on pedido records keyed by a pedido number and a company
 * number. Reads include a criterion list, a paged list with requested page and page size, a
 * position lookup and a check on whether a cotizacion number is related. Beyond add, modify and
 * delete, a pedido can be cancelled or processed. A further call builds one from an input DTO and
 * returns a result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPedidoService
{
    Task<PedidoDto> Top1(int codpedido, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<PedidoCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
    Task<PedidoPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
    Task<bool> ExisteReg(int codpedido, int codempresa);
    Task Agregar(PedidoDto input);
    Task<int> ObtenerNumero(int codempresa);
    Task<PedidoPosicionDto> ObtenerPosicion(int codpedido, int codempresa, int registrospagina);
    Task Modificar(PedidoDto input);
    Task Eliminar(int codpedido, int codempresa);
    Task AnularPedido(int codpedido, int codempresa);
    Task ProcesarPedido(int codpedido, int codempresa);
    Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa);
    Task<PedidoAtomicoResultDto> AgregarPedidoAtomica(PedidoAtomicoInputDto input);
    Task<PedidoPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(PedidoPaginadoBusquedaInputDto input);
}
