/*
 * Asynchronous contract over cotización detail lines. Reads are keyed by parent code and company,
 * while each write takes its own input DTO type, so the plain and M variants cannot share one
 * payload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCotizacionService
{
    /// <summary>
    /// Parameter order is line number, then parent code, then company.
    /// </summary>
    Task<DetalleCotizacionDto> Top1Async(int registro, int codcotizacion, int codempresa);
    Task<int> CantRegAsync(int codcotizacion, int codempresa);
    Task<List<DetalleCotizacionListaDto>> ObtenerTodosAsync(int codcotizacion, int codempresa);
    Task<List<DetalleCotizacionListaMDto>> ObtenerTodosMAsync(int codcotizacion, int codempresa);
    /// <summary>
    /// Puts the line number second, between parent code and company, unlike Top1Async, which puts
    /// it first. Swapped arguments of the same int type still compile.
    /// </summary>
    Task<List<DetalleCotizacionListaMDto>> ObtenerTodosM2Async(int codcotizacion, int registro, int codempresa);
    Task<List<DetalleCotizacionParaBuscarDto>> ObtenerTodosParaBuscarAsync(int codcotizacion, int codempresa);
    Task<bool> ExisteRegAsync(int registro, int codcotizacion, int codempresa);
    Task AgregarAsync(DetalleCotizacionAgregarInputDto input);
    Task AgregarMAsync(DetalleCotizacionAgregarMInputDto input);
    Task ModificarAsync(DetalleCotizacionModificarInputDto input);
    Task ModificarMAsync(DetalleCotizacionModificarMInputDto input);
    Task EliminarAsync(int codcotizacion, int codempresa);
}
