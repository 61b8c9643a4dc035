/*
 * Declares the asynchronous contract for receptions keyed by int codrecepcion and codempresa:
 * reads, listings, paging, numbering, plain writes and cancellation, plus atomic variants. The
 * atomic delete and cancel take an InventoryDocumentActionDto and return
 * InventoryMutationResultDto, while the atomic create returns its own result type.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IRecepcionService
{
    Task<RecepcionDto> Top1Async(int codrecepcion, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterio2Async(string criterio, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
    /// <summary>
    /// This search paging takes strsql and strsql2 as strings with the page arguments and returns a
    /// dedicated result DTO, whereas ObtenerTodosPaginadoAsync returns a plain table.
    /// </summary>
    Task<RecepcionPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina);
    /// <summary>
    /// These two are keyed by a codorden or codrequisicion rather than by codrecepcion, and answer
    /// with a bool only.
    /// </summary>
    Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa);
    Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa);
    Task<bool> ExisteRegAsync(int codrecepcion, int codempresa);
    Task AgregarAsync(RecepcionDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task<RecepcionPosicionDto> ObtenerPosicionAsync(int codrecepcion, int codempresa, int registrospagina);
    Task ModificarAsync(RecepcionDto input);
    Task EliminarAsync(int codrecepcion, int codempresa);
    Task AnularRecepcionAsync(int codrecepcion, int codempresa);

    /// <summary>Elimina una recepción completa de forma atómica.</summary>
    Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input);

    /// <summary>Anula una recepción completa de forma atómica.</summary>
    Task<InventoryMutationResultDto> AnularAtomicoAsync(InventoryDocumentActionDto input);

    /// <summary>Crea la recepción con sus líneas de forma atómica.</summary>
    Task<RecepcionAtomicoResultDto> AgregarRecepcionAtomica(RecepcionAtomicoInputDto input);
}
