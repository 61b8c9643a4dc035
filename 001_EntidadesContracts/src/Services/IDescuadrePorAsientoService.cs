/*
 * Declares asynchronous listing of descuadres by anio, mes, company code and a seccion string,
 * plus four calls that each take one input DTO. RecontabilizarDocumento and SimularContabilizacion
 * share DescuadreDocumentoInputDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDescuadrePorAsientoService
{
    Task<DescuadrePorAsientoTablaDto> Listar(int anio, int mes, int codempresa, string seccion);
    /// <summary>
    /// Returns the same table DTO type as Listar.
    /// </summary>
    Task<DescuadrePorAsientoTablaDto> Reparar(DescuadrePorAsientoRepararInputDto input);
    Task<DescuadreAccionResultDto> RecontabilizarDocumento(DescuadreDocumentoInputDto input);
    Task<DescuadrePropuestaAsientoDto> SimularContabilizacion(DescuadreDocumentoInputDto input);
    Task<DescuadreAccionResultDto> ContabilizarAsientoEditado(DescuadreAsientoEditadoInputDto input);
}
