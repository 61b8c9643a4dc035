/*
 * Asynchronous contract over lines of a devolución de factura, keyed by return code and company.
 * It covers lookup, count, two list shapes and writes.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleDevolucionFacturaService
{
    Task<DetalleDevolucionFacturaDto> Top1(int registro, int coddevolucionfactura, int codempresa);
    Task<int> CantReg(int coddevolucionfactura, int codempresa);
    Task<System.Collections.Generic.List<DetalleDevolucionFacturaListaDto>> ObtenerTodos(int coddevolucionfactura, int codempresa);
    Task<System.Collections.Generic.List<DetalleDevolucionFacturaBuscarDto>> ObtenerTodosParaBuscar(int coddevolucionfactura, int codempresa);
    /// <summary>
    /// The return code is a string here, while every other member takes it as an int.
    /// </summary>
    Task<bool> ExisteReg(int registro, string coddevolucionfactura, int codempresa);
    Task Agregar(DetalleDevolucionFacturaDto input);
    Task Modificar(DetalleDevolucionFacturaDto input);
    Task Eliminar(int coddevolucionfactura, int codempresa);
}
