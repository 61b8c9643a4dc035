/*
 * Asynchronous contract over remission lines, keyed by remission code and company, with lookup,
 * count, two list shapes and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleRemisionService
{
    Task<DetalleRemisionDto> Top1(int registro, int codremision, int codempresa);
    Task<int> CantReg(int codremision, int codempresa);
    Task<List<DetalleRemisionListaDto>> ObtenerTodos(int codremision, int codempresa);
    Task<List<DetalleRemisionBuscarDto>> ObtenerTodosParaBuscar(int codremision, int codempresa);
    /// <summary>
    /// The remission code is a string here and an int elsewhere.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codremision, int codempresa);
    Task Agregar(DetalleRemisionDto input);
    Task Modificar(DetalleRemisionDto input);
    Task Eliminar(int codremision, int codempresa);
}
