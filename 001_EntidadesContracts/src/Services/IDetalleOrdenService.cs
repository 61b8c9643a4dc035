/*
 * Asynchronous contract over order lines, with listings, three add variants and delete by order
 * and company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleOrdenService
{
    Task<List<DetalleOrdenListaDto>> ObtenerTodos(int codorden, int codempresa);
    /// <summary>
    /// Keyed by codcompra rather than the order code.
    /// </summary>
    Task<List<DetalleOrdenAuxDto>> ObtenerTodos_Aux(int codcompra, int codempresa);
    Task<List<DetalleOrdenBuscarDto>> ObtenerTodosParaBuscar(int codorden, int codempresa);
    Task Agregar(DetalleOrdenDto input);
    Task AgregarAux(DetalleOrdenAgregarAuxInputDto input);
    /// <summary>
    /// Each add variant takes a different input type.
    /// </summary>
    Task AgregarM(DetalleOrdenAgregarMInputDto input);
    Task Eliminar(int codorden, int codempresa);
}
