/*
 * Asynchronous contract over production order lines, keyed by order code and company. It also has
 * two formula reads keyed by article, company and warehouse.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleOrdenProduccionService
{
    Task<DetalleOrdenProduccionDto> Top1(int registro, int codordenproduccion, int codempresa);
    Task<int> CantReg(int codordenproduccion, int codempresa);
    Task<System.Collections.Generic.List<DetalleOrdenProduccionListaDto>> ObtenerTodos(int codordenproduccion, int codempresa);
    Task<System.Collections.Generic.List<DetalleOrdenProduccionBuscarDto>> ObtenerTodosParaBuscar(int codordenproduccion, int codempresa);
    /// <summary>
    /// The order code is a string here and an int elsewhere.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codordenproduccion, int codempresa);
    Task Agregar(DetalleOrdenProduccionDto input);
    /// <summary>
    /// Adds the production order code to the article, company and warehouse keys used by
    /// ObtenerFormulaOP. The order code sits between the article and the company.
    /// </summary>
    Task<System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>> ObtenerFormulaOPPorOP(string codarticulo, int codOP, int codempresa, string almacen);
    Task<System.Collections.Generic.List<DetalleOrdenProduccionFormulaDto>> ObtenerFormulaOP(string codarticulo, int codempresa, string almacen);
    Task Modificar(DetalleOrdenProduccionDto input);
    /// <summary>
    /// No line number, so it can only target by order code and company.
    /// </summary>
    Task Eliminar(int codordenproduccion, int codempresa);
}
