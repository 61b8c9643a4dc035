/*
 * Defines article data objects: a full read shape (Articulo2Dto), a write shape, small key-only
 * inputs for single updates, Codigo/Nombre pairs and a generic column/row table. Numeric article
 * fields are double, so costs and prices carry binary floating-point rounding. Converting them to
 * or from decimal amounts needs an explicit cast in either direction. The types hold no behaviour;
 * whatever fills them decides their values.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Pairs an article key and company with one DateTime; an unset fecha stays DateTime.MinValue
    /// rather than null.
    /// </summary>
    public class Articulo2ActualizaDucDto
    {
        public string codarticulo { get; set; }
        public DateTime fecha { get; set; }
        public int codempresa { get; set; }
    }

    public class Articulo2ActualizarStockDto
    {
        public int codempresa { get; set; }
        public string codarticulo { get; set; }
    }

    public class Articulo2CboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Adds Barra to the Codigo/Nombre pair of Articulo2CboDto.
    /// </summary>
    public class Articulo2CboImpDto
    {
        public string Barra { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Links two article codes, codarticulo and codarticuloH, within one company.
    /// </summary>
    public class Articulo2CrearArticuloHDto
    {
        public string codarticulo { get; set; }
        public string codarticuloH { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// tipo1 is an int here while AuxiliarDto.tipo1 is a string, so values can't be copied between
    /// the two without conversion.
    /// </summary>
    public class Articulo2DatosAuxiliarDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
        public int tipo1 { get; set; }
        public string tipo2 { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Has the same properties as ArticuloDto plus the bool existe, which defaults to false when
    /// not set.
    /// </summary>
    public class Articulo2Dto
    {
        public int catalogo1 { get; set; }
        public int catalogo2 { get; set; }
        public string categoria1 { get; set; }
        public string codalmacen { get; set; }
        public string codarticulo { get; set; }
        public string codauxiliar1 { get; set; }
        public string codauxiliar2 { get; set; }
        public int codempresa { get; set; }
        public string codgrupo { get; set; }
        public string codICE { get; set; }
        public string codigobarra { get; set; }
        public string codimp { get; set; }
        public string codmarca { get; set; }
        public string codmedida { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string codsubgrupo { get; set; }
        public double costo1 { get; set; }
        public double costo2 { get; set; }
        public double costoFOB { get; set; }
        public double costopro1 { get; set; }
        public double costopro2 { get; set; }
        /// <summary>
        /// duc, duv and stockcero are non-nullable DateTime, so a missing value shows as
        /// DateTime.MinValue and can't be told apart from a stored minimum date.
        /// </summary>
        public DateTime duc { get; set; }
        public DateTime duv { get; set; }
        public string estado { get; set; }
        public bool existe { get; set; }
        public DateTime fechaingreso { get; set; }
        public double media { get; set; }
        public string modelo { get; set; }
        public string nombre { get; set; }
        public string nropieza { get; set; }
        public string observacion { get; set; }
        public double packstandard { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double rentabilidad1 { get; set; }
        public double rentabilidad2 { get; set; }
        public double stockactual { get; set; }
        public DateTime stockcero { get; set; }
        public double stockmax { get; set; }
        public double stockmin { get; set; }
        public double stockreposicion { get; set; }
        public string tipoarticulo { get; set; }
    }

    /// <summary>
    /// Compared with Articulo2Dto, it carries none of costoFOB, duc, duv, existe, stockactual or
    /// stockcero, so code writing from this shape can't set those six.
    /// </summary>
    public class Articulo2GuardarDto
    {
        public string codarticulo { get; set; }
        public string nombre { get; set; }
        public string modelo { get; set; }
        public string codgrupo { get; set; }
        public string codsubgrupo { get; set; }
        public string codmedida { get; set; }
        public string tipoarticulo { get; set; }
        public DateTime fechaingreso { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double costo1 { get; set; }
        public double costo2 { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string codigobarra { get; set; }
        public double stockmin { get; set; }
        public double stockmax { get; set; }
        public string codimp { get; set; }
        public string nropieza { get; set; }
        public double stockreposicion { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string codmarca { get; set; }
        public string estado { get; set; }
        public string categoria1 { get; set; }
        public double costopro1 { get; set; }
        public double costopro2 { get; set; }
        public double rentabilidad1 { get; set; }
        public double rentabilidad2 { get; set; }
        public double packstandard { get; set; }
        public double media { get; set; }
        public int catalogo1 { get; set; }
        public int catalogo2 { get; set; }
        public string codICE { get; set; }
        public string codauxiliar1 { get; set; }
        public string codauxiliar2 { get; set; }
        public string codalmacen { get; set; }
    }

    public class Articulo2RegistrarImagenDto
    {
        public string codarticulo { get; set; }
        public int codempresa { get; set; }
        public string url { get; set; }
        /// <summary>
        /// principal is an int rather than a bool, so any integer passes through unchecked.
        /// </summary>
        public int principal { get; set; }
        public string tipo1 { get; set; }
    }

    /// <summary>
    /// Columnas and Filas start as empty lists, so a new instance never hands out null. Each row is
    /// a List&lt;object&gt;, so value-type cells are boxed and readers must cast them, and nothing
    /// in the type ties a row's length to Columnas.Count.
    /// </summary>
    public class Articulo2TablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class Articulo2WriteResultDto
    {
    }
}
