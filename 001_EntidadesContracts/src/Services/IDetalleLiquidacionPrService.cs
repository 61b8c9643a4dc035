/*
 * Asynchronous contract over Pr liquidation lines, keyed by liquidation code and company, with
 * count, table listing, single-line load and writes.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleLiquidacionPrService
{
    Task<int> CantReg(int codliquidacion, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodos(int codliquidacion, int codempresa);
    /// <summary>
    /// The line number comes first, then the liquidation code and company.
    /// </summary>
    Task<DetalleLiquidacionPrDto> CargarPorPK(int registro, int codliquidacion, int codempresa);
    Task Agregar(DetalleLiquidacionPrDto input);
    Task Modificar(DetalleLiquidacionPrDto input);
    Task Eliminar(int codliquidacion, int codempresa);
}
