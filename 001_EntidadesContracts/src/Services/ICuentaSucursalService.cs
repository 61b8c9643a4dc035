/*
 * Declares asynchronous access to CuentaSucursalDto rows keyed by codsucursal and a company code.
 * ObtenerTodosCuentas returns a separate grid DTO, and EliminarTodos takes only the company code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICuentaSucursalService
{
    Task<List<CuentaSucursalDto>> ObtenerTodos(int codempresa);
    Task<List<CuentaSucursalGridDto>> ObtenerTodosCuentas(int codempresa);
    Task<List<CuentaSucursalDto>> ObtenerPorSucursal(string codsucursal, int codempresa);
    Task<bool> Existe(string codsucursal, int codempresa);
    Task Agregar(CuentaSucursalDto input);
    Task Actualizar(CuentaSucursalDto input);
    Task Eliminar(string codsucursal, int codempresa);
    Task EliminarTodos(int codempresa);
}
