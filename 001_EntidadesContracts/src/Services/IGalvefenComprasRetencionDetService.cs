/*
 * Async contract over retención detail rows. Reads are filtered either by year, month and company
 * or by a header id and return a nullable table. Add and modify take a full DTO, and delete takes
 * only the detail id.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
namespace Entidades.Contracts.Services
{
    public interface IGalvefenComprasRetencionDetService
    {
        Task<GalvefenComprasRetencionDetTablaDto?> ObtenerPorPeriodo(int anio, int mes, int codempresa);
        Task<GalvefenComprasRetencionDetTablaDto?> ObtenerPorCab(int idCab);
        Task Agregar(GalvefenComprasRetencionDetDto input);
        Task Modificar(GalvefenComprasRetencionDetDto input);
        Task Eliminar(int idDet);
    }
}
