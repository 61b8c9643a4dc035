/*
 * Asynchronous contract over the periods of an ejercicio for a company, with lookups, checks and
 * two company-wide operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleEjercicioService
{
    /// <summary>
    /// Takes only the company code and returns null when nothing matches.
    /// </summary>
    Task<DetalleEjercicioActivoDto?> ObtenerActivo(int codempresa);
    Task<DetalleEjercicioDto?> Top1(int registro, int ejercicio, int codempresa);
    Task<List<DetalleEjercicioListaDto>> ObtenerTodos(int ejercicio, int codempresa);
    /// <summary>
    /// Checks by month, year and ejercicio instead of a line number.
    /// </summary>
    Task<bool> ExisteReg2(int mes, int anio, int ejercicio, int codempresa);
    Task<bool> EsActivo(int mes, int anio, int ejercicio, int codempresa);
    Task Agregar(DetalleEjercicioDto input);
    Task Eliminar(int ejercicio, int codempresa);
    /// <summary>
    /// Takes only the company code and returns no value.
    /// </summary>
    Task ActualizaEjercicio(int codempresa);
    Task PromediodeVenta(int mes, int anio, int codempresa);
}
