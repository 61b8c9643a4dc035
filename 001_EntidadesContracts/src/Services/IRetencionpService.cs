/*
 * Declares asynchronous operations on retencion records keyed mostly by a retencion number and a
 * company number, with list reads returning a table DTO. Records can also be found by compra
 * document number, by serie or by retencion string, and one existence check takes an extra number
 * to set aside. Numbering is per document type, with a related correlativo type query. Writes
 * cover add, modify, document number, access key, SRI status, provision flag, correction and
 * cancellation. Estado changes and one correction variant return result DTOs.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencionpService
{
    /// <summary>
    /// Both lookups return the same DTO, one keyed by retencion number and the other by the compra
    /// document string.
    /// </summary>
    Task<RetencionpDto> Top1ByCodRetencion(int codRetencion, int codempresa);
    Task<RetencionpDto> Top1ByNrodocCompra(string nrodoccompra, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<RetencionpTablaDto> ObtenerTodos(int codempresa);
    /// <summary>
    /// Returns a table DTO rather than the typed DTO of the Top1By lookups.
    /// </summary>
    Task<RetencionpTablaDto> Top1(int retencion, int codempresa);
    Task<RetencionpTablaDto> ObtenerTodosCriterio(string criterio, int codempresa);
    Task<RetencionpTablaDto> ListadoRetenciones(int codempresa);
    Task<RetencionpTablaDto> ObtenerTodosPaginado(int codempresa);
    /// <summary>
    /// Takes two strings named strsql and strsql2 with the requested page and the page size, and
    /// returns a paged result DTO.
    /// </summary>
    Task<RetencionpPaginadoResultDto> ObtenerTodosPaginadoBusqueda(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina);
    Task<bool> ExisteReg(int codRetencion, int codempresa);
    Task<bool> ExisteRegSer(string serie, int codempresa);
    Task<bool> ExisteRegCommp(string nrodoccompra, int codempresa);
    Task<bool> ExisteRegPagoRelacionado(int codpago, int codempresa);
    Task<bool> ExisteRegRetencion(string retencion, int codempresa);
    /// <summary>
    /// Same arguments as ExisteRegRetencion plus an int named excepto for the record to set aside.
    /// </summary>
    Task<bool> ExisteRegRetencionExcepto(string retencion, int codempresa, int excepto);
    Task<int> ObtenerNumero(string tipodoc, int codempresa);
    Task<string> ObtenerTipoCorrelativo(string tipodoc, int codempresa);
    Task<string> Obtenerultimonumero(int codempresa);
    Task<string> ObtenerCorreoCliente(int codRetencion, int codempresa);
    Task<RetencionpPosicionDto> ObtenerPosicion(int codfactura, int codempresa, int registrospagina);
    /// <summary>
    /// Two variants with identical signatures, the second named TEMPORAL, both taking an invoice
    /// number and a company.
    /// </summary>
    Task<RetencionpTablaDto> InfoSerie_TipoFacturacion(int codfactura, int codempresa);
    Task<RetencionpTablaDto> InfoSerie_TipoFacturacionTEMPORAL(int codfactura, int codempresa);
    Task Agregar(RetencionpAgregarInputDto input);
    Task Modificar(RetencionpModificarInputDto input);
    Task ModificarNroDoc(int codRetencion, int codempresa, string nrodoc);
    Task ActualizaClaveAcceso(int codRetencion, int codempresa, string nroautorizacion);
    Task Eliminar(int codRetencion, int codempresa);
    /// <summary>
    /// SRI status can be set through either the clave string or the retencion number, and the
    /// status comes first in both.
    /// </summary>
    Task ActualizarStatusSRIByClave(string status, string clave, int codempresa);
    Task ActualizarStatusSRIByCodRetencion(string status, int codRetencion, int codempresa);
    /// <summary>
    /// The provision flag is passed as an int, not a bool.
    /// </summary>
    Task ActualizarProvision(int esProvision, int codRetencion, int codempresa);
    Task ActualizarRetencion(RetencionpActualizarRetencionInputDto input);
    Task CorregirRetencion(RetencionpCorregirInputDto input);
    /// <summary>
    /// Unlike the plain writes, this estado change and the correction below return result DTOs.
    /// </summary>
    Task<RetencionpCambiarEstadoResultDto> CambiarEstadoRetencionAtomica(RetencionpCambiarEstadoInputDto input);
    Task AnularRislrcp(int codRetencion, int codempresa);
    Task AnularRislrcp_Revertir(int codRetencion, int codempresa);
    Task RetencionAnulada(int codretencion, int codempresa);
    Task<RetencionpAtomicoResultDto> CorregirRetencionAtomicoAsync(RetencionpCorregirAtomicoInputDto input);
}
