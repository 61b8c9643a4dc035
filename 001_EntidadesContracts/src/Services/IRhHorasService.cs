/*
 * Async contract for RhHorasDto records per company, found either by employee, tipo and date or by
 * an int registro. Agregar and EliminarConResultado return an RhHorasTablaDto instead of nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhHorasService
{
    Task<RhHorasDto?> Top1(string codempleado, string tipo, DateTime fecha, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<bool> ExisteReg(int registro, int codempresa);
    Task<List<RhHorasDto>> ObtenerTodos(int codempresa);
    Task<RhHorasTablaDto> ObtenerTodosGrid(int codempresa);
    Task<List<RhHorasDto>> ObtenerPorEmpleado(int codempresa, string codempleado, DateTime fIni, DateTime fFin);
    /// <summary>
    /// Sums hours as a decimal over the fIni to fFin range, matching the range of
    /// ObtenerPorEmpleado.
    /// </summary>
    Task<decimal> SumarHorasEmpleado(int codempresa, string codempleado, DateTime fIni, DateTime fFin);
    /// <summary>
    /// Returns an int registro; registro is the key taken by ExisteReg, Top1ByRegistro and
    /// EliminarConResultado.
    /// </summary>
    Task<int> SiguienteRegistro(int codempresa);
    Task<RhHorasTablaDto> Agregar(RhHorasAgregarInputDto input);
    Task Modificar(RhHorasDto input);
    Task<RhHorasDto?> Top1ByRegistro(int registro, int codempresa);
    Task<RhHorasTablaDto> EliminarConResultado(int registro, int codempresa);
}
