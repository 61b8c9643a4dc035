/*
 * Asynchronous contract over order request lines, keyed by pedido code and company, with lookup,
 * count, two list shapes and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetallePedidoService
{
    /// <summary>
    /// Null result means no matching line.
    /// </summary>
    Task<DetallePedidoDto?> Top1(int registro, int codpedido, int codempresa);
    Task<int> CantReg(int codpedido, int codempresa);
    Task<List<DetallePedidoListaDto>> ObtenerTodos(int codpedido, int codempresa);
    Task<List<DetallePedidoBuscarDto>> ObtenerTodosParaBuscar(int codpedido, int codempresa);
    /// <summary>
    /// The pedido code is a string here and an int elsewhere.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codpedido, int codempresa);
    Task Agregar(DetallePedidoDto input);
    Task Modificar(DetallePedidoDto input);
    Task Eliminar(int codpedido, int codempresa);
}
