/*
 * Declares async access to article-by-price-list rows, keyed by article code, codlista and company
 * number. Reads return typed DTOs, some nullable, and CantReg returns an int count per company.
 * Writes take one DTO each, and the bulk import returns a result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
namespace Entidades.Contracts.Services
{
    public interface IArticuloListaPrecioService
    {
        Task<ArticuloListaPrecioDto?> Top1(string codarticulo, string codlista, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<List<ArticuloListaPrecioConListaDto>> ObtenerTodosPorArticulo(string codarticulo, int codempresa);
        Task<List<ArticuloListaPrecioObtenerTodosDto>> ObtenerTodos(int codempresa);
        Task<List<ArticuloListaPrecioObtenerTodosDto>> ObtenerTodosPrecio1(int codempresa);
        Task<List<ArticuloListaPrecioCodLista_PrecioDto>> ObtenerPrecios(string codarticulo, int codempresa);
        Task<List<ArticuloListaPrecioPrecio_IceDto>> ObtenerPrecios2(string codarticulo, int codempresa);

        Task<bool> ExisteReg(string codarticulo, string codlista, int codempresa);
        /// <summary>
        /// Takes a price as a double together with the article and company, and returns a nullable
        /// DTO, so a null result has to be handled.
        /// </summary>
        Task<ArticuloListaPrecioVerificaPreciosDto?> VerificaPrecios(string codarticulo, double precio, int codempresa);
        Task Agregar2(ArticuloListaPrecioAgregar2Dto input);
        Task AgregarPrecios(ArticuloListaPrecioAgregarPreciosDto input);
        Task Modificar(ArticuloListaPrecioModificarDto input);

        /// <summary>
        /// Accepts a whole list of import items and returns ImportarCatalogoResultDto, the same
        /// result type that the medida import uses.
        /// </summary>
        Task<ImportarCatalogoResultDto> ImportarDetalleListaAtomico(List<ArticuloListaPrecioImportItemDto> items);
        /// <summary>
        /// Eliminar needs the codlista to remove one row. EliminarPorArticulo has no codlista and
        /// takes only the article code and company.
        /// </summary>
        Task Eliminar(string codarticulo, string codlista, int codempresa);
        Task EliminarPorArticulo(string codarticulo, int codempresa);
    }
}
