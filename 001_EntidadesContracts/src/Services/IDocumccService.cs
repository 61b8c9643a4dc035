/*
 * Declares the asynchronous contract for documcc records. It covers lookups, counts and existence
 * checks, full, filtered and paged listings, numbering, several add and modify variants, deletion,
 * balance updates, annul and activate toggles, and pending-document and invoice-balance queries.
 * Most members take codempresa, so most operations apply to one company. The exceptions are the
 * DTO-based writes, ImportarAtomico and the parameterless CodigoImpuestoExento. Results come back
 * as single DocumccDto records, DocumccTablaDto tables, paged result DTOs, scalars or bare tasks
 * for writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDocumccService
{
    /// <summary>
    /// A record is keyed by the triple tipodoc, numero and codempresa. ExisteReg, Eliminar,
    /// AnularDocumcc and ActivarDocumcc take the same triple.
    /// </summary>
    Task<DocumccDto> Top1ByPk(string tipodoc, int numero, int codempresa);
    /// <summary>
    /// Selects by the tipodocaso and numerodocaso pair plus the wanted tipodoc. ExisteRegAsociado,
    /// ExisteRegAsociado2 and both Aso annul and activate methods take these same four arguments in
    /// the same order.
    /// </summary>
    Task<DocumccDto> Top1ByAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task<int> CantReg(int codempresa);
    Task<DocumccTablaDto> ObtenerTodos(int codempresa);
    Task<DocumccTablaDto> ObtenerTodos2Tipo(int codempresa);
    Task<DocumccTablaDto> ObtenerTodosTipoDoc(string tipo, int codempresa);
    Task<DocumccTablaDto> CuentaCxc(string codcliente, int codempresa);
    Task<DocumccTablaDto> ObtenerDocumentosPendientes(int codcobro, string codcliente, int codempresa);
    Task<DocumccTablaDto> ObtenerPendientesGlobalFACTCXC(int codempresa, string cat1, string cat2);
    /// <summary>
    /// Takes the requested page and the page size as separate integers. The Busqueda variant passes
    /// its paging and search criteria in one input DTO, and both return the same paged result type.
    /// </summary>
    Task<DocumccPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginaSolicitada, int registrosPagina);
    Task<DocumccPaginadoResultDto> ObtenerTodosPaginadoBusqueda(DocumccPaginadoBusquedaInputDto input);
    Task<bool> ExisteReg(string tipodoc, int numero, int codempresa);
    Task<bool> ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task<bool> ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task<int> ObtenerNumero(string tipodoc, int codempresa);
    Task<int> ObtenerNumeroADEL(string tipodoc, int codempresa);
    /// <summary>
    /// Takes the document triple plus registrosPagina, so the position it reports depends on the
    /// page size the caller passes.
    /// </summary>
    Task<DocumccPosicionDto> ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrosPagina);
    /// <summary>
    /// Agregar completes with no value, while AgregarSP takes the same input DTO and returns an
    /// int. A caller that needs that int must use AgregarSP.
    /// </summary>
    Task Agregar(DocumccAgregarInputDto input);
    /// <summary>
    /// Takes a list of the same input DTO that Agregar uses and returns one
    /// ImportarCatalogoResultDto for the whole list.
    /// </summary>
    Task<ImportarCatalogoResultDto> ImportarAtomico(List<DocumccAgregarInputDto> items);
    Task<int> AgregarSP(DocumccAgregarInputDto input);
    /// <summary>
    /// Modificar and ModificarSP share DocumccModificarInputDto. ModificarNCI and
    /// ActualizarTipoFactura each have their own input DTO.
    /// </summary>
    Task Modificar(DocumccModificarInputDto input);
    Task ModificarSP(DocumccModificarInputDto input);
    Task ModificarNCI(DocumccModificarNCIInputDto input);
    Task ActualizarTipoFactura(DocumccActualizarTipoFacturaInputDto input);
    Task Eliminar(string tipodoc, int numero, int codempresa);
    Task ActualizarSaldo(DocumccActualizarSaldoInputDto input);
    /// <summary>
    /// Unlike Agregar, this method uses its own atomic input and result DTOs.
    /// </summary>
    Task<DocumccAtomicoResultDto> AgregarAtomicoAsync(DocumccAtomicoInputDto input);
    Task<string> CodigoImpuestoExento();
    Task<DocumccTablaDto> ActualizarCxC(string codcliente, int codempresa);
    Task<DocumccTablaDto> ObtenerDocumentosPendientesRet(int codRetencion, string codcliente, int codempresa);
    /// <summary>
    /// Annul and activate come in matching pairs, either by the three-part document key or by the
    /// four-part associated key.
    /// </summary>
    Task AnularDocumcc(string tipodoc, int numerodoc, int codempresa);
    Task ActivarDocumcc(string tipodoc, int numerodoc, int codempresa);
    Task AnularDocumccAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task ActivarDocumccAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    /// <summary>
    /// Takes the document triple plus nroretiva and returns a string.
    /// </summary>
    Task<string> SpCrearRetencioncxc(string tipodoc, int coddoc, int codempresa, string nroretiva);
    /// <summary>
    /// Both saldo queries return a double. ObtenerSaldoFactura_2 takes the same arguments as
    /// ObtenerSaldoFactura but returns a table instead.
    /// </summary>
    Task<double> ObtenerSaldoPendiente(string codcliente, int codempresa);
    Task<DocumccTablaDto> ObtenerDocumentosPendientesPositivos(string codcliente, int codempresa);
    Task<double> ObtenerSaldoFactura(int numero, int codempresa);
    Task<DocumccTablaDto> ObtenerSaldoFactura_2(int numero, int codempresa);
    /// <summary>
    /// Unlike the other queries, this one returns a list of tables, with the invoice selected by
    /// codfactura.
    /// </summary>
    Task<List<DocumccTablaDto>> VerificarRetencionesFactura(int codempresa, int codfactura);
    Task<DocumccTablaDto> ReconstruirSaldoFactura(int codempresa, int codfactura);
}
