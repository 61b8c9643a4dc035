/*
 * Declares asynchronous operations on temp detail rows identified by registro number, retencion
 * number and company. Reads list all, fuente, compra and pending rows, existence and amount
 * queries find a document by type and number, and writes take the temp DTO. Eliminar takes only a
 * company number, with no retencion or registro argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencionpDetalleTempService
{
    Task<RetencionpDetalleTempDto> Top1(int registro, int codRetencion, int codempresa);
    Task<int> CantReg(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleTempListaDto>> ObtenerTodos(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleTempListaDto>> ObtenerRetenFuente(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleTempCompraDto>> ObtenerTodosCompra(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleTempPendienteDto>> ObtenerTodosPendientes(int codRetencion, int codempresa);
    /// <summary>
    /// The retencion number is a string here, while the other members take an int.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codRetencion, int codempresa);
    Task<bool> ExisteDocumReg(string tipodoc, int numero, int codempresa);
    Task<double> Montodoc(int codRetencion, string tipodoc, int numero, int codempresa);
    Task Agregar(RetencionpDetalleTempDto input);
    Task Modificar(RetencionpDetalleTempDto input);
    Task Eliminar(int codempresa);
}
