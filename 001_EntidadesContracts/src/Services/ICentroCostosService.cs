/*
 * Declares async lookups, combo and grid lists, search and writes for records keyed by a
 * codcentrocostos string and codempresa; the writes take CentroCostosWriteDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICentroCostosService
{
    Task<CentroCostosDto> Top1(string codcentrocostos, int codempresa);
    Task<List<CentroCostosDto>> ObtenerTodos(int codempresa);
    /// <summary>
    /// Cbo, ObtenerCentros and CboCentros all return CentroCostosCboDto lists for a codempresa, so
    /// their signatures alone do not tell them apart.
    /// </summary>
    Task<List<CentroCostosCboDto>> Cbo(int codempresa);
    Task<List<CentroCostosCboDto>> ObtenerCentros(int codempresa);
    Task<List<CentroCostosGridDto>> ObtenerTodosGridControl(int codempresa);
    Task<List<CentroCostosCboDto>> CboCentros(int codempresa);
    Task<bool> ExisteReg(string codcentrocostos, int codempresa);
    Task<List<CentroCostosBuscarDto>> Buscar(CentroCostosBuscarInputDto input);
    Task<int> CantReg(int codempresa);
    Task Agregar(CentroCostosWriteDto input);
    Task Modificar(CentroCostosWriteDto input);
    Task Eliminar(string codcentrocostos, int codempresa);
}
