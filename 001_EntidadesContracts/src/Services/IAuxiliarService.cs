/*
 * Declares async lookups, combo lists and writes for records keyed by a codigo with up to two type
 * strings, tipo1 and tipo2, within a codempresa. Reads come back as AuxiliarDto, as combo rows or
 * as a string. Agregar and Modificar take a separate AuxiliarWriteDto instead of AuxiliarDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAuxiliarService
{
    Task<AuxiliarDto> Top1(string codigo, string tipo1, int codempresa);
    Task<AuxiliarDto> Top1ConTipo2(string codigo, string tipo1, string tipo2, int codempresa);
    Task<AuxiliarDto> Top1PorDescripcion(string codigo, string tipo1, string tipo2, string descripcion, int codempresa);
    Task<int> CantReg(string tipo1, int codempresa);
    Task<bool> ExisteReg(string codigo, string tipo1, int codempresa);
    Task<bool> ExisteRegPronosticos(string codigo, string tipo1, int codempresa);
    Task<List<AuxiliarDto>> ObtenerTodos(string tipo1, int codempresa);
    Task<List<AuxiliarDto>> ObtenerTodos2(string tipo1, string tipo2, int codempresa);
    Task<List<AuxiliarDto>> ObtenerTodos3(string descripcion, string tipo1, string tipo2, int codempresa);
    Task<List<AuxiliarCboDto>> Cbo1(string tipo1, int codempresa);
    Task<List<AuxiliarCboDto>> CboAuxContable(string tipo1, int codempresa);
    /// <summary>
    /// CboPaises and ObtenerDestinos take no arguments, unlike every other member here, each of
    /// which takes at least tipo1 or an input DTO.
    /// </summary>
    Task<List<AuxiliarCboDto>> CboPaises();
    Task<List<AuxiliarCboDto>> ObtenerDestinos();
    Task<List<AuxiliarCboDto>> Cbo2(string tipo1, string tipo2, int codempresa);
    /// <summary>
    /// Cbo3 returns AuxiliarCboProvinciaDto rows, not the AuxiliarCboDto used by the other combo
    /// methods, and it also takes a descripcion.
    /// </summary>
    Task<List<AuxiliarCboProvinciaDto>> Cbo3(string descripcion, string tipo1, string tipo2, int codempresa);
    Task<string> ObtenerUltnum(string tipo1, int codempresa);
    Task<List<AuxiliarDto>> Buscar(AuxiliarBuscarInputDto input);
    Task Agregar(AuxiliarWriteDto input);
    Task Modificar(AuxiliarWriteDto input);
    Task Eliminar(string codigo, string tipo1, int codempresa);
}
