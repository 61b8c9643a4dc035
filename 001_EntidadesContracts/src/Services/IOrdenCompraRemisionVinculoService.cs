using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IOrdenCompraRemisionVinculoService
    {
        // Vincula una remisión a una OC
        Task VincularOrden(VincularOrdenInputDto input);

        // Desvincula una remisión de una OC
        Task DesvincularPorOrden(DesvincularPorOrdenInputDto input);

        // Lista remisiones vinculadas a una orden
        Task<OrdenCompraRemisionVinculoTablaDto> ListarPorOrden(ListarPorOrdenInputDto input);

        // Obtiene el codordenvinculada para descripcion OC
        Task<int> ObtenerCodordenVinculada(CodordenVinculadaInputDto input);

        // Obtiene proveedorprincipal y sucursal de una remisión para la OC
        Task<OrdenCompraRemisionVinculoTablaDto> ObtenerInfoParaDescripcionOC(InfoDescripcionOCInputDto input);

        // Obtiene remisiones disponibles de un proveedor
        Task<OrdenCompraRemisionVinculoTablaDto> ListarDisponibilidad(ListarDisponibilidadRemisionInputDto input);
    }
}
