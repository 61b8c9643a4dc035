/*
 * Declares house-guide invoicing operations. They cover linking and unlinking invoices,
 * confirmation-state lookups, billing-client lookup, to-invoice listings and master weight
 * reconciliation. Several calls take two company codes, one for invoicing and one for origin.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGuiaHouseService
{
    Task<GuiaHouseVincularResultDto> VincularFactura(GuiaHouseVincularInputDto input);
    /// <summary>
    /// Takes the invoicing company, the origin company and a list of int ids, and returns one state
    /// DTO list.
    /// </summary>
    Task<List<GuiaHouseEstadoConfirmacionDto>> ObtenerEstadoConfirmacion(
        int codempresaFactura,
        int codempresaOrigen,
        List<int> ids);
    /// <summary>
    /// Filters by agent id and a date range from desde to hasta, with the same two company codes.
    /// </summary>
    Task<List<GuiaHouseEstadoConfirmacionDto>> ObtenerPorFacturarAgente(
        int codempresaFactura,
        int codempresaOrigen,
        int idAgente,
        DateTime desde,
        DateTime hasta);
    /// <summary>
    /// DesvincularFactura returns the same result type as VincularFactura.
    /// </summary>
    Task<GuiaHouseVincularResultDto> DesvincularFactura(GuiaHouseDesvincularInputDto input);
    Task<GuiaHouseClienteFacturacionDto> ObtenerClienteFacturacion(int idAgencia, int codempresaFactura);
    Task<GalvefenTablaDto> ObtenerGuiasXfacturar(int codempresa, DateTime fechaIni, DateTime fechaFin);
    /// <summary>
    /// Returns one reconciliation DTO for the company's date range.
    /// </summary>
    Task<GuiaMasterConciliacionLibrasDto> ObtenerConciliacionLibrasMaster(
        int codempresa,
        DateTime desde,
        DateTime hasta);
}
