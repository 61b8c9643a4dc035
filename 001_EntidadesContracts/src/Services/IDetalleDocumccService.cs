/*
 * Asynchronous contract over detail lines of a document identified by number, tipodoc and company.
 * It adds existence checks and four double-valued totals.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleDocumccService
{
    /// <summary>
    /// The nullable result means no matching line gives null. The number is an int here and in
    /// ObtenerTodos and Eliminar, but a string in the checks and totals.
    /// </summary>
    Task<DetalleDocumccDto?> Top1(int registro, int numero, string tipodoc, int codempresa);
    Task<System.Collections.Generic.List<DetalleDocumccListaDto>> ObtenerTodos(int numero, string tipodoc, int codempresa);
    Task<bool> ExisteReg(int registro, string numero, string tipodoc, int codempresa);
    Task<bool> TieneDetalles(string numero, string tipodoc, int codempresa);
    Task<double> TotalExento(string numero, string tipodoc, int codempresa);
    Task<double> TotalImponible(string numero, string tipodoc, int codempresa);
    /// <summary>
    /// The only total that also takes a date, so its result can vary with the date passed for the
    /// same document.
    /// </summary>
    Task<double> TotalImpuesto(string numero, string tipodoc, DateTime fecha, int codempresa);
    Task<double> Subtotal(string numero, string tipodoc, int codempresa);
    Task Agregar(DetalleDocumccDto input);
    Task Eliminar(int numero, string tipodoc, int codempresa);
}
