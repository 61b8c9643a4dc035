/*
 * Declares async reads and writes for activo records keyed by a codactivo string and an int
 * codempresa. It also declares paged listing, a position lookup and two report queries that return
 * lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IActivoService
{
    Task<ActivoDto> Top1(string codactivo, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<ActivoDto>> ObtenerTodos(int codempresa);
    Task<ActivoPaginadoResultDto> ObtenerTodosPaginado(ActivoPaginadoInputDto input);
    /// <summary>
    /// ObtenerPosicion takes a registrosPagina count in addition to the key and returns an
    /// ActivoPosicionDto.
    /// </summary>
    Task<ActivoPosicionDto> ObtenerPosicion(string codactivo, int codempresa, int registrosPagina);
    Task<bool> ExisteReg(string codactivo, int codempresa);
    Task<bool> TieneDepreciaciones(string codactivo, int codempresa);
    Task Agregar(ActivoDto input);
    Task Modificar(ActivoDto input);
    Task Eliminar(string codactivo, int codempresa);
    Task<List<ActivoDto>> Buscar(ActivoBuscarInputDto input);
    Task<List<ActivoReporteDto>> ObtenerReporteActivos(int codempresa);
    /// <summary>
    /// The depreciation report takes mes before anio, both as ints, followed by codempresa.
    /// </summary>
    Task<List<ActivoDepreciacionReporteDto>> ObtenerReporteDepreciacion(int mes, int anio, int codempresa);
}
