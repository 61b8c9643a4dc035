/*
 * Declares the asynchronous contract for cotizaciones. Reads take a company code, and Agregar,
 * Modificar, ActualizaStatus and AgregarCotizacionAtomica take a single DTO instead. Lists come
 * back as typed DTO lists, paging returns CotizacionPaginadoResultDto, and ObtenerPosicion returns
 * CotizacionPosicionDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICotizacionService
{
    Task<CotizacionDto> Top1(int codcotizacion, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<System.Collections.Generic.List<CotizacionListaDto>> ObtenerTodos(int codempresa);
    Task<System.Collections.Generic.List<CotizacionCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
    /// <summary>
    /// Has the same signature and return type as ObtenerTodosCriterio.
    /// </summary>
    Task<System.Collections.Generic.List<CotizacionCriterioDto>> ObtenerTodosCriterioM(string criterio, int codempresa);
    Task<CotizacionPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
    /// <summary>
    /// Takes the same paging arguments as ObtenerTodosPaginado, preceded by two strings, strsql and
    /// strsql2.
    /// </summary>
    Task<CotizacionPaginadoResultDto> ObtenerTodosPaginadoBusqueda(
        string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina);
    Task<bool> ExisteReg(int codcotizacion, int codempresa);
    Task Agregar(CotizacionDto input);
    Task<int> ObtenerNumero(int codempresa);
    Task<CotizacionPosicionDto> ObtenerPosicion(int codcotizacion, int codempresa, int registrospagina);
    Task Modificar(CotizacionDto input);
    /// <summary>
    /// Takes one input DTO rather than the loose status, key and company arguments used by
    /// Cotizacion2.
    /// </summary>
    Task ActualizaStatus(CotizacionActualizaStatusInputDto input);
    Task Eliminar(int codcotizacion, int codempresa);
    Task AnularCotizacion(int codcotizacion, int codempresa);
    Task ProcesarCotizacion(int codcotizacion, int codempresa);
    Task<bool> ExisteFacturaRelacionado(int codfactura, int codempresa);
    Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa);
    /// <summary>
    /// Takes one input DTO and returns its own result DTO, not a bare key.
    /// </summary>
    Task<CotizacionAtomicoResultDto> AgregarCotizacionAtomica(CotizacionAtomicoInputDto input);
}
