/*
 * Asynchronous contract over reception lines, keyed by reception code and company, with lookup,
 * count, two list shapes and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleRecepcionService
{
    Task<DetalleRecepcionDto> Top1(int registro, int codrecepcion, int codempresa);
    Task<int> CantReg(int codrecepcion, int codempresa);
    Task<List<DetalleRecepcionListaDto>> ObtenerTodos(int codrecepcion, int codempresa);
    Task<List<DetalleRecepcionBuscarDto>> ObtenerTodosParaBuscar(int codrecepcion, int codempresa);
    /// <summary>
    /// The reception code is a string here and an int elsewhere.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codrecepcion, int codempresa);
    Task Agregar(DetalleRecepcionDto input);
    Task Modificar(DetalleRecepcionDto input);
    Task Eliminar(int codrecepcion, int codempresa);
}
