/*
 * Declares asynchronous access to despacho records keyed by coddespacho and a company code.
 * ObtenerTodosAsync returns a GalvefenTablaDto, while paging and position return their own DTOs.
 * AgregarDespachoAtomica, which lacks the Async suffix, takes one input DTO and returns a result
 * DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDespachoService
{
    /// <summary>
    /// Returns a nullable DTO, so callers must handle null.
    /// </summary>
    Task<DespachoDto?> Top1Async(int coddespacho, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<DespachoPaginadoResultDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
    Task<DespachoPosicionDto> ObtenerPosicionAsync(int coddespacho, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int coddespacho, int codempresa);
    Task AgregarAsync(DespachoDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ModificarAsync(DespachoDto input);
    Task EliminarAsync(int coddespacho, int codempresa);
    Task AnularDespachoAsync(int coddespacho, int codempresa);
    /// <summary>
    /// Checks by codfactura, not by coddespacho.
    /// </summary>
    Task<bool> ExisteDespachoRelacionadaAsync(int codfactura, int codempresa);
    Task<DespachoAtomicoResultDto> AgregarDespachoAtomica(DespachoAtomicoInputDto input);
}
