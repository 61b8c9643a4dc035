/*
 * Declares the async requisition contract: lookups by codrequisicion or nrocontrol, counts,
 * listings, paging, existence checks, and add, modify, delete, void and process operations.
 * Several operations appear twice. One form takes identifiers and returns a plain Task, and an
 * atomic form takes InventoryDocumentActionDto and returns InventoryMutationResultDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRequisicionService
    {
        Task<RequisicionDto> Top1ByCodigoAsync(int codrequisicion, int codempresa);
        Task<RequisicionDto> Top1ByNrocontrolAsync(string nrocontrol, int codempresa);
        Task<int> CantRegAsync(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
        /// <summary>
        /// paginasolicitada and registrospagina are plain ints. Whether pages count from zero or
        /// one is left to the implementation.
        /// </summary>
        Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
        /// <summary>
        /// Takes two string arguments, strsql and strsql2, before codempresa and paging. It returns
        /// its own result DTO instead of a table.
        /// </summary>
        Task<RequisicionPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina);
        Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
        Task<bool> ExisteRegAsync(int codrequisicion, int codempresa);
        Task<bool> ExisteRegByNrocontrolAsync(string nrocontrol, int codempresa);
        Task AgregarAsync(RequisicionDto input);
        Task<int> ObtenerNumeroAsync(int codempresa);
        /// <summary>
        /// registrospagina is passed here too, so the position returned depends on the page size
        /// the caller uses.
        /// </summary>
        Task<RequisicionPosicionDto> ObtenerPosicionAsync(int codrequisicion, int codempresa, int registrospagina);
        Task ModificarAsync(RequisicionDto input);
        Task EliminarAsync(int codrequisicion, int codempresa);
        Task AnularRequisicionAsync(int codrequisicion, int codempresa);
        Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input);
        Task<InventoryMutationResultDto> AnularAtomicoAsync(InventoryDocumentActionDto input);
        Task<InventoryMutationResultDto> ProcesarAtomicoAsync(InventoryDocumentActionDto input);
        Task ProcesarRequisicionAsync(int codrequisicion, int codempresa);
        Task<bool> ExisteCompraRelacionadoAsync(int codcompra, int codempresa);
        Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa);
        Task<int> ObtenerUltimoNumeroAsync(int codempresa);
        /// <summary>
        /// Returns a Task like the other members, although its name has no Async suffix.
        /// </summary>
        Task<RequisicionAtomicoResultDto> AgregarRequisicionAtomica(RequisicionAtomicoInputDto input);
    }
}
