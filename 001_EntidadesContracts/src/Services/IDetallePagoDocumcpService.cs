/*
 * Asynchronous contract over document lines of a payment, keyed by payment code and company. It
 * adds lookups, checks, an abono total, modify and payment codes by invoice.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetallePagoDocumcpService
{
    Task<DetallePagoDocumcpDto?> Top1(int registro, int codpago, int codempresa);
    /// <summary>
    /// Looks up by tipodoc. Null result means no match.
    /// </summary>
    Task<DetallePagoDocumcpDto?> Top1PorTipoDoc(string tipodoc, int codpago, int codempresa);
    Task<int> CantReg(int codpago, int codempresa);
    Task<List<DetallePagoDocumcpListaDto>> ObtenerTodos(int codpago, int codempresa);
    Task<List<DetallePagoDocumcpPlacaDto>> ObtenerTodosPlaca(int codpago, int codempresa);
    /// <summary>
    /// The payment code is an int here, unlike the string form in the 2 variant.
    /// </summary>
    Task<bool> ExisteReg(int registro, int codpago, int codempresa);
    Task<bool> ExisteRegCompra(int numero, int codempresa);
    Task Agregar(DetallePagoDocumcpDto input);
    Task Modificar(DetallePagoDocumcpDto input);
    Task Eliminar(int codpago, int codempresa);
    Task<double> ObtenerAbonos(string tipodoc, int nroorigen, int codempresa);
    /// <summary>
    /// Returns DTOs rather than the bare ints of the 2 variant.
    /// </summary>
    Task<List<DetallePagoDocumcpCodPagoDto>> ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa);
}
