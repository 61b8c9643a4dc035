/*
 * Asynchronous contract over detail lines keyed by a cotización code and a company code. It offers
 * a single-line lookup, a count, several listings, an existence check, and add, modify and delete
 * operations. Every listing returns the same DetalleCotizacion2TablaDto type, so callers pick a
 * variant by method, not by result shape.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCotizacion2Service
{
    /// <summary>
    /// The nullable result means a lookup by line number, parent code and company may yield null,
    /// which callers must check before use.
    /// </summary>
    Task<DetalleCotizacion2Dto?> Top1(int registro, int codcotizacion, int codempresa);
    Task<int> CantReg(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodos(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosN(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosM(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscar(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscar2(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscar3(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosParaBuscarFactM(int codcotizacion, int codempresa);
    Task<DetalleCotizacion2TablaDto> ObtenerTodosSeleccion(int codcotizacion, int codempresa);
    /// <summary>
    /// Unlike the other members, the parent code is a string here, so an int code must be converted
    /// before the call.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codcotizacion, int codempresa);
    Task Agregar(DetalleCotizacion2Dto input);
    Task AgregarM(DetalleCotizacion2Dto input);
    Task AgregarFM(DetalleCotizacion2Dto input);
    Task Modificar(DetalleCotizacion2Dto input);
    /// <summary>
    /// Takes no line number, so this signature can only target by parent code and company.
    /// </summary>
    Task Eliminar(int codcotizacion, int codempresa);
}
