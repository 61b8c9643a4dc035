/*
 * Declares async access to article medida rows, keyed by article code, codmedida and company
 * number. Queries return several typed shapes (rows, lists, presentaciones, precios), and
 * ObtenerOrden returns a plain string. The list import returns ImportarCatalogoResultDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloMedidaService
    {
        Task<ArticuloMedidaDto?> Top1(string codarticulo, string codmedida, int codempresa);
        Task<List<ArticuloMedidaDto>> ObtenerTodos(string codarticulo, int codempresa);
        Task<List<ArticuloMedidaListaDto>> ObtenerMedidas(string codarticulo, int codempresa);
        Task<List<ArticuloMedidaFacturaDto>> ObtenerTodosFactura(int codempresa);
        Task<bool> ExisteReg(string codarticulo, string codmedida, int codempresa);
        Task<bool> ExisteRegAlguno(string codarticulo, int codempresa);
        Task<List<ArticuloMedidaPresentacionDto>> ObtenerPresentaciones(string codarticulo, int codempresa);
        /// <summary>
        /// Returns a plain string instead of a DTO, so callers parse or display the value
        /// themselves.
        /// </summary>
        Task<string> ObtenerOrden(string codarticulo, int codempresa);
        Task<List<ArticuloMedidaPrecioDto>> ObtenerPrecios(string codarticulo, int codempresa);
        Task<List<ArticuloMedidaDto>> ObtenerPreciosFarma(string codarticulo, int codempresa);
        Task Agregar(ArticuloMedidaDto input);
        Task<ImportarCatalogoResultDto> ImportarArticuloMedidaAtomico(List<ArticuloMedidaImportItemDto> items);
        /// <summary>
        /// The two Eliminar overloads differ only by codmedida. This one cannot target a single
        /// medida row, while the three-key overload below can.
        /// </summary>
        Task Eliminar(string codarticulo, int codempresa);
        Task Eliminar(string codarticulo, string codmedida, int codempresa);
    }
}
