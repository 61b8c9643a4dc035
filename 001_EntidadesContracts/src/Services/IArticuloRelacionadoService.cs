/*
 * Async contract returning nullable generic tables of related-article data by article code and
 * company, plus add and delete. Delete is keyed only by article code and company number.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloRelacionadoService
    {
        Task<GalvefenTablaDto?> ObtenerTodosAsync(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodos2Async(string codarticulo, int codempresa);
        Task AgregarAsync(ArticuloRelacionadoDto input);
        Task EliminarAsync(string codarticulo, int codempresa);
    }
}
