/*
 * Declares asynchronous operations on retencion records keyed by a retencion number and a company
 * number, with list reads returning a table DTO. Reads include criterion and paged listings, a
 * lookup by a clave string, numbering per document type, position, the retencion for an invoice,
 * and counts and next registro values for a cobro's detail rows. Writes use separate add and
 * modify input DTOs. Cancellation comes as a plain call, a reversal and an integrated call.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencioncService
{
    Task<RetencioncDto> Top1(int codRetencion, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<RetencioncTablaDto> ObtenerTodos(int codempresa);
    Task<RetencioncTablaDto> ExisteRegistro(string clave, int codempresa);
    Task<RetencioncTablaDto> ObtenerTodosCriterio(string criterio, int codempresa);
    Task<RetencioncTablaDto> ObtenerTodosPaginado(int codempresa);
    Task<bool> ExisteReg(int codRetencion, int codempresa);
    Task<bool> ExisteRegPagoRelacionado(int codcobro, int codempresa);
    Task<int> ObtenerNumero(string tipodoc, int codempresa);
    Task<RetencioncPosicionDto> ObtenerPosicion(int codfactura, int codempresa, int registrospagina);
    /// <summary>
    /// Takes the company first and the invoice number second, the reverse of most members here.
    /// </summary>
    Task<RetencioncTablaDto> Retencion(int codempresa, int codfactura);
    Task<RetencioncTablaDto> Retencion_ANU(int codempresa, int codfactura);
    Task<int> RetencionEnCaja(int codfactura, int codempresa);
    Task<int> RetencionEnCaja2(int codRetencion, int codempresa);
    Task<bool> ExisteDetalleCobro(int codcobro, string tipodoc, int numero, int codempresa);
    Task<int> ObtenerCantidadDetallesCobro(int codcobro, int codempresa);
    Task<int> ObtenerSiguienteRegistroDetalleCobro(int codcobro, int codempresa);
    Task Agregar(RetencioncAgregarInputDto input);
    Task Modificar(RetencioncModificarInputDto input);
    Task Eliminar(int codRetencion, int codempresa);
    Task AnularRislrcc(int codRetencion, int codempresa);
    Task AnularRetencioncc_Revertir(int codRetencion, int codempresa);
    Task AnularRetencionCcIntegrado(int codRetencion, int codempresa);
}
