/*
 * Asset records in several shapes: the full asset, a search filter, paged request and result, a
 * position locator, and two report rows, one descriptive and one per depreciation period. The
 * report shapes repeat the asset's cost, residual, method and useful life and add the type
 * description. The depreciation row adds period amounts and a month and year. Dates are
 * non-nullable, so an absent date arrives as DateTime's default value.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ActivoDto
    {
        public string? codactivo { get; set; }
        public string? descripcion { get; set; }
        public string? codtipo { get; set; }
        public string? serial { get; set; }
        public DateTime fechacompra { get; set; }
        public DateTime fechainicio { get; set; }
        public decimal costo { get; set; }
        public decimal residuo { get; set; }
        public string? metodo { get; set; }
        public int vidautil { get; set; }
        public int desincorporado { get; set; }
        /// <summary>
        /// Non-nullable even for assets never retired, so an unset retirement date is
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime fecharetiro { get; set; }
        public string? motivoretiro { get; set; }
        public string? codcuenta { get; set; }
        public string? codcuentagasto { get; set; }
        public string? codcuentaacumulada { get; set; }
        public string? clase { get; set; }
        public int codempresa { get; set; }
        public string? ubicacion { get; set; }
        public string? estado { get; set; }
        /// <summary>ENUM('H','S','B','I').</summary>
        public string? tipoalta { get; set; }
        /// <summary>Código del activo padre (subactivo).</summary>
        public string? codactivopadre { get; set; }
        /// <summary>Solo consultas del catálogo: costo mostrado. No confundir con <see cref="costo"/>.</summary>
        public decimal costoconsolidado { get; set; }
    }

    public class ActivoBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// codigo and nombre are both optional strings; this type does not say which filter wins
        /// when both or neither are set.
        /// </summary>
        public string? codigo { get; set; }
        public string? nombre { get; set; }
        /// <summary>
        /// true = filtrar por descripción con CONTAINS; false = StartsWith.
        /// </summary>
        public bool descripcionContiene { get; set; }
    }

    public class ActivoPaginadoInputDto
    {
        public int codempresa { get; set; }
        public int paginaSolicitada { get; set; }
        /// <summary>
        /// paginaSolicitada and registrosPagina have no defaults, so both arrive as 0 unless the
        /// caller sets them.
        /// </summary>
        public int registrosPagina { get; set; }
    }

    public class ActivoPaginadoResultDto
    {
        public int totalPaginas { get; set; }
        /// <summary>
        /// Nullable list, unlike the ActividadesPaginadoDto items that default to an empty list, so
        /// readers must handle null.
        /// </summary>
        public List<ActivoDto>? filas { get; set; }
    }

    public class ActivoPosicionDto
    {
        public int pagina { get; set; }
        /// <summary>
        /// Locates a record as a page number plus a row within that page; same shape as
        /// AjustePosicionDto.
        /// </summary>
        public int fila { get; set; }
    }

    public class ActivoReporteDto
    {
        public string? codactivo { get; set; }
        public string? descripcion { get; set; }
        public string? codtipo { get; set; }
        public string? descripciontipo { get; set; }
        public string? serial { get; set; }
        public DateTime fechacompra { get; set; }
        public DateTime fechainicio { get; set; }
        public decimal costo { get; set; }
        public decimal residuo { get; set; }
        public string? metodo { get; set; }
        public int vidautil { get; set; }
        public string? clase { get; set; }
        public int desincorporado { get; set; }
        public string? ubicacion { get; set; }
        public string? codcuenta { get; set; }
        public string? codcuentagasto { get; set; }
        public string? codcuentaacumulada { get; set; }
        public int codempresa { get; set; }
    }

    public class ActivoDepreciacionReporteDto
    {
        public string? codactivo { get; set; }
        public string? descripcion { get; set; }
        public string? codtipo { get; set; }
        public string? descripciontipo { get; set; }
        public DateTime fechainicio { get; set; }
        public int vidautil { get; set; }
        public decimal costo { get; set; }
        public decimal residuo { get; set; }
        /// <summary>
        /// Each row holds one period's figures next to the asset's base data; nothing in this type
        /// enforces any relation between costo, residuo and the depreciation amounts.
        /// </summary>
        public int periododep { get; set; }
        public decimal montodep { get; set; }
        public decimal depacumulada { get; set; }
        public decimal pordepreciar { get; set; }
        public decimal libros { get; set; }
        public int mes { get; set; }
        public int ano { get; set; }
        public string? metodo { get; set; }
        public int status { get; set; }
        public string? clase { get; set; }
        public int codempresa { get; set; }
    }
}
