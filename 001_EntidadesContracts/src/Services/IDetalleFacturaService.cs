/*
 * Asynchronous contract over invoice detail lines, keyed mostly by invoice code and company. It
 * offers a lookup, a count, ten listing variants with one shared table result, provider-keyed
 * listings with placas, descriptions, cost reads and writes, and a search by date range. Writes
 * return no value.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleFacturaService
{
    Task<DetalleFacturaDto> Top1(int registro, int codfactura, int codempresa);
    Task<int> CantReg(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodos(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosN(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosM(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosNC(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosNC_sinLimite(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscar(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscar2(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscar3(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscarFactM(int codfactura, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerTodosSeleccion(int codfactura, int codempresa);
    /// <summary>
    /// Keyed by a string provider code instead of an invoice code. The two members below share this
    /// shape.
    /// </summary>
    Task<DetalleFacturaTablaDto> ObtenerDetalleConPlacas(string codproveedor, int codempresa);
    Task<DetalleFacturaTablaDto> ObtenerDetalleConPlacasSinUso(string codproveedor, int codempresa);
    /// <summary>
    /// The two dates are passed as strings, so their format must match what the implementation
    /// expects.
    /// </summary>
    Task<DetalleFacturaTablaDto> ObtenerDetalleConPlacasUnico(string codproveedor, string fecha1, string fecha2, int codempresa);
    /// <summary>
    /// Takes only the company code, so the list covers the whole company.
    /// </summary>
    Task<System.Collections.Generic.List<DetalleFacturaDescripcionesDto>> ObtenerDescripciones(int codempresa);
    Task Agregar(DetalleFacturaDto input);
    /// <summary>
    /// Uses its own input DTO, unlike Agregar and AgregarFM, which take the full line DTO.
    /// </summary>
    Task AgregarM(DetalleFacturaAgregarMInputDto input);
    Task AgregarFM(DetalleFacturaDto input);
    Task Modificar(DetalleFacturaDto input);
    /// <summary>
    /// Puts the company code first, ahead of the two string dates, unlike most members here.
    /// </summary>
    System.Threading.Tasks.Task<System.Collections.Generic.List<FacturaBusquedaDto>> BuscarFacturasPorRango(int codempresa, string fecha1, string fecha2);
    System.Threading.Tasks.Task<System.Collections.Generic.List<DetalleFacturaCostoDto>> ObtenerCostos(int codfactura, int codempresa);
    /// <summary>
    /// Takes a dedicated input DTO and returns no value.
    /// </summary>
    System.Threading.Tasks.Task ActualizarCosto(ActualizarCostoInputDto input);
    Task Eliminar(int codfactura, int codempresa);
}
