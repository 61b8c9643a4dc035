/*
 * Declares read-only per-company report queries, almost all returning GalvefenTablaDto tables.
 * Periods come in two forms. Monthly queries take mes and anio as strings, while the Semestral
 * ones and ObtenerAvisosRetencionesCompras take int mes1 and mes2 plus a string anio. Sales
 * queries also take tipo1 and tipo2 filters.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGalvefenService
{
    /// <summary>
    /// Besides the month and year strings, this takes the int verGALVEFEN.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerCompras(int codempresa, string mes, string anio, int verGALVEFEN);
    /// <summary>
    /// CargaVentas and CargarResumenVentas take the year as ano plus an int semestre.
    /// CargarResumenVentas returns its own summary DTO instead of a table.
    /// </summary>
    Task<GalvefenTablaDto> CargaVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre);
    Task<GalvefenResumenVentasDto> CargarResumenVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre);
    /// <summary>
    /// Takes mes and codcliente but no year. The semestral variant takes int months instead.
    /// </summary>
    Task<GalvefenTablaDto> CargaFormaPago(int codempresa, string mes, string codcliente);
    Task<GalvefenTablaDto> CargaFormaPagoSemestral(int codempresa, int mes1, int mes2, string codcliente);
    /// <summary>
    /// Selects a single purchase by codcompra.
    /// </summary>
    Task<GalvefenTablaDto> CargaFormaPagoCompra(int codempresa, int codcompra);
    Task<GalvefenTablaDto> ObtenerTotalesVentasElectronicas(int codempresa, string mes, string anio);
    Task<GalvefenTablaDto> ObtenerTotalesNC(int codempresa, string mes, string anio);
    Task<GalvefenTablaDto> ObtenerTotalCompras(int codempresa, string mes, string anio);
    Task<GalvefenTablaDto> ObtenerTotalComprasSemestral(int codempresa, int mes1, int mes2, string anio);
    Task<GalvefenTablaDto> ObtenerTotalRet(int codempresa, string mes, string anio);
    Task<GalvefenTablaDto> ObtenerTotalRetSemestral(int codempresa, int mes1, int mes2, string anio);
    /// <summary>
    /// Uses the int mes1 and mes2 range even though its name lacks Semestral.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerAvisosRetencionesCompras(int codempresa, int mes1, int mes2, string anio);
    Task<GalvefenTablaDto> ObtenerTotalRetSemestralVentas(int codempresa, int mes1, int mes2, string anio);
    /// <summary>
    /// Monthly sales retentions add the tipo1 and tipo2 filters used by CargaVentas.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerTotalRetVtas(int codempresa, string mes, string anio, string tipo1, string tipo2);
    Task<GalvefenTablaDto> Obteneranulados(int codempresa, string mes, string anio);
    Task<GalvefenTablaDto> ObteneranuladosSemestral(int codempresa, int mes1, int mes2, string anio);
    Task<GalvefenTablaDto> ObtenerSustento(int codempresa, string mes, string anio);
    Task<GalvefenTablaDto> ObtenerSustentoSemestral(int codempresa, int mes1, int mes2, string anio);
}
