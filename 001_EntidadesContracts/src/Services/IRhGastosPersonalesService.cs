/*
 * Async contract for RhGastosPersonalesDto keyed by employee, year and company, with per-employee
 * and per-year GalvefenTablaDto listings. Task is written fully qualified because no using imports
 * System.Threading.Tasks.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhGastosPersonalesService
{
    System.Threading.Tasks.Task<RhGastosPersonalesDto> Top1Async(string codempleado, int anio, int codempresa);
    System.Threading.Tasks.Task<bool> ExisteRegAsync(string codempleado, int anio, int codempresa);
    System.Threading.Tasks.Task<GalvefenTablaDto> ObtenerPorEmpleadoAsync(string codempleado, int codempresa);
    System.Threading.Tasks.Task<GalvefenTablaDto> ObtenerPorAnioAsync(int anio, int codempresa);
    System.Threading.Tasks.Task AgregarAsync(RhGastosPersonalesDto input);
    System.Threading.Tasks.Task ModificarAsync(RhGastosPersonalesDto input);
    System.Threading.Tasks.Task EliminarAsync(string codempleado, int anio, int codempresa);
}
