/*
 * Declares async access to article fracción rows, keyed by article code, codmedida and company
 * number. Queries return several DTO shapes (full rows, medida views, combo items), while Agregar
 * and Modificar share one upsert DTO. The existence checks answer with a bool only.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloFraccionService
    {
        Task<ArticuloFraccionDto?> Top1(string codarticulo, string codmedida, int codempresa);
        /// <summary>
        /// Lists rows for the whole company. The next method narrows the list to one article code.
        /// </summary>
        Task<List<ArticuloFraccionDto>> ObtenerTodos(int codempresa);
        Task<List<ArticuloFraccionDto>> ObtenerTodosByArticulo(string codarticulo, int codempresa);
        Task<List<ArticuloFraccionMedidaDto>> ObtenerTodos2(string codarticulo, int codempresa);
        Task<List<ArticuloFraccionMedidaDto>> ObtenerTodos2Decimales(string codarticulo, int codempresa);
        Task<List<ArticuloFraccionMedidaListDto>> ObtenerMedidas(string codarticulo, int codempresa);
        Task<List<ArticuloFraccionCboDto>> CboFraccion(string codarticulo, int codempresa);
        /// <summary>
        /// ExisteReg needs the codmedida, while ExisteRegAlguno drops it and takes only article
        /// code and company.
        /// </summary>
        Task<bool> ExisteReg(string codarticulo, string codmedida, int codempresa);
        Task<bool> ExisteRegAlguno(string codarticulo, int codempresa);
        /// <summary>
        /// Takes one aggregate input and returns a result DTO instead of bool, so callers read the
        /// outcome from that result.
        /// </summary>
        Task<ArticuloFraccionGuardarAtomicoResultDto> GuardarAtomico(ArticuloFraccionGuardarAtomicoInputDto input);

        Task Agregar(ArticuloFraccionUpsertDto input);
        Task Modificar(ArticuloFraccionUpsertDto input);

    }
}
