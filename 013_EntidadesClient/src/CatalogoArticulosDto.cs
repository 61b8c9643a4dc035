/*
 * Holds the article catalogue on the client as plain data. A container has two lists: one of
 * article rows and one of unit-fraction rows with prices. Both rows carry a codarticulo field. The
 * article row mixes nullable stock, price and cost fields with non-nullable ones, and works out
 * its inactive status from the estado text.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Client
{
    // DTOs del CATÁLOGO DE ARTÍCULOS client-side.
    public sealed class CatalogoArticulosDto
    {
        /// <summary>
        /// Both lists start out empty, so a fresh instance can be enumerated without a null check.
        /// A setter can still replace a list with null.
        /// </summary>
        public List<ArticuloCatalogoDto> Articulos { get; set; } = new List<ArticuloCatalogoDto>();
        public List<ArticuloFraccionCatalogoDto> Fracciones { get; set; } = new List<ArticuloFraccionCatalogoDto>();
    }

    // Vista ligera de un artículo para cache + búsqueda client-side.
    public sealed class ArticuloCatalogoDto
    {
        public string codarticulo { get; set; }
        public string nombre { get; set; }
        public string modelo { get; set; }
        public string codgrupo { get; set; }
        public string codmedida { get; set; }
        public string tipoarticulo { get; set; }
        public DateTime? fechaingreso { get; set; }
        /// <summary>
        /// Null here means no value was supplied. The non-nullable decimals below, such as stockmin
        /// and stockmax, read as 0 when not set.
        /// </summary>
        public decimal? stockactual { get; set; }
        public decimal? precio1 { get; set; }
        public decimal? precio2 { get; set; }
        public decimal? costo1 { get; set; }
        public decimal? costo2 { get; set; }
        public string observacion { get; set; }
        public string codigobarra { get; set; }
        public decimal stockmin { get; set; }
        public decimal stockmax { get; set; }
        public string codimp { get; set; }
        public string nropieza { get; set; }
        public decimal stockreposicion { get; set; }
        public string codsubgrupo { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string codmarca { get; set; }
        public string estado { get; set; }
        public int catalogo1 { get; set; }
        public int catalogo2 { get; set; }
        public string codICE { get; set; }

        public string descripciongrupo { get; set; }
        public bool tienegrupo { get; set; }

        public string categoria1 { get; set; }
        public decimal costopro1 { get; set; }
        public decimal costopro2 { get; set; }
        public decimal rentabilidad1 { get; set; }
        public decimal rentabilidad2 { get; set; }
        public decimal packstandard { get; set; }
        public decimal media { get; set; }

        // Helper: detecta si el artículo está inactivo (estado "I" o "X").
        public bool EsInactivo
        {
            // Null estado becomes "" and gives false. " i " trims to "i" and gives true because
            // the comparison ignores case. "A" gives false.
            get
            {
                var normalized = (estado ?? "").Trim();
                return string.Equals(normalized, "I", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normalized, "X", StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    // Vista de fracciones de unidad con precios.
    public sealed class ArticuloFraccionCatalogoDto
    {
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public decimal factor { get; set; }
        /// <summary>
        /// The ten prices and the cost are non-nullable, so a missing value reads as 0 rather than
        /// null, unlike precio1 and precio2 on the article view.
        /// </summary>
        public decimal precio1 { get; set; }
        public decimal precio2 { get; set; }
        public decimal precio3 { get; set; }
        public decimal precio4 { get; set; }
        public decimal precio5 { get; set; }
        public decimal precio6 { get; set; }
        public decimal precio7 { get; set; }
        public decimal precio8 { get; set; }
        public decimal precio9 { get; set; }
        public decimal precio10 { get; set; }
        public decimal costo { get; set; }
    }
}
