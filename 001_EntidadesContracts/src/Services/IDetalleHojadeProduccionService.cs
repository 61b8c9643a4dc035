/*
 * Asynchronous contract over production sheet lines, keyed by sheet code and company, with lookup,
 * count, two list shapes and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleHojadeProduccionService
{
    /// <summary>
    /// Null result means no matching line.
    /// </summary>
    Task<DetalleHojadeProduccionDto?> Top1(int registro, int codHojadeProduccion, int codempresa);
    Task<int> CantReg(int codHojadeProduccion, int codempresa);
    Task<List<DetalleHojadeProduccionListaDto>> ObtenerTodos(int codHojadeProduccion, int codempresa);
    Task<List<DetalleHojadeProduccionBuscarDto>> ObtenerTodosParaBuscar(int codhojadeproduccion, int codempresa);
    /// <summary>
    /// The sheet code is a string here and an int elsewhere.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codHojadeProduccion, int codempresa);
    Task Agregar(DetalleHojadeProduccionDto input);
    Task Modificar(DetalleHojadeProduccionDto input);
    Task Eliminar(int codHojadeProduccion, int codempresa);
}
