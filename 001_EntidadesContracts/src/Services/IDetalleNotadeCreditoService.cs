/*
 * Asynchronous contract over credit note lines, keyed by note code and company, with lookup,
 * count, two list shapes and writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleNotadeCreditoService
{
    Task<DetalleNotadeCreditoDto> Top1(int registro, int codnotadecredito, int codempresa);
    Task<int> CantReg(int codnotadecredito, int codempresa);
    Task<List<DetalleNotadeCreditoListaDto>> ObtenerTodos(int codnotadecredito, int codempresa);
    Task<List<DetalleNotadeCreditoBuscarDto>> ObtenerTodosParaBuscar(int codnotadecredito, int codempresa);
    /// <summary>
    /// The note code is a string here and an int in every other member.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codnotadecredito, int codempresa);
    Task Agregar(DetalleNotadeCreditoDto input);
    Task Modificar(DetalleNotadeCreditoDto input);
    Task Eliminar(int codnotadecredito, int codempresa);
}
