/*
 * Defines a purchase-return header and the shapes used to page through purchase returns.
 * DevolucionCompraDto holds the full header with double amounts. The history input carries paging,
 * sort and per-column filters, and each history row holds a reduced view with decimal Total and
 * Saldo. The two result types wrap rows with page counts, and their row lists start empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DevolucionCompraDto
    {
        public int coddevolucioncompra { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        /// <summary>
        /// impuesto5 and tarifaiva5 sit beside impuesto and tarifaiva as a second pair of tax
        /// amount and rate.
        /// </summary>
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public int codnotacredito { get; set; }
        public int codpago { get; set; }

        public string docmodific { get; set; }

        public string factura { get; set; }

        public string autmodific { get; set; }
        public string serie { get; set; }
        public string codsustento { get; set; }

        public string formadepago1 { get; set; }
    }

    public class DevolucionCompraPaginadoResultDto
    {
        public int TotalPaginas { get; set; }

        public List<DevolucionCompraDto> Filas { get; set; } = new();
    }

    public class DevolucionCompraHistorialInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Paging starts at page 1 with 100 rows, sorted by Codigo in DESC order, so a request that
        /// sets only Codempresa still carries paging and sort values.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "Codigo";
        public string OrdenDireccion { get; set; } = "DESC";
        /// <summary>
        /// The text filters, CodigoExacto and FechaExacta are all nullable and start null, so each
        /// filter is unset unless it is given.
        /// </summary>
        public string? FiltroCodigo { get; set; }
        public string? FiltroProveedor { get; set; }
        public string? FiltroFactura { get; set; }
        public string? FiltroSerie { get; set; }
        public string? FiltroNotaCredito { get; set; }
        public string? FiltroEstado { get; set; }
        public string? FiltroComentario { get; set; }
        public int? CodigoExacto { get; set; }
        public DateTime? FechaExacta { get; set; }
        public string? FiltroGlobal { get; set; }
    }

    public class DevolucionCompraHistorialFilaDto
    {
        public int Codigo { get; set; }
        public string Proveedor { get; set; }
        public DateTime Emision { get; set; }
        public string Estado { get; set; }
        public string Factura { get; set; }
        public string Serie { get; set; }
        public string NotaCredito { get; set; }
        /// <summary>
        /// Total and Saldo are decimal here while the header uses double, so filling a row from a
        /// header needs an explicit cast.
        /// </summary>
        public decimal Total { get; set; }
        public decimal Saldo { get; set; }
        public string Comentario { get; set; }
    }

    public class DevolucionCompraHistorialResultDto
    {
        public List<DevolucionCompraHistorialFilaDto> Filas { get; set; } = new();
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int PaginaActual { get; set; }
    }
}
