/*
 * Declares asynchronous operations on PagoSolicitud records keyed by a code and a company number.
 * Besides lookup, count, existence and next-code queries, records can be listed whole, per
 * supplier or by a criterion string, or paged through an input DTO that yields a paged result DTO.
 * Agregar and Modificar take the same DTO type that Top1 returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPagoSolicitudService
{
    Task<PagoSolicitudDto> Top1(int codigo, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<bool> ExisteReg(int codigo, int codempresa);
    Task<int> SiguienteCodigo(int codempresa);
    Task<List<PagoSolicitudListaDto>> ObtenerTodos(int codempresa);
    Task<List<PagoSolicitudDto>> ObtenerPorProveedor(string codproveedor, int codempresa);
    Task<List<PagoSolicitudDto>> ObtenerTodosCriterio(string criterio, int codempresa);
    Task<PagoSolicitudPaginadoResultDto> ObtenerTodosPaginado(PagoSolicitudPaginadoInputDto input);
    Task Agregar(PagoSolicitudDto input);
    Task Modificar(PagoSolicitudDto input);
    Task Eliminar(int codigo, int codempresa);
}
