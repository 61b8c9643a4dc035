/*
 * Asynchronous contract over lines of an entrega, keyed by entrega code and company, with lookup,
 * count, two list shapes, add and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleEntregaService
{
    Task<DetalleEntregaDto?> Top1(int registro, int codentrega, int codempresa);
    Task<int> CantReg(int codentrega, int codempresa);
    Task<List<DetalleEntregaListaDto>> ObtenerTodos(int codentrega, int codempresa);
    Task<List<DetalleEntregaBuscarDto>> ObtenerTodosParaBuscar(int codentrega, int codempresa);
    Task Agregar(DetalleEntregaDto input);
    /// <summary>
    /// No line number, so it can only target by entrega code and company.
    /// </summary>
    Task Eliminar(int codentrega, int codempresa);
}
