/*
 * Asynchronous contract over reception guide lines, with a table listing, a single-line load and
 * writes.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleGuiaRecepcionService
{
    Task<GalvefenTablaDto> ObtenerTodos(int codguia, int codempresa);
    /// <summary>
    /// Order is guide code, company, then line number, unlike the other services, which put the
    /// line number first.
    /// </summary>
    Task<DetalleGuiaRecepcionDto> CargarPorPK(int codguia, int codempresa, int registro);
    Task Agregar(DetalleGuiaRecepcionDto input);
    Task Modificar(DetalleGuiaRecepcionDto input);
    Task Eliminar(int codguia, int codempresa);
}
