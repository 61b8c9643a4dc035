/*
 * Asynchronous contract over invoice returns, keyed mostly by return code and company. It offers
 * lookups by code or authorisation number, listings by criterion and page, relation checks,
 * numbering, updates to related arqueo, cobro and other records, and atomic credit-note,
 * cash-egress and cross operations that return result DTOs.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDevolucionFacturaService
{
    Task<DevolucionFacturaDto> Top1Ctor(int coddevolucionfactura, int codempresa);
    /// <summary>
    /// Looks up by a string authorisation number instead of the return code.
    /// </summary>
    Task<DevolucionFacturaDto> Top1CtorPorAutorizacion(string nroautorizacion, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<DevolucionFacturaTablaDto> ObtenerTodos(int codempresa);
    Task<DevolucionFacturaTablaDto> ObtenerTodosCriterio(string criterio, int codempresa);
    /// <summary>
    /// Takes all paging inputs as one DTO, unlike the purchase return service.
    /// </summary>
    Task<DevolucionFacturaPaginadoResultDto> ObtenerPaginado(DevolucionFacturaPaginadoInputDto input);
    Task<DevolucionFacturaTablaDto> InfoSerie_TipoFacturacion(int coddevolucionfactura, int codempresa);
    Task<int> ObtenerCodFacturaPorDevolucion(int coddevolucionfactura, int codempresa);
    Task<bool> ExisteReg(int coddevolucionfactura, int codempresa);
    Task<bool> ExisteRegSer(string serie, int codempresa);
    Task<bool> ExisteFacturaRelacionado(int codfactura, int codempresa);
    Task<bool> ExisteRegCobroRelacionado(int codcobro, int codempresa);
    Task<bool> ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa);
    /// <summary>
    /// Returns bool, while the _2 variant below takes the same arguments and returns an int.
    /// </summary>
    Task<bool> ExisteRegDevolucionFacturaRelacionada(int codfactura, int codempresa);
    Task<int> ExisteRegDevolucionFacturaRelacionada_2(int codfactura, int codempresa);
    Task Agregar(DevolucionFacturaDto input);
    Task<int> ObtenerNumero(int codempresa);
    /// <summary>
    /// Needs rows per page, as the paginated listing does.
    /// </summary>
    Task<DevolucionFacturaPosicionDto> ObtenerPosicion(int coddevolucionfactura, int codempresa, int registrospagina);
    Task Modificar(DevolucionFacturaDto input);
    /// <summary>
    /// Takes a string seguro and a generic cod alongside the company.
    /// </summary>
    Task UPTipo(string seguro, int cod, int codempresa);
    Task Eliminar(int coddevolucionfactura, int codempresa);
    Task AnularDevolucionFactura(int coddevolucionfactura, int codempresa);
    Task<double> PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa);
    Task ActualizarArqueo(int codarqueo, int coddevolucion, int codempresa);
    Task ActualizarCobro(int codcobro, int coddevolucion, int codempresa);
    Task ActualizarOtros(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa);
    /// <summary>
    /// Returns a string keyed by tipodoc and a string caja code.
    /// </summary>
    Task<string> ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa);
    /// <summary>
    /// Takes only the company code and returns a string, not an int like ObtenerNumero.
    /// </summary>
    Task<string> Obtenerultimonumero(int codempresa);
    Task ActualizarNCredito(DevolucionFacturaActualizarNCInputDto input);
    /// <summary>
    /// The status is passed as a string with the credit note code.
    /// </summary>
    Task ActualizarStatusSRI(string status, int codnotacredito, int codempresa);
    /// <summary>
    /// Creating and modifying share one input and one result type.
    /// </summary>
    Task<NotaCreditoAtomicaResultDto> CrearNotaCreditoAtomica(
        NotaCreditoAtomicaInputDto input);
    Task<NotaCreditoAtomicaResultDto> ModificarNotaCreditoAtomica(
        NotaCreditoAtomicaInputDto input);
    /// <summary>
    /// Uses its own input and result types.
    /// </summary>
    Task<NotaCreditoCajaEgresoResultDto> CrearEgresoCajaNc(
        NotaCreditoCajaEgresoInputDto input);
    /// <summary>
    /// The only member here with the Async suffix.
    /// </summary>
    Task<DevolucionCruceAtomicoResultDto> CruzarDevolucionAtomicoAsync(
        DevolucionCruceAtomicoInputDto input);
}
