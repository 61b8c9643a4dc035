/*
 * Declares the asynchronous contract for documcp2 records. It covers lookups by type and number or
 * by associated document, counts, positions, listings, numbering, add, modify, delete, duplicate
 * checks, balance updates, annul and activate toggles, and retention creation. Return types are
 * spelled System.Threading.Tasks.Task because the file imports only the DTO namespace. Most
 * members take codempresa, so most operations apply to one company.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDocumcp2Service
{
    System.Threading.Tasks.Task<Documcp2Dto> Top1ByTipoNumero(string tipodoc, int numero, int codempresa);
    System.Threading.Tasks.Task<Documcp2Dto> Top1ByAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    System.Threading.Tasks.Task<int> CantReg(int codempresa);
    /// <summary>
    /// Takes the document triple plus registrospagina as the page size used to report the position.
    /// </summary>
    System.Threading.Tasks.Task<Documcp2PosicionDto> ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerTodos(int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerTodosTipoDoc(string tipo, int codempresa);
    /// <summary>
    /// The pending-document queries all end with codproveedor and codempresa. The plain,
    /// PlacaTransporte, CajaChica and SinFactura variants take codpago first, and RIMUN and RIVA
    /// take their own codes. ISLR takes only supplier and company, while ISLR2 and ISLR3 also take
    /// codretencion and codcompra.
    /// </summary>
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<bool> ExisteReg(string tipodoc, int numero, int codempresa);
    /// <summary>
    /// Agregar and Modificar both take the full Documcp2Dto rather than separate add and modify
    /// inputs.
    /// </summary>
    System.Threading.Tasks.Task Agregar(Documcp2Dto input);
    System.Threading.Tasks.Task<int> ObtenerNumero(string tipodoc, int codempresa);
    System.Threading.Tasks.Task Modificar(Documcp2Dto input);
    System.Threading.Tasks.Task Eliminar(string tipodoc, int numero, int codempresa);
    /// <summary>
    /// EstaRepetido and EstaRepetido_10 take identical arguments and both return an int rather than
    /// a bool.
    /// </summary>
    System.Threading.Tasks.Task<int> EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa);
    System.Threading.Tasks.Task<int> EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa);
    /// <summary>
    /// ActualizarSaldo is the only write here with its own dedicated input DTO.
    /// </summary>
    System.Threading.Tasks.Task ActualizarSaldo(Documcp2ActualizarSaldoInputDto input);
    System.Threading.Tasks.Task<string> CodigoImpuestoExento();
    System.Threading.Tasks.Task<bool> ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    System.Threading.Tasks.Task<bool> ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    /// <summary>
    /// These two take the three-part document key, while the Aso pair below takes the four-part
    /// associated key used by ExisteRegAsociado.
    /// </summary>
    System.Threading.Tasks.Task AnularDocumcc(string tipodoc, int numerodoc, int codempresa);
    System.Threading.Tasks.Task ActivarDocumcc(string tipodoc, int numerodoc, int codempresa);
    System.Threading.Tasks.Task AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    System.Threading.Tasks.Task ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc);
    /// <summary>
    /// Returns a Documcp2CrearRetencionResultDto, whereas SpCrearRetencioncxc in IDocumccService
    /// returns a plain string.
    /// </summary>
    System.Threading.Tasks.Task<Documcp2CrearRetencionResultDto> spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa);
    /// <summary>
    /// Selects by codpago and company rather than by document type.
    /// </summary>
    System.Threading.Tasks.Task<int> ObtenerNumeroAdelanto(int codpago, int codempresa);
}
