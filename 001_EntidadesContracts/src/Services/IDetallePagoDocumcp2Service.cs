/*
 * Asynchronous contract over document lines of a payment, keyed by payment code and company. It
 * adds lookups by line or tipodoc, checks, an abono total and payment codes by invoice.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetallePagoDocumcp2Service
{
    Task<DetallePagoDocumcp2Dto?> Top1ByRegistro(int registro, int codpago, int codempresa);
    /// <summary>
    /// Looks up by tipodoc instead of line number. Null result means no match.
    /// </summary>
    Task<DetallePagoDocumcp2Dto?> Top1ByTipodoc(string tipodoc, int codpago, int codempresa);
    Task<int> CantReg(int codpago, int codempresa);
    Task<List<DetallePagoDocumcp2ListaDto>> ObtenerTodos(int codpago, int codempresa);
    Task<List<DetallePagoDocumcp2ListaDto>> ObtenerTodosPlaca(int codpago, int codempresa);
    /// <summary>
    /// The payment code is a string here.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codpago, int codempresa);
    Task<bool> ExisteRegCompra(int numero, int codempresa);
    Task Agregar(DetallePagoDocumcp2Dto input);
    Task Eliminar(int codpago, int codempresa);
    Task<double> ObtenerAbonos(string tipodoc, int nroorigen, int codempresa);
    /// <summary>
    /// Returns bare int payment codes. The multiFactura flag is an int, not a bool.
    /// </summary>
    Task<List<int>> ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa);
}
