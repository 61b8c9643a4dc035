/*
 * Lists a sucursal's cajas, gets one caja as a string by tipo, adds one and reports a bool, and
 * deletes one.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ISucursalCajasService
{
    Task<SucursalCajasTablaDto> ObtenerCajasDeSucursal(SucursalCajasInputDto input);
    Task<string> ObtenerCajaPorTipo(CajaPorTipoInputDto input);
    Task<bool> Agregar(SucursalCajaWriteDto input);
    Task Eliminar(SucursalCajaWriteDto input);
}
