/*
 * Asynchronous contract over order lines. It has listings, two add variants with their own input
 * DTOs, and delete by order and company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleOrden2Service
{
    Task<List<DetalleOrden2ListaDto>> ObtenerTodos(int codorden, int codempresa);
    /// <summary>
    /// Keyed by codcompra rather than the order code.
    /// </summary>
    Task<List<DetalleOrden2AuxDto>> ObtenerTodos_Aux(int codcompra, int codempresa);
    Task<List<DetalleOrden2BuscarDto>> ObtenerTodosParaBuscar(int codorden, int codempresa);
    Task AgregarAux(DetalleOrden2AgregarAuxInputDto input);
    Task AgregarM(DetalleOrden2AgregarMInputDto input);
    Task Eliminar(int codorden, int codempresa);
}
