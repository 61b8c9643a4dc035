/*
 * Asynchronous contract over purchase returns, keyed by return code and company. It offers
 * lookups, counts, listings with paging, numbering, relation checks, and single-step writes
 * alongside atomic variants that take one input DTO and return a result DTO. The atomic variants
 * return results while the plain writes return nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDevolucionCompraService
{
    /// <summary>
    /// Null result means no return matches the code and company.
    /// </summary>
    Task<DevolucionCompraDto?> Top1(int coddevolucioncompra, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<DevolucionCompraDto>> ObtenerTodos(int codempresa);
    /// <summary>
    /// Paging is passed as the requested page and the rows per page.
    /// </summary>
    Task<DevolucionCompraPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
    Task<bool> ExisteCompraRelacionado(int codcompra, int codempresa);
    Task<bool> ExisteReg(int coddevolucioncompra, int codempresa);
    Task Agregar(DevolucionCompraDto input);
    Task<int> ObtenerNumero(int codempresa);
    /// <summary>
    /// Needs the rows per page to locate a return, so it should match the value passed to
    /// ObtenerTodosPaginado.
    /// </summary>
    Task<DevolucionCompraPosicionDto> ObtenerPosicion(int coddevolucioncompra, int codempresa, int registrospagina);
    Task Modificar(DevolucionCompraDto input);
    Task Eliminar(int coddevolucioncompra, int codempresa);
    Task AnularDevolucionCompra(int coddevolucioncompra, int codempresa);
    /// <summary>
    /// Keyed by the source line and source number, and returns a double.
    /// </summary>
    Task<double> PendienteDevolverCompra(int renglonorigen, int nroorigen, int codempresa);
    Task<bool> ExisteRegPagoRelacionado(int codpago, int codempresa);
    Task<bool> ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa);
    Task<bool> ExisteRegDevolucionCompraRelacionada(int codcompra, int codempresa);
    /// <summary>
    /// Saves through one input DTO and returns a dedicated result type, unlike Agregar and
    /// Modificar.
    /// </summary>
    Task<DevolucionCompraGuardarAtomicoResultDto> GuardarDevolucionCompraAtomico(DevolucionCompraGuardarAtomicoInputDto input);
    Task<DevolucionCompraOpResultDto> EliminarDevolucionCompraAtomico(DevolucionCompraEliminarAtomicoInputDto input);
    /// <summary>
    /// Delete and annul share one result type.
    /// </summary>
    Task<DevolucionCompraOpResultDto> AnularDevolucionCompraAtomico(DevolucionCompraAnularAtomicoInputDto input);
}
