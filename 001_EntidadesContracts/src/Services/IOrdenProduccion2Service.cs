/*
 * Declares the lifecycle of a production order. The order is saved, then released, and
 * consumption, MOD and CIF, receipt, closing, posting and cancellation are each recorded, with
 * every step returning the same atomic result DTO. The read members return the order rows and
 * their materials, MOD, CIF, receipts and variances, plus variances across a date range.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    /// <summary>Orden de Producción v2 (tablas produccionordend/detalle/mod/cif/entrada/varianza).</summary>
    public interface IOrdenProduccion2Service
    {
        /// <summary>Guarda la orden y su fórmula en UNA sola transacción (anti race-condition por MAX).</summary>
        Task<Op2AtomicoResultDto> GuardarOrdenAtomica(Op2AtomicoInputDto input);
        Task<Op2AtomicoResultDto> Liberar(int codempresa, int codorden);
        /// <summary>
        /// Consumption arrives as a list of lines for one order.
        /// </summary>
        Task<Op2AtomicoResultDto> RegistrarConsumo(int codempresa, int codorden, List<Op2ConsumoMaterialDto> lineas);
        /// <summary>
        /// MOD and CIF are passed as two separate lists in one call.
        /// </summary>
        Task<Op2AtomicoResultDto> RegistrarManoObraCif(int codempresa, int codorden, List<Op2ModRealDto> mod, List<Op2CifRealDto> cif);
        /// <summary>
        /// cantidadtotal is a decimal total for the order.
        /// </summary>
        Task<Op2AtomicoResultDto> Recepcionar(int codempresa, int codorden, decimal cantidadtotal);
        Task<Op2AtomicoResultDto> Cerrar(int codempresa, int codorden);
        Task<Op2AtomicoResultDto> Contabilizar(int codempresa, int codorden);
        Task<Op2AtomicoResultDto> Anular(int codempresa, int codorden);

        Task<List<Op2FilaDto>> ObtenerTodos(int codempresa);
        Task<Op2FilaDto> ObtenerPorCodigo(int codempresa, int codorden);
        Task<List<Op2MaterialDto>> ObtenerMateriales(int codempresa, int codorden);
        Task<List<Op2ModDto>> ObtenerMOD(int codempresa, int codorden);
        Task<List<Op2CifDto>> ObtenerCIF(int codempresa, int codorden);
        Task<List<Op2EntradaDto>> ObtenerEntradas(int codempresa, int codorden);
        Task<List<Op2VarianzaDto>> ObtenerVarianzas(int codempresa, int codorden);
        /// <summary>
        /// desde and hasta bound the period, with no order code, so variances span the whole
        /// company.
        /// </summary>
        Task<List<Op2VarianzaPeriodoDto>> ObtenerVarianzasPeriodo(int codempresa, System.DateTime desde, System.DateTime hasta);
    }
}
