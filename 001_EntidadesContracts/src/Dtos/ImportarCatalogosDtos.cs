/*
 * Row shapes for catalog imports (article brands, article units, article price lists) and for tax
 * lookups: dated tax rates, current rates with a description, VAT rate options, and the purchase
 * VAT and ICE ledger accounts. Each of the three import items carries its own codempresa, while
 * none of the tax shapes do.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    // ── ARTICULO_MARCA ─────────────────────────────────────────────
    public class ArticuloMarcaImportItemDto
    {
        public string codarticulo { get; set; }
        public string marca { get; set; }
        public int codempresa { get; set; }
    }

    // ── ARTICULO_MEDIDA ────────────────────────────────────────────
    public class ArticuloMedidaImportItemDto
    {
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// contenido, valor, precio and porcrentebilidad are all doubles, so fractional contents
        /// and prices pass through without rounding.
        /// </summary>
        public double contenido { get; set; }
        public double valor { get; set; }
        public double precio { get; set; }
        public double porcrentebilidad { get; set; }
    }

    // ── ARTICULOLISTAPRECIO ────────────────────────────────────────
    public class ArticuloListaPrecioImportItemDto
    {
        public string codarticulo { get; set; }
        public string codlista { get; set; }
        public double precio { get; set; }
        public int codempresa { get; set; }
    }

    // ── IMPUESTO ───────────────────────────────────────────────────
    public class ImpuestoDto
    {
        public string codimp { get; set; }
        public double tasa { get; set; }
        /// <summary>
        /// Two separate dates, inicio and fecha, travel with each rate; neither is nullable, so an
        /// unset one holds DateTime's default value.
        /// </summary>
        public DateTime inicio { get; set; }
        public DateTime fecha { get; set; }
    }

    public class ImpuestoVigenteDto
    {
        public string  codimp       { get; set; }
        public double  tasa         { get; set; }
        public string? descripcion  { get; set; }
    }

    public class ImpuestoTarifaIvaDto
    {
        public string  Codigo      { get; set; }
        public double  Porc        { get; set; }
        public string? Descripcion { get; set; }
    }

    public class ImpuestoCuentaIvaCompraDto
    {
        /// <summary>
        /// codcuentaactivo1 and CtaIva5porc are non-nullable strings, while the other three account
        /// fields may be null.
        /// </summary>
        public string  codcuentaactivo1   { get; set; }
        public string? cuentaactivo1      { get; set; }
        public string? descuento          { get; set; }
        public string? cuentadescuento    { get; set; }
        public string  CtaIva5porc        { get; set; }
    }

    public class ImpuestoCuentaICEDto
    {
        /// <summary>
        /// Unlike the VAT purchase accounts, both ICE account fields are nullable.
        /// </summary>
        public string? codcuentaactivo1 { get; set; }
        public string? cuentaactivo1    { get; set; }
    }
}
