/*
 * Declares asynchronous operations on detail rows identified by a registro number within a
 * retencion number and a company, and Top1 may return null. Reads list all rows, fuente rows,
 * compra rows or pending rows. Existence and amount queries find a document by its type and
 * number. Eliminar takes a retencion number and a company rather than a single registro.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencionpDetalleService
{
    Task<RetencionpDetalleDto?> Top1(int registro, int codRetencion, int codempresa);
    Task<int> CantReg(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleListaDto>> ObtenerTodos(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleListaDto>> ObtenerRetenFuente(int codRetencion, int codempresa);
    Task<List<RetencionpDetalleCompraDto>> ObtenerTodosCompra(int codRetencion, int codempresa);
    Task<List<RetencionpDetallePendientesDto>> ObtenerTodosPendientes(int codRetencion, int codempresa);
    Task<bool> ExisteReg(int registro, int codRetencion, int codempresa);
    Task<bool> ExisteDocumReg(string tipodoc, int numero, int codempresa);
    Task<double> Montodoc(int codRetencion, string tipodoc, int numero, int codempresa);
    Task Agregar(RetencionpDetalleDto input);
    Task Modificar(RetencionpDetalleDto input);
    Task Eliminar(int codRetencion, int codempresa);
}
