/*
 * Read-side purchase-order record with double amounts, plus small helpers for page-based
 * navigation and a paged list of those records.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Holds amounts as double, unlike the decimal input shapes, so values converted between them
    /// can lose decimal precision. It has a single formadepago1 field, where OrdenCabeceraInputDto
    /// has none and Orden2Dto has two. Its strings are null unless set.
    /// </summary>
    public class OrdenDto
    {
        public int codorden { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public int retencion { get; set; }
        public int GALVEFEN { get; set; }
    }

    // Para navegación discreta
    public class OrdenPosicionDto
    {
        /// <summary>
        /// A position given as a page number and a row within that page.
        /// </summary>
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    // Wrapper de paginación
    public class OrdenPaginadoResultDto
    {
        /// <summary>
        /// Page result: Filas starts as an empty list, and TotalPaginas is set separately from the
        /// rows it holds.
        /// </summary>
        public int TotalPaginas { get; set; }
        public System.Collections.Generic.List<OrdenDto> Filas { get; set; } = new();
    }
}
