/*
 * Defines the second set of quotation contracts. These are a header record with decimal amounts, a
 * paging and filter request for listing quotations, and a column-and-row table for grid results. A
 * listing request carries a page number and page size, a sort field and direction as free strings,
 * and a set of optional filters. Nothing in the request limits the sort field or direction to
 * known values. The table leaves the meaning of each cell to whoever reads it.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class Cotizacion2AtomicoInputDto
    {
    }

    public class Cotizacion2AtomicoResultDto
    {
    }

    public class Cotizacion2Dto
    {
        public int codcotizacion { get; set; }
        public string codcliente { get; set; }
        public string ruccliente { get; set; }
        public string codvendedor { get; set; }
        /// <summary>
        /// fecemis and fecvenc are non-nullable, so an unset date reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// Amounts here are decimal, unlike the double fields of CotizacionDto. Copying values
        /// between the two types therefore needs an explicit cast in C#.
        /// </summary>
        public decimal porcdescuento { get; set; }
        public decimal descuento { get; set; }
        public decimal descuentoAj { get; set; }
        public decimal subtotal { get; set; }
        public decimal impuesto { get; set; }
        public decimal otro { get; set; }
        public decimal total { get; set; }
        public decimal saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public decimal exento { get; set; }
        public decimal tarifaiva { get; set; }
        public decimal ice { get; set; }
        public decimal irbp { get; set; }
        public string numeroplanillaexp { get; set; }
        public string codlista { get; set; }
        public decimal montocredito { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
        public string formadepago { get; set; }
        public string autorizado { get; set; }
        public decimal costo { get; set; }
        public int codarqueo { get; set; }
        public decimal SubtotalSinDesc { get; set; }
        public decimal Efectivo { get; set; }
        public decimal Cambio { get; set; }
    }

    public class Cotizacion2PaginadoFiltroDto
    {
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public string OrdenCampo { get; set; }
        public string OrdenDireccion { get; set; }
        public string FiltroCodigo { get; set; }
        public string FiltroCliente { get; set; }
        public string FiltroDocumento { get; set; }
        public string FiltroEstado { get; set; }
        /// <summary>
        /// The date bounds are nullable, so a request can leave either end of the range open.
        /// </summary>
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroPlazo { get; set; }
        public string FiltroGlobal { get; set; }
        public string Sucursal { get; set; }
    }

    public class Cotizacion2TablaDto
    {
        /// <summary>
        /// Both lists start empty, so a new table can be enumerated without a null check. Nothing
        /// ties a row's length to the number of columns.
        /// </summary>
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
}
