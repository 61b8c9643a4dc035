/*
 * Holds the data shapes for the debit-note domain. The full note record keeps its amounts in
 * double, and a lighter criteria row serves searches. Paged output comes either as typed rows or
 * as a generic table of columns and rows, and a page-and-row pair gives a position. Small inputs
 * link a return to a cash count, a collection, or an adjustment with a cash movement, and each is
 * scoped by company.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Contratos del dominio notadedebito.

    public class NotadeDebitoDto
    {
        public int codnotadedebito { get; set; }
        public string? codcliente { get; set; }
        public string? ruccliente { get; set; }
        public string? codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string? factura { get; set; }
        public int condpago { get; set; }
        public string? nrocontrol { get; set; }
        public string? descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string? impuestostring { get; set; }
        public string? ordencompra { get; set; }
        public int codempresa { get; set; }
        public string? status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string? numeroplanillaexp { get; set; }
        /// <summary>
        /// codnotacredito and codcobro are plain ints with no initializer, so an unset link reads
        /// as 0.
        /// </summary>
        public int codnotacredito { get; set; }
        public int codcobro { get; set; }
        public string? nroautorizacion { get; set; }
        public string? codcorrelativo { get; set; }
    }

    public class NotadeDebitoCriterioDto
    {
        public int codnotadedebito { get; set; }
        /// <summary>
        /// Nullable here, unlike the non-nullable fecemis in NotadeDebitoDto, so a criterion row
        /// can carry no issue date.
        /// </summary>
        public DateTime? fecemis { get; set; }
        public string? descripcion { get; set; }
        public string? codcliente { get; set; }
        public double total { get; set; }
        public string? nombrecliente { get; set; }
        public int codnotacredito { get; set; }
        public int codcobro { get; set; }
        public string? nroautorizacion { get; set; }
    }

    public class NotadeDebitoPaginadoResultDto
    {
        public int TotalPaginas { get; set; }
        public List<NotadeDebitoDto> Filas { get; set; } = new();
    }

    public class NotadeDebitoPosicionDto
    {
        /// <summary>
        /// Pagina and Fila are two plain ints that together give one location in paged output.
        /// </summary>
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    public class NotadeDebitoActualizarArqueoInputDto
    {
        public int codarqueo { get; set; }
        public int coddevolucion { get; set; }
        public int codempresa { get; set; }
    }

    public class NotadeDebitoActualizarCobroInputDto
    {
        public int codcobro { get; set; }
        public int coddevolucion { get; set; }
        public int codempresa { get; set; }
    }

    public class NotadeDebitoActualizarOtrosInputDto
    {
        public int codajustepositivo { get; set; }
        public int codmovimientocaja { get; set; }
        public int coddevolucion { get; set; }
        public int codempresa { get; set; }
    }

    public class NotadeDebitoPaginadoTablaDto
    {
        public List<string> Columnas { get; set; } = new();
        /// <summary>
        /// Each inner list is one row of untyped cell values, and nothing in this type ties its
        /// length to Columnas.
        /// </summary>
        public List<List<object>> Filas { get; set; } = new();
        public int TotalPaginas { get; set; }
    }

    public class NotadeDebitoPaginadoBusquedaInputDto
    {
        /// <summary>
        /// strsql and strsql2 are plain strings that default to empty, and the next two fields give
        /// the requested page and the number of rows per page.
        /// </summary>
        public string strsql { get; set; } = "";
        public string strsql2 { get; set; } = "";
        public int paginasolicitada { get; set; }
        public int registrospagina { get; set; }
        public int codempresa { get; set; }
    }
}
