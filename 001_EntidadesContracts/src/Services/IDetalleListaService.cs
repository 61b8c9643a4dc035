/*
 * Asynchronous contract over list details keyed only by a string list code. No member takes a
 * company code.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleListaService
{
    Task<DetalleListaDto> Top1Async(string codlista);
    /// <summary>
    /// Takes no arguments, so the count is not narrowed by list code.
    /// </summary>
    Task<int> CantRegAsync();
    Task<System.Collections.Generic.List<DetalleListaDto>> ObtenerTodosAsync(string codlista);
    Task<bool> ExisteRegAsync(string codlista);
    Task AgregarAsync(DetalleListaAgregarInputDto input);
    /// <summary>
    /// Modify uses the same input DTO as AgregarAsync.
    /// </summary>
    Task ModificarAsync(DetalleListaAgregarInputDto input);
    Task EliminarAsync(string codlista);
}
