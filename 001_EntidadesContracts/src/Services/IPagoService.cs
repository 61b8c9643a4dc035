/*
 * Declares asynchronous operations on pago records keyed by a payment number and a company number,
 * with list reads returning a table DTO. Reads cover single records, counts, adelantos per
 * supplier, paged and filtered listings, and the purchases, forms of payment and retenciones tied
 * to one payment. Each kind of write takes its own input DTO. Cancellation and activation come
 * both as separate steps and as integrated calls. Two further calls each turn an input DTO into a
 * result DTO for standalone and global payments.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPagoService
{
    Task<PagoDto> Top1(int codpago, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<PagoTablaDto> ObtenerTodos(int codempresa);
    Task<PagoTablaDto> ObtenerAdelantos(int codempresa, string codproveedor);
    Task<PagoTablaDto> ObtenerTodosPaginado(int codempresa);
    /// <summary>
    /// Takes two strings named strsql and strsql2 together with the requested page and the page
    /// size, and returns a paged result DTO.
    /// </summary>
    Task<PagoPaginadoResultDto> ObtenerTodosPaginadoBusqueda(
        string strsql, string strsql2, int codempresa,
        int paginasolicitada, int registrospagina);
    Task<bool> ExisteReg(int codpago, int codempresa);
    Task<int> ObtenerNumero(int codempresa);
    /// <summary>
    /// A second numbering query beside ObtenerNumero, with the same company argument and int
    /// result.
    /// </summary>
    Task<int> ObtenerNumeroAtomico(int codempresa);
    Task<PagoPosicionDto> ObtenerPosicion(
        int codpago, int codempresa, int registrospagina);
    Task<PagoTablaDto> PagosMultiplesFacturas(int numero, int codempresa);
    Task<PagoTablaDto> ObtenerComprasAplicadasPago(int codpago, int codempresa);
    Task<PagoTablaDto> ObtenerFormasPagoPagoExtendido(int codpago, int codempresa);
    Task<PagoTablaDto> ObtenerRetencionesPago(int codpago, int codempresa);
    Task Agregar(PagoAgregarInputDto input);
    Task Modificar(PagoModificarInputDto input);
    Task ModificarComentario(PagoModificarComentarioInputDto input);
    Task ModificarFecha(PagoModificarFechaInputDto input);
    Task ActualizaMultiplesFacturas(PagoActualizaMultiplesFacturasInputDto input);
    Task ActualizaExcedente(PagoActualizaExcedenteInputDto input);
    Task Eliminar(int codpago, int codempresa);
    Task AnularPago(int codpago, int codempresa);
    Task AnularPagoMovimientos(int codpago, int codempresa);
    Task AnularPagoMovimientosRevertir(int codpago, int codempresa);
    Task<PagoActivarResultDto> ActivarPago(int codpago, int codempresa);
    /// <summary>
    /// The motivo parameter defaults to null, so callers may leave it out.
    /// </summary>
    Task AnularPagoIntegrado(int codpago, int codempresa, string motivo = null);
    Task<PagoActivarResultDto> ActivarPagoIntegrado(int codpago, int codempresa);
    /// <summary>
    /// Unlike ActivarPagoIntegrado, this variant returns an activation result DTO with a contable
    /// result type.
    /// </summary>
    Task<ActivacionContableResultDto> ActivarPagoIntegradoContable(int codpago, int codempresa);
    Task<PagoStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(
        PagoStandaloneAtomicoInputDto input);
    Task<PagoGlobalAtomicoResultDto> AgregarGlobalAtomicoAsync(
        PagoGlobalAtomicoInputDto input);
}
