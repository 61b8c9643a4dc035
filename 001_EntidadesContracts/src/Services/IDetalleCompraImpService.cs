/*
 * Declares asynchronous access to DetalleCompraImp rows keyed by codcompra and a company code.
 * Lists are returned as GalvefenTablaDto, and ObtenerTodosPorDUIAsync looks rows up by a dui
 * string instead.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCompraImpService
{
    Task<DetalleCompraImpDto> Top1Async(int registro, int codcompra, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codcompra, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPorDUIAsync(string dui, int codempresa);
    Task AgregarAsync(DetalleCompraImpDto input);
    Task EliminarAsync(int codcompra, int codempresa);
}
