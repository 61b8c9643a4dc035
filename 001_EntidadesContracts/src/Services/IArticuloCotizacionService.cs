/*
 * Declares async reads and writes for an article's cotización records, each keyed by article code
 * and company number. Single-record lookups return a nullable DTO, so callers must handle a
 * missing row.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloCotizacionService
    {
        Task<ArticuloCotizacionDto?> Top1(string codarticulo, int codempresa);
        Task<bool> ExisteReg(string codarticulo, int codempresa);
        Task<ArticuloCotizacionGuardarAtomicoResultDto> GuardarAtomico(ArticuloCotizacionGuardarAtomicoInputDto input);

        /// <summary>
        /// Same single-row lookup as Top1, with codproveedor added as a third key.
        /// </summary>
        Task<ArticuloCotizacionDto?> Top1PorProveedor(string codarticulo, int codempresa, string codproveedor);
        Task<List<ArticuloCotizacionDto>> ObtenerTodos(string codarticulo, int codempresa);
        Task Agregar(ArticuloCotizacionUpsertDto input);
        Task Eliminar(string codarticulo, int codempresa);
    }
}
