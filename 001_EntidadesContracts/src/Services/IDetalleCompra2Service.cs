/*
 * Declares asynchronous access to DetalleCompra2 rows keyed by codcompra and a company code. It
 * has separate ObtenerTodos and ObtenerTodos_Aux lists and separate AgregarM and AgregarAux input
 * DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCompra2Service
{
    /// <summary>
    /// Returns a nullable DTO, so callers must handle null.
    /// </summary>
    Task<DetalleCompra2Dto?> Top1(int registro, int codcompra, int codempresa);
    Task<List<DetalleCompra2ListaDto>> ObtenerTodos(int codcompra, int codempresa);
    Task<List<DetalleCompra2ListaDto>> ObtenerTodos_Aux(int codcompra, int codempresa);
    Task AgregarAux(DetalleCompra2AgregarAuxInputDto input);
    Task AgregarM(DetalleCompra2AgregarMInputDto input);
    Task Eliminar(int codcompra, int codempresa);
}
