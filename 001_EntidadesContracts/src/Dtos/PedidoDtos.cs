/*
 * Order shapes: a full order header with amounts and status, and a search criterion with optional
 * issue date. Paged results come either as typed orders or as column names with rows of untyped
 * values. A page-and-row position is also defined.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class PedidoDto
    {
        public int codpedido { get; set; }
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
        public string numeroplanillaexp { get; set; }
    }

    public class PedidoCriterioDto
    {
        public int codpedido { get; set; }
        /// <summary>
        /// fecemis is nullable here, unlike in PedidoDto, so a criterion can leave the issue date
        /// unset.
        /// </summary>
        public DateTime? fecemis { get; set; }
        public string descripcion { get; set; }
        public string codcliente { get; set; }
        public double total { get; set; }
        public string nombrecliente { get; set; }
    }

    public class PedidoPaginadoResultDto
    {
        public int TotalPaginas { get; set; }
        /// <summary>
        /// Filas starts empty, so a page with no orders is an empty list rather than null.
        /// </summary>
        public List<PedidoDto> Filas { get; set; } = new();
    }

    public class PedidoPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    public class PedidoPaginadoTablaDto
    {
        public int TotalPaginas { get; set; }
        public List<string> Columnas { get; set; } = new();
        /// <summary>
        /// Each inner list is one row of untyped values; Columnas carries the column names.
        /// </summary>
        public List<List<object>> Filas { get; set; } = new();
    }
}
