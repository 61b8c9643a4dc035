/*
 * Declares asynchronous operations on detail rows identified by a registro number within a
 * retencion number and a company. Reads list all rows, pending rows, or pending ISLR documents for
 * a client. Existence and amount queries look up a document by its type and number. Eliminar takes
 * the retencion number rather than a single registro, and it has a reversal counterpart.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencioncDetalleService
{
    Task<RetencioncDetalleDto> Top1(int registro, int codRetencion, int codempresa);
    Task<int> CantReg(int codRetencion, int codempresa);
    Task<List<RetencioncDetalleListaDto>> ObtenerTodos(int codRetencion, int codempresa);
    Task<List<RetencioncDetallePendienteDto>> ObtenerTodosPendientes(int codRetencion, int codempresa);
    /// <summary>
    /// The retencion number is passed here as a string, while the other members take an int.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codRetencion, int codempresa);
    Task<bool> ExisteDocumReg(string tipodoc, int numero, int codempresa);
    Task<List<RetencioncDetalleDocPendienteISLRDto>> ObtenerDocumentosPendientesISLR(int codRetencion, string codcliente, int codempresa);
    Task<double> MontoDoc(int codRetencion, string tipodoc, int numero, int codempresa);
    Task Agregar(RetencioncDetalleDto input);
    Task Modificar(RetencioncDetalleDto input);
    Task Eliminar(int codRetencion, int codempresa);
    Task EliminarRevertir(int codRetencion, int codempresa);
}
