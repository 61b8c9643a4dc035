/*
 * Defines the article-related data objects: full article rows, a header input for saving,
 * auxiliary records, fraction records with a codmedida, a factor and ten prices, quotation and
 * cost-history records, image listings, paging inputs and results, and small
 * Success/Error/PasoQueFallo results for multi-step operations. Several pairs share the same
 * fields and differ only by codempresa or by order, so a value can be copied member by member.
 * Others differ in type: nrodoc is a string in the history rows but an int in
 * ArticuloCostoHistorico_ActualizaCostoDto. Amounts are double, where 0.1 + 0.2 gives
 * 0.30000000000000004 rather than 0.3.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ArticuloAtomicoInputDto
    {
    }

    /// <summary>
    /// Success defaults to false, so a result left unfilled reads as a failure; Error and
    /// PasoQueFallo are null until set.
    /// </summary>
    public class ArticuloAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Filters by company, a numeric tipo1 and the free text termino; an unset termino is null, not
    /// an empty string.
    /// </summary>
    public class ArticuloAuxiliarBuscarInputDto
    {
        public int codempresa { get; set; }
        public int tipo1 { get; set; }
        public string termino { get; set; }
    }

    public class ArticuloAuxiliarCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Holds the same fields as Articulo2DatosAuxiliarDto, with tipo1 as an int. AuxiliarDto uses a
    /// string tipo1 and adds descripcion and valor3, so mapping between them needs conversion.
    /// </summary>
    public class ArticuloAuxiliarDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public int tipo1 { get; set; }
        public string tipo2 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Carries the same fields as Articulo2GuardarDto except codempresa, so the company key has to
    /// travel separately from this object.
    /// </summary>
    public class ArticuloCabeceraInputDto
    {
        public string codarticulo { get; set; }
        public string codauxiliar1 { get; set; }
        public string codauxiliar2 { get; set; }
        public string nombre { get; set; }
        public string modelo { get; set; }
        public string codgrupo { get; set; }
        public string codsubgrupo { get; set; }
        public string codmedida { get; set; }
        public string tipoarticulo { get; set; }
        /// <summary>
        /// fechaingreso is a non-nullable DateTime; if the caller never sets it, it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime fechaingreso { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double costo1 { get; set; }
        public double costo2 { get; set; }
        public string observacion { get; set; }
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
        public string codalmacen { get; set; }
        public double costopro1 { get; set; }
        public double costopro2 { get; set; }
        public double rentabilidad1 { get; set; }
        public double rentabilidad2 { get; set; }
        public double packstandard { get; set; }
        public double media { get; set; }
        public int catalogo1 { get; set; }
        public int catalogo2 { get; set; }
        public string codICE { get; set; }
    }

    /// <summary>
    /// nrodoc is an int here but a string in ArticuloCostoHistorico_FilaHistDto and
    /// ArticuloCostoHistoricoDto. Moving a number between them means ToString one way and int
    /// parsing the other, and parsing fails on text that isn't a whole number.
    /// </summary>
    public class ArticuloCostoHistorico_ActualizaCostoDto
    {
        public int codempresa { get; set; }
        public string codarticulo { get; set; }
        public string codproveedor { get; set; }
        public double costo { get; set; }
        public DateTime fecha { get; set; }
        public string tipodoc { get; set; }
        public int nrodoc { get; set; }
    }

    /// <summary>
    /// Holds one history row with PascalCase members except nrodoc, which is lower-case and a
    /// string.
    /// </summary>
    public class ArticuloCostoHistorico_FilaHistDto
    {
        public double Costo { get; set; }
        public DateTime Fecha { get; set; }
        public string nrodoc { get; set; }
        public string Proveedor { get; set; }
        public string Tipodoc { get; set; }
    }

    /// <summary>
    /// Flattens up to five numbered entries into separate members: codproveedor, costo, fecha,
    /// fechapre, nrodoc, precio and tipodoc each run from 1 to 5, plus m1 to m3. Nothing enforces
    /// which numbers are filled, so unused slots keep null strings, zero doubles and
    /// DateTime.MinValue.
    /// </summary>
    public class ArticuloCostoHistoricoDto
    {
        public string codarticulo { get; set; }
        public int codempresa { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string codproveedor3 { get; set; }
        public string codproveedor4 { get; set; }
        public string codproveedor5 { get; set; }
        public double costo1 { get; set; }
        public double costo2 { get; set; }
        public double costo3 { get; set; }
        public double costo4 { get; set; }
        public double costo5 { get; set; }
        public DateTime fecha1 { get; set; }
        public DateTime fecha2 { get; set; }
        public DateTime fecha3 { get; set; }
        public DateTime fecha4 { get; set; }
        public DateTime fecha5 { get; set; }
        public DateTime fechapre1 { get; set; }
        public DateTime fechapre2 { get; set; }
        public DateTime fechapre3 { get; set; }
        public DateTime fechapre4 { get; set; }
        public DateTime fechapre5 { get; set; }
        public double m1 { get; set; }
        public double m2 { get; set; }
        public double m3 { get; set; }
        public string nrodoc1 { get; set; }
        public string nrodoc2 { get; set; }
        public string nrodoc3 { get; set; }
        public string nrodoc4 { get; set; }
        public string nrodoc5 { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double precio3 { get; set; }
        public double precio4 { get; set; }
        public double precio5 { get; set; }
        public string tipodoc1 { get; set; }
        public string tipodoc2 { get; set; }
        public string tipodoc3 { get; set; }
        public string tipodoc4 { get; set; }
        public string tipodoc5 { get; set; }
    }

    /// <summary>
    /// Has the same seven fields as ArticuloCotizacionUpsertDto in a different order, so the two
    /// map member by member.
    /// </summary>
    public class ArticuloCotizacionDto
    {
        public string codarticulo { get; set; }
        public int codempresa { get; set; }
        public string codproveedor { get; set; }
        public string comentario { get; set; }
        public double costo { get; set; }
        public DateTime fecha { get; set; }
        public double variacion { get; set; }
    }

    public class ArticuloCotizacionGuardarAtomicoInputDto
    {
    }

    public class ArticuloCotizacionGuardarAtomicoResultDto
    {
    }

    public class ArticuloCotizacionUpsertDto
    {
        public string codarticulo { get; set; }
        public string codproveedor { get; set; }
        public string comentario { get; set; }
        public int codempresa { get; set; }
        public double costo { get; set; }
        public double variacion { get; set; }
        public DateTime fecha { get; set; }
    }

    /// <summary>
    /// codcualidad1 to codcualidad6 are strings while codcualidad7 to codcualidad10 are ints, so
    /// unset values read as null in the first group and 0 in the second.
    /// </summary>
    public class ArticuloCualidadesDto
    {
        public string codarticulo { get; set; }
        public string codcualidad1 { get; set; }
        public string codcualidad2 { get; set; }
        public string codcualidad3 { get; set; }
        public string codcualidad4 { get; set; }
        public string codcualidad5 { get; set; }
        public string codcualidad6 { get; set; }
        public int codcualidad7 { get; set; }
        public int codcualidad8 { get; set; }
        public int codcualidad9 { get; set; }
        public int codcualidad10 { get; set; }
        public int codempresa { get; set; }
    }

    public class ArticuloDto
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
        public DateTime duc { get; set; }
        public DateTime duv { get; set; }
        public string estado { get; set; }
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

    public class ArticuloFraccionCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// ArticuloFraccionUpsertDto has these fields plus codempresa. ArticuloFraccionMedidaDto has
    /// them in PascalCase, with Medida in place of codmedida and no codarticulo.
    /// </summary>
    public class ArticuloFraccionDto
    {
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public double costo { get; set; }
        public double factor { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double precio3 { get; set; }
        public double precio4 { get; set; }
        public double precio5 { get; set; }
        public double precio6 { get; set; }
        public double precio7 { get; set; }
        public double precio8 { get; set; }
        public double precio9 { get; set; }
        public double precio10 { get; set; }
    }

    public class ArticuloFraccionGuardarAtomicoInputDto
    {
    }

    /// <summary>
    /// Has the same three result members as ArticuloAtomicoResultDto: Success is false by default,
    /// and Error and PasoQueFallo stay null until set.
    /// </summary>
    public class ArticuloFraccionGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
    }

    public class ArticuloFraccionMedidaDto
    {
        public double Costo { get; set; }
        public double Factor { get; set; }
        public string Medida { get; set; }
        public double Precio1 { get; set; }
        public double Precio2 { get; set; }
        public double Precio3 { get; set; }
        public double Precio4 { get; set; }
        public double Precio5 { get; set; }
        public double Precio6 { get; set; }
        public double Precio7 { get; set; }
        public double Precio8 { get; set; }
        public double Precio9 { get; set; }
        public double Precio10 { get; set; }
    }

    public class ArticuloFraccionMedidaListDto
    {
        public string codmedida { get; set; }
        public string descripcion { get; set; }
    }

    public class ArticuloFraccionUpsertDto
    {
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public int codempresa { get; set; }
        public double factor { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double precio3 { get; set; }
        public double precio4 { get; set; }
        public double precio5 { get; set; }
        public double precio6 { get; set; }
        public double precio7 { get; set; }
        public double precio8 { get; set; }
        public double precio9 { get; set; }
        public double precio10 { get; set; }
        public double costo { get; set; }
    }

    public class ArticuloGuiaDto
    {
        public string codarticulo { get; set; }
        public string tipocuenta { get; set; }
        public int codempresa { get; set; }
        public int valido { get; set; }
        public string aux { get; set; }
    }

    /// <summary>
    /// Bytes is a long, so sizes past int's limit of about 2.1 billion fit. FechaUtc is a string,
    /// so this type does no date parsing and keeps whatever text the producer wrote.
    /// </summary>
    public class ArticuloImagenItemDto
    {
        public long Bytes { get; set; }
        public string Extension { get; set; }
        public string FechaUtc { get; set; }
        public string NombreBase { get; set; }
    }

    public class ArticuloImagenListaDto
    {
        /// <summary>
        /// Imagenes starts as an empty list, so a listing with no images can be iterated without a
        /// null check.
        /// </summary>
        public List<ArticuloImagenItemDto> Imagenes { get; set; } = new List<ArticuloImagenItemDto>();
    }

    /// <summary>
    /// Pairs a filter object with the company key Codempresa, which defaults to 0 if left unset.
    /// </summary>
    public class ArticuloPaginadoInputDto
    {
        public FiltroArticuloPaginadoDto Filtro { get; set; }
        public int Codempresa { get; set; }
    }

    /// <summary>
    /// Returns the article page and its metadata as two separate GalvefenTablaDto values, Articulos
    /// and Metadatos.
    /// </summary>
    public class ArticuloPaginadoResultDto
    {
        public GalvefenTablaDto Articulos { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }

    public class ArticuloPreciosInputDto
    {
    }

    /// <summary>
    /// PorCadena and SoloActivos both default to false; Cadena and Codproveedor are null until set.
    /// </summary>
    public class ArticuloRequisicionBusquedaSeguraInputDto
    {
        public int Codempresa { get; set; }
        public string Codproveedor { get; set; }
        public bool PorCadena { get; set; }
        public bool SoloActivos { get; set; }
        public string Cadena { get; set; }
    }
}
