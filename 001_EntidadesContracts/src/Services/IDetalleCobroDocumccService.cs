/*
 * Declares asynchronous access to DetalleCobroDocumcc rows, addressed either by registro and
 * codcobro or by tipodoc and numero. Reads take a company code, and Agregar takes a DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCobroDocumccService
{
    Task<DetalleCobroDocumccDto> Top1(int registro, int codcobro, int codempresa);
    Task<DetalleCobroDocumccDto> Top1ByDoc(string tipodoc, int numero, int codempresa);
    Task<List<DetalleCobroDocumccListaDto>> ObtenerTodos(int codcobro, int codempresa);
    Task<List<DetalleCobroDocumccCobroFacturaDto>> ObtenerCodCobroporFactura(string tipodoc, int numero, int codempresa);
    /// <summary>
    /// Has the same signature and return type as ObtenerCodCobroporFactura.
    /// </summary>
    Task<List<DetalleCobroDocumccCobroFacturaDto>> ObtenerCodCobroporFacturaSinAnular(string tipodoc, int numero, int codempresa);
    /// <summary>
    /// The three ObtenerCodCajaDesdeFactura* variants share the same signature: tipodoc,
    /// excluirTipo, numero and company code, returning a table DTO.
    /// </summary>
    Task<DetalleCobroDocumccTablaDto> ObtenerCodCajaDesdeFactura(string tipodoc, string excluirTipo, int numero, int codempresa);
    Task<DetalleCobroDocumccTablaDto> ObtenerCodCajaDesdeFacturaBcoCaj(string tipodoc, string excluirTipo, int numero, int codempresa);
    Task<DetalleCobroDocumccTablaDto> ObtenerCodCajaDesdeFacturaDocumcc(string tipodoc, string excluirTipo, int numero, int codempresa);
    Task<bool> ExisteReg(string tipodoc, int numero, int codempresa);
    Task Agregar(DetalleCobroDocumccDto input);
    /// <summary>
    /// codempresa comes before factura here, which is the reverse of the order in most members.
    /// </summary>
    Task ActualizaSaldoDocumento(int codempresa, int factura);
    Task Eliminar(int codcobro, int codempresa);
    /// <summary>
    /// Returns a double keyed by tipodoc and nroorigen, so sums are binary floating point.
    /// </summary>
    Task<double> ObtenerAbonos(string tipodoc, int nroorigen, int codempresa);
}
