/*
 * Asynchronous contract over MP liquidation lines, keyed by liquidation code and company, with
 * count, table listing, single-line load and writes.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleLiquidacionMPService
{
    Task<int> CantReg(int codliquidacion, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodos(int codliquidacion, int codempresa);
    /// <summary>
    /// The line number comes first, then the liquidation code and company.
    /// </summary>
    Task<DetalleLiquidacionMPDto> CargarPorPK(int registro, int codliquidacion, int codempresa);
    Task Agregar(DetalleLiquidacionMPDto input);
    Task Modificar(DetalleLiquidacionMPDto input);
    Task Eliminar(int codliquidacion, int codempresa);
}
