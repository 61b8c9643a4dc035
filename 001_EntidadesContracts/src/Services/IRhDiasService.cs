/*
 * Async contract for RhDiasDto records keyed by a date and company. It has a single fetch that may
 * return null, a count, an existence check, and full, per-year and criterio-string lists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhDiasService
{
    Task<RhDiasDto?> Top1(DateTime fecha, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<bool> ExisteReg(DateTime fecha, int codempresa);
    Task<List<RhDiasListaDto>> ObtenerTodos(int codempresa);
    Task<List<RhDiasDto>> ObtenerPorAnio(int anio, int codempresa);
    Task<List<RhDiasDto>> ObtenerTodosCriterio(string criterio, int codempresa);
    Task Agregar(RhDiasDto input);
    /// <summary>
    /// Takes the current key (fechaKey, codempresaKey) apart from the new values in input, so the
    /// stored date and company can differ from input's.
    /// </summary>
    Task Modificar(DateTime fechaKey, int codempresaKey, RhDiasDto input);
    Task Eliminar(DateTime fecha, int codempresa);
}
