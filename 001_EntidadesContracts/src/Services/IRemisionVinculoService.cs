/*
 * Declares asynchronous calls that link remisiones to invoices, each taking one input DTO;
 * IRemisionService also declares ObtenerFacturaVinculadaInfo and AnularRemision, with different
 * parameters and result types.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IRemisionVinculoService
{
    Task<RemisionVinculoTablaDto> Buscar(BuscarRemisionInputDto input);
    Task<RemisionVinculoTablaDto> ObtenerDetalleParaFacturar(DetalleRemisionInputDto input);
    Task<RemisionVinculoTablaDto> ListarPorFactura(ListarPorFacturaInputDto input);
    Task<RemisionVinculoTablaDto> ReporteFacturacion(ReporteFacturacionInputDto input);
    Task<string> ObtenerFacturaVinculadaInfo(FacturaVinculadaInfoInputDto input);
    Task<ResultadoAnularRemisionDto> AnularRemision(AnularRemisionInputDto input);
    /// <summary>
    /// VincularFactura and DesvincularPorFactura return a bare Task with no result.
    /// </summary>
    Task VincularFactura(VincularFacturaInputDto input);
    Task DesvincularPorFactura(DesvincularPorFacturaInputDto input);
}
