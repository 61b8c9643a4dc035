/*
 * Data shapes for a purchase receipt: the full receipt record, a page-and-row position, and a
 * paged search result that pairs a GalvefenTablaDto with a page count. The amount fields are
 * double, not decimal as in the recipe shapes, so sums built from them can carry binary rounding.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Datos de una recepción de compra.
    /// </summary>
    public class RecepcionDto
    {
        public int codrecepcion { get; set; }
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
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public string numeroplanillaimp { get; set; }
    }

    /// <summary>
    /// Posición de paginación.
    /// </summary>
    public class RecepcionPosicionDto
    {
        /// <summary>
        /// Both values are plain ints with no initializer, so an unset position reads page 0, row
        /// 0.
        /// </summary>
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    /// <summary>
    /// Resultado de la búsqueda paginada.
    /// </summary>
    public class RecepcionPaginadoBusquedaResultDto
    {
        /// <summary>
        /// Starts as a new table, so a result with no rows still has a non-null Tabla. TotalPaginas
        /// reads 0 until it is set.
        /// </summary>
        public GalvefenTablaDto Tabla { get; set; } = new GalvefenTablaDto();
        public int TotalPaginas { get; set; }
    }
}
