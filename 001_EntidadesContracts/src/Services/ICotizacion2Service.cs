/*
 * Declares the asynchronous contract for Cotizacion2 records, and every member takes a company
 * code. Top1 returns a single Cotizacion2Dto, the Existe* checks return bool, and most other reads
 * return a Cotizacion2TablaDto table. The paging reads share their registrosPagina parameter with
 * ObtenerTotalPaginas and ObtenerPosicion, and the sucursal variants follow the same pattern with
 * a leading sucursal string. The remaining members add, change or delete a record, update one
 * field, or return a number or a string.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICotizacion2Service
{
    Task<Cotizacion2Dto> Top1(int codcotizacion, int codempresa);
    Task<Cotizacion2TablaDto> Top1Tabla(int codcotizacion, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<Cotizacion2TablaDto> ObtenerTodos(int codempresa);
    Task<Cotizacion2TablaDto> ObtenerTodoGridControl(int codempresa);
    /// <summary>
    /// The sucursal string comes before codempresa, so a positional caller must keep that order.
    /// </summary>
    Task<Cotizacion2TablaDto> ObtenerTodoGridControlPorSucursal(string vSucursal, int codempresa);
    Task<Cotizacion2TablaDto> IniciaCotiza(int codempresa);
    Task<Cotizacion2TablaDto> ObtenerTodosCriterio(string criterio, int codempresa);
    /// <summary>
    /// Takes both paginaSolicitada and an inicio offset together with the page size.
    /// </summary>
    Task<Cotizacion2TablaDto> ObtenerTodosPaginado(int codempresa, int paginaSolicitada, int registrosPagina, int inicio);
    Task<Cotizacion2TablaDto> ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginaSolicitada, int registrosPagina, int inicio);
    Task<int> ObtenerTotalPaginas(int codempresa, int registrosPagina);
    Task<int> ObtenerTotalPaginasSucursal(string sucursal, int codempresa, int registrosPagina);
    /// <summary>
    /// Returns a Cotizacion2TablaDto table rather than a bare number.
    /// </summary>
    Task<Cotizacion2TablaDto> ObtenerPosicion(int codcotizacion, int codempresa, int registrosPagina);
    Task<Cotizacion2TablaDto> ObtenerTodoGridControlPaginado(Cotizacion2PaginadoFiltroDto filtro, int codempresa);
    Task<bool> ExisteReg(int codcotizacion, int codempresa);
    Task<bool> ExisteRegSer(string serie, int codempresa);
    Task<bool> ExisteRegFactura(string numeroplanillaexp, int codempresa);
    /// <summary>
    /// Takes the same inputs as ExisteRegFactura, plus an int vfactura.
    /// </summary>
    Task<bool> ExisteRegFacturaExcepto(string numeroplanillaexp, int codempresa, int vfactura);
    Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa);
    Task<bool> ExisteEntregaRelacionada(int codentrega, int codempresa);
    Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa);
    Task<bool> ExisteDespachoRelacionado(int codcotizacion, int codempresa);
    Task Agregar(Cotizacion2Dto input);
    Task Modificar(Cotizacion2Dto input);
    Task Eliminar(int codcotizacion, int codempresa);
    /// <summary>
    /// This update is keyed by numero rather than codcotizacion, unlike most Actualizar members.
    /// Its saldo is a double, so the amount is binary floating point.
    /// </summary>
    Task ActualizarSaldo(double saldo, int numero, int codempresa);
    Task ActualizaStatus(string nstatus, int codcotizacion, int codempresa);
    Task ActualizarArqueo(int codarqueo, int codcotizacion, int codempresa);
    Task ActualizarFormadepago(string formadepago, int codcotizacion, int codempresa);
    /// <summary>
    /// The string nroautorizacion comes after codempresa, which is the reverse of the order in the
    /// neighbouring updates.
    /// </summary>
    Task ActualizarFactura(int codcotizacion, int codempresa, string nroautorizacion);
    Task ActualizarStatusSRI(string status, int codcotizacion, int codempresa);
    /// <summary>
    /// Keyed by two strings and the company code, with no codcotizacion.
    /// </summary>
    Task ActualizarGuia(string ordencompra, string documento, int codempresa);
    Task<int> ObtenerNumero(int codempresa);
    /// <summary>
    /// Returns a string, while ObtenerNumero returns an int.
    /// </summary>
    Task<string> Obtenerultimonumero(int codempresa);
    Task<string> ObtenerTipoCajaCorrelativo(int codempresa);
    Task<string> ObtenerCorreoCliente(int codcotizacion, int codempresa);
    Task<Cotizacion2TablaDto> VentasPorCliente(int codempresa, string codcliente);
    Task<Cotizacion2TablaDto> ICEporFactura(int codcotizacion, int codempresa);
}
