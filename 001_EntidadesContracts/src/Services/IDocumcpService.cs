/*
 * Declares the asynchronous contract for documcp records. It covers lookups, counts, positions,
 * full, filtered and paged listings, supplier linking, pending-document queries, duplicate and
 * existence checks, numbering, several add and modify variants, balance updates, annul and
 * activate toggles, and retention creation. Many signatures spell out Entidades.Contracts.Dtos
 * even though that namespace is imported, so both forms name the same types. Most members take
 * codempresa, so most operations apply to one company.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDocumcpService
{
    Task<Entidades.Contracts.Dtos.DocumcpDto> Top1ByTipoNumero(string tipodoc, int numero, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpDto> Top1ByAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task<int> CantReg(int codempresa);
    /// <summary>
    /// registrospagina is the page size for which the position is reported, and paging in
    /// ObtenerTodosPaginado takes that same kind of value.
    /// </summary>
    Task<Entidades.Contracts.Dtos.DocumcpPosicionDto> ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerTodos(int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerTodosTipoDoc(string tipo, int codempresa);
    /// <summary>
    /// Takes the requested page and the page size as separate integers after the company.
    /// </summary>
    Task<Entidades.Contracts.Dtos.DocumcpPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
    /// <summary>
    /// The only method here with the Async suffix besides AgregarAtomicoAsync. It wraps its
    /// arguments and result in dedicated DTOs.
    /// </summary>
    Task<DocumcpVincularProveedorResultDto> VincularProveedorADELAsync(DocumcpVincularProveedorInputDto input);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerTodos2Tipo(int codempresa);
    /// <summary>
    /// Takes only the company, with no supplier or payment filter.
    /// </summary>
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerPendientesGlobalFACT_PROVI(int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa);
    /// <summary>
    /// ObtenerDocumentosPendientesSP has the same signature as ObtenerDocumentosPendientes, so
    /// callers can switch between the two without changing arguments.
    /// </summary>
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesSP(int codpago, string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa);
    /// <summary>
    /// ISLR takes only supplier and company. ISLR2 and ISLR3 add codretencion and codcompra ahead
    /// of them.
    /// </summary>
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa);
    Task<Entidades.Contracts.Dtos.DocumcpTablaDto> ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa);
    Task<bool> ExisteReg(string tipodoc, int numero, int codempresa);
    /// <summary>
    /// EstaRepetido and EstaRepetido_10 share one signature and return an int, not a bool.
    /// </summary>
    Task<int> EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa);
    Task<int> EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa);
    Task<bool> ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task<bool> ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    /// <summary>
    /// Agregar and AgregarSP take the same input DTO. Agregar completes with no value, while
    /// AgregarSP returns an int.
    /// </summary>
    Task Agregar(Entidades.Contracts.Dtos.DocumcpAgregarInputDto input);
    /// <summary>
    /// Takes a list of the same input DTO as Agregar and returns one ImportarCatalogoResultDto for
    /// the whole list.
    /// </summary>
    System.Threading.Tasks.Task<Entidades.Contracts.Dtos.ImportarCatalogoResultDto> ImportarAtomico(
        System.Collections.Generic.List<Entidades.Contracts.Dtos.DocumcpAgregarInputDto> items);
    Task Modificar(Entidades.Contracts.Dtos.DocumcpModificarInputDto input);
    Task Eliminar(string tipodoc, int numero, int codempresa);
    Task ActualizarSaldo(Entidades.Contracts.Dtos.DocumcpActualizarSaldoInputDto input);
    Task<DocumcpAtomicoResultDto> AgregarAtomicoAsync(DocumcpAtomicoInputDto input);
    /// <summary>
    /// ObtenerNumero_Otros shares ObtenerNumero's signature and return type.
    /// </summary>
    Task<int> ObtenerNumero(string tipodoc, int codempresa);
    Task<int> ObtenerNumero_Otros(string tipodoc, int codempresa);
    /// <summary>
    /// Despite the Aso suffix, this pair takes the three-part document key. The Documcp pair below
    /// takes the four-part associated key.
    /// </summary>
    Task AnularDocumccAso(string tipodoc, int numerodoc, int codempresa);
    Task ActivarDocumccAso(string tipodoc, int numerodoc, int codempresa);
    Task AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    Task ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    /// <summary>
    /// Returns a DocumcpCrearRetencionResultDto built from the document type, code and company.
    /// </summary>
    Task<Entidades.Contracts.Dtos.DocumcpCrearRetencionResultDto> spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa);
    Task<int> ObtenerNumeroAdelanto(int codpago, int codempresa);
    Task<int> AgregarSP(Entidades.Contracts.Dtos.DocumcpAgregarInputDto input);
    /// <summary>
    /// ModificarSP takes DocumcpAgregarInputDto, not the DocumcpModificarInputDto used by
    /// Modificar.
    /// </summary>
    Task ModificarSP(Entidades.Contracts.Dtos.DocumcpAgregarInputDto input);
    Task<string> CodigoImpuestoExento();
}
