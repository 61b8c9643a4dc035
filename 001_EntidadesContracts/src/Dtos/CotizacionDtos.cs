/*
 * Defines the original quotation contracts, which use double amounts throughout. These are the
 * full header record and a lighter list row that drops exento, tarifaiva and multimedida. There
 * are also a search criterion row, a status-change request and a result for a multi-step
 * operation. The file ends with a paged result and a row-and-page position.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CotizacionActualizaStatusInputDto
    {
        /// <summary>
        /// nstatus holds the status to apply, and codcotizacion together with codempresa identifies
        /// the quotation.
        /// </summary>
        public string nstatus { get; set; }
        public int codcotizacion { get; set; }
        public int codempresa { get; set; }
    }

    public class CotizacionAtomicoInputDto
    {
    }

    public class CotizacionAtomicoResultDto
    {
        /// <summary>
        /// Error and PasoQueFallo are strings that start null, so a successful result can leave
        /// them unset.
        /// </summary>
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
    }

    public class CotizacionCriterioDto
    {
        public string codcliente { get; set; }
        public int codcotizacion { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// fecemis is nullable here, unlike in CotizacionDto, so a criterion row can lack an issue
        /// date.
        /// </summary>
        public DateTime? fecemis { get; set; }
        public string nombrecliente { get; set; }
        public double total { get; set; }
    }

    public class CotizacionDto
    {
        public int codcotizacion { get; set; }
        public string codcliente { get; set; }
        public string codvendedor { get; set; }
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
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string numeroplanillaexp { get; set; }
        public string codlista { get; set; }
        /// <summary>
        /// multimedida is an int, not a bool. Among the quotation shapes in this file, it appears
        /// only in this type.
        /// </summary>
        public int multimedida { get; set; }
    }

    public class CotizacionListaDto
    {
        public string codcliente { get; set; }
        public int codcotizacion { get; set; }
        public int codempresa { get; set; }
        public string codlista { get; set; }
        public string codvendedor { get; set; }
        public int condpago { get; set; }
        public string descripcion { get; set; }
        public double descuento { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public double impuesto { get; set; }
        public string impuestostring { get; set; }
        public string nrocontrol { get; set; }
        public string numeroplanillaexp { get; set; }
        public string ordencompra { get; set; }
        public double otro { get; set; }
        public double porcdescuento { get; set; }
        public double saldo { get; set; }
        public string status { get; set; }
        public double subtotal { get; set; }
        public double total { get; set; }
    }

    public class CotizacionPaginadoResultDto
    {
        /// <summary>
        /// Filas starts empty, and TotalPaginas is stored rather than derived from Filas.Count. For
        /// example, 45 matches at 20 per page come to 3 pages by ceiling division.
        /// </summary>
        public List<CotizacionDto> Filas { get; set; } = new List<CotizacionDto>();
        public int TotalPaginas { get; set; }
    }

    public class CotizacionPosicionDto
    {
        /// <summary>
        /// Fila and Pagina locate one quotation within a paged listing, for example row 5 of page
        /// 2.
        /// </summary>
        public int Fila { get; set; }
        public int Pagina { get; set; }
    }
}
