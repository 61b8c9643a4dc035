/*
 * Async contract for RhAuxiliaresDto records identified by codigo, tipo and company. It offers
 * full, per-tipo, descuento and combo-box lists, and the last number per tipo as a string. It also
 * has a sueldo básico lookup as a double, create, update, ModificarSBU with its own input DTO, and
 * PrepararSistemaNomina with dedicated input and result DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhAuxiliaresService
{
    Task<RhAuxiliaresDto> Top1(string codigo, string tipo, int codempresa);
    Task<List<RhAuxiliaresDto>> ObtenerTodos(int codempresa);
    Task<List<RhAuxiliaresTipoListaDto>> ObtenerTodosPorTipo(string tipo, int codempresa);
    Task<List<RhAuxiliaresDescuentoListaDto>> ObtenerTodosDescuento(string tipo, int codempresa);
    Task<string> ObtenerUltnum(string tipo, int codempresa);
    Task<List<RhAuxiliaresCboDto>> ObtenerAreaCbo(int codempresa);
    Task<double> ObtenerSueldoBasico(int codempresa);
    Task<List<RhAuxiliaresCboDto>> ObtenerCargoCbo(int codempresa);
    Task<List<RhAuxiliaresCboDto>> ObtenerDescuentoCbo(int codempresa);
    Task Agregar(RhAuxiliaresDto input);
    Task Modificar(RhAuxiliaresDto input);
    Task ModificarSBU(RhAuxiliaresModificarSBUInputDto input);
    /// <summary>
    /// Deletes by tipo and company only, with no codigo, whereas Top1 needs all three values to
    /// pick one record.
    /// </summary>
    Task Eliminar(string tipo, int codempresa);
    Task<RhPrepararSistemaNominaResultDto> PrepararSistemaNomina(RhPrepararSistemaNominaInputDto input);
}
