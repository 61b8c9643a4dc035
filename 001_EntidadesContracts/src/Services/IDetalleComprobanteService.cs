/*
 * Declares asynchronous access to DetalleComprobante rows. Top1Async takes the widest key:
 * registro, numerocomprobante, mes, anio, ejercicio and company code. ObtenerTodosAsync and
 * EliminarAsync drop registro, and the paginado, debe and haber reads take only numerocomprobante
 * and company code. Every read except Top1Async returns a GalvefenTablaDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleComprobanteService
{
    Task<DetalleComprobanteDto> Top1Async(int registro, int numerocomprobante, int mes, int anio, int ejercicio, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa);
    /// <summary>
    /// ObtenerTodosPorOrigenAsync and ObtenerDetalleContabilizacionAsync are addressed by an origen
    /// string and a number, not by comprobante.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerTodosPorOrigenAsync(int numero, string origen, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int numerocomprobante, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoLimpioAsync(int numerocomprobante, int codempresa);
    Task<GalvefenTablaDto> ObtenerDetalleContabilizacionAsync(string origen, int nroorigen, int codempresa);
    Task<GalvefenTablaDto> ObtenerDebeAsync(int numerocomprobante, int codempresa);
    Task<GalvefenTablaDto> ObtenerHaberAsync(int numerocomprobante, int codempresa);
    Task AgregarAsync(DetalleComprobanteDto input);
    Task ModificarAsync(DetalleComprobanteDto input);
    Task EliminarAsync(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa);
    /// <summary>
    /// Uses codtipo in place of numerocomprobante, keeping mes, anio, ejercicio and company code.
    /// </summary>
    Task EliminarTipoAsync(string codtipo, int mes, int anio, int ejercicio, int codempresa);
}
