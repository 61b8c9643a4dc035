/*
 * Declares asynchronous operations on orden records keyed by an order number and a company number.
 * Lists come back as a generic table DTO. The paged list takes a requested page and a page size,
 * and the position query also takes the page size. Estado changes come as a string-based change,
 * cancellation and reactivation. A separate check asks whether a requisicion number has a related
 * record.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IOrdenService
{
    Task<OrdenDto> Top1Async(int codorden, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    /// <summary>
    /// Keyed by a compra number instead of an order number.
    /// </summary>
    Task<GalvefenTablaDto> Top2Async(int codcompra, int codempresa);
    Task<GalvefenTablaDto> IniciaOrdenAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
    Task<GalvefenTablaDto> ObtenerTodosGridAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioProvisionAsync(string criterio, int codempresa);
    Task<bool> ExisteRegAsync(int codorden, int codempresa);
    Task AgregarAsync(OrdenDto input);
    Task ModificarAsync(OrdenDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task<OrdenPosicionDto> ObtenerPosicionAsync(int codorden, int codempresa, int registrospagina);
    /// <summary>
    /// Takes the new estado first and the order number second, as oc, unlike the other members.
    /// </summary>
    Task CambiarEstadoOCAsync(string estado, int oc, int codempresa);
    Task EliminarAsync(int codorden, int codempresa);
    Task AnularOrdenAsync(int codorden, int codempresa);
    Task ActivarOrdenAsync(int codorden, int codempresa);
    Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa);
}
