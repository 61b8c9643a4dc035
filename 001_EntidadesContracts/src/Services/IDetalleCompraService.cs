/*
 * Declares asynchronous access to DetalleCompra rows keyed by codcompra and a company code. Top1
 * returns a nullable DTO, and every list variant returns DetalleCompraTablaDto.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCompraService
{
    Task<DetalleCompraDto?> Top1(int registro, int codcompra, int codempresa);
    Task<int> CantReg(int codcompra, int codempresa);
    Task<DetalleCompraTablaDto> ObtenerTodos(int codcompra, int codempresa);
    Task<DetalleCompraTablaDto> ObtenerTodosAux(int codcompra, int codempresa);
    Task<DetalleCompraTablaDto> ObtenerTodosM(int codcompra, int codempresa);
    Task<DetalleCompraTablaDto> ObtenerTodosParaBuscar(int codcompra, int codempresa);
    Task AgregarAux(DetalleCompraAgregarAuxInputDto input);
    Task AgregarM(DetalleCompraAgregarMInputDto input);
    Task Eliminar(int codcompra, int codempresa);
    /// <summary>
    /// Takes a company code and a caducidad date instead of a codcompra, so it spans all purchases.
    /// </summary>
    Task<DetalleCompraTablaDto> ObtenerCaducados(int codempresa, DateTime caducidad);
}
