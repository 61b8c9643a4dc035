/*
 * Data shapes around document records: a table of named columns and untyped rows, parametrized
 * article codes, account inputs, batch wrappers, insert shapes for two record layouts, a batch
 * import input with per-item and summary results, preparation inputs and their result, a full
 * document row, related-article and renta rows, and consultation inputs carrying strsql. List
 * members start as empty lists, so a new batch or table has zero items rather than null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// The type keeps no keyed link between a cell and its column, so any pairing is by position;
    /// for example, Filas[0][2] would go with Columnas[2].
    /// </summary>
    public class ArticuloProv3TablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();

        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// Holds four article code strings. The ConDatos variant pairs the Cero and IVA codes with a
    /// medida and an ubicacion string each, and has neither the Aux slots nor codempresa.
    /// </summary>
    public class ArticuloParametrizadoDto
    {
        public string articuloCero { get; set; }

        public string articuloIVA { get; set; }

        public string articuloAux1 { get; set; }

        public string articuloAux2 { get; set; }

        public int codempresa { get; set; }
    }

    public class ArticuloParametrizadoConDatosDto
    {
        public string articuloCero { get; set; }

        public string medidaCero { get; set; }

        public string ubicacionCero { get; set; }

        public string articuloIVA { get; set; }

        public string medidaIva { get; set; }

        public string ubicacionIva { get; set; }
    }

    /// <summary>
    /// cuenta, cuenta2, cuenta3 and centro are plain strings beside clave and codempresa.
    /// </summary>
    public class ArticuloProv3CargarCuentasInputDto
    {
        public string clave { get; set; }

        public string cuenta { get; set; }

        public string cuenta2 { get; set; }

        public string cuenta3 { get; set; }

        public string centro { get; set; }

        public int codempresa { get; set; }
    }

    /// <summary>
    /// Each batch wrapper carries codempresa next to an items list whose elements carry their own
    /// codempresa, so the two levels are separate values.
    /// </summary>
    public class ArticuloProv3AgregarLoteInputDto
    {
        public int codempresa { get; set; }

        public List<ArticuloProv3Dto> items { get; set; } = new List<ArticuloProv3Dto>();
    }

    public class ArticuloProv3CargarCuentasLoteInputDto
    {
        public int codempresa { get; set; }

        public List<ArticuloProv3CargarCuentasInputDto> items { get; set; } = new List<ArticuloProv3CargarCuentasInputDto>();
    }

    /// <summary>
    /// mes and anio are plain ints with no range set by the type.
    /// </summary>
    public class ArticuloProv3DeleteProv4AllInputDto
    {
        public int codempresa { get; set; }

        public string comprobante { get; set; }

        public int mes { get; set; }

        public int anio { get; set; }
    }

    /// <summary>
    /// Amounts are doubles, while FechaEmi and FechaAut are strings, so their format is whatever
    /// the sender writes. bloquear is an int rather than a bool.
    /// </summary>
    public class ArticuloProv4InsertDto
    {
        public string comprobante { get; set; }

        public string Documento { get; set; }

        public string Ruc { get; set; }

        public string Emisor { get; set; }

        public string FechaEmi { get; set; }

        public string FechaAut { get; set; }

        public string ClaveAac { get; set; }

        public string Receptor { get; set; }

        public double Total { get; set; }

        public int codempresa { get; set; }

        public string Factura { get; set; }

        public string xml { get; set; }

        public double IVA { get; set; }

        public int bloquear { get; set; }
    }

    /// <summary>
    /// Has the ArticuloProv4InsertDto members except bloquear. It adds IVA5, baseIVA15, baseIVA5,
    /// baseIVACero, baseIVA14, baseIVA13, baseIVA8, ICE and baseICE, all doubles that read 0 when
    /// unset.
    /// </summary>
    public class ArticuloProv5InsertDto
    {
        public string comprobante { get; set; }

        public string Documento { get; set; }

        public string Ruc { get; set; }

        public string Emisor { get; set; }

        public string FechaEmi { get; set; }

        public string FechaAut { get; set; }

        public string ClaveAac { get; set; }

        public string Receptor { get; set; }

        public double Total { get; set; }

        public int codempresa { get; set; }

        public string Factura { get; set; }

        public string xml { get; set; }

        public double IVA { get; set; }

        public double IVA5 { get; set; }

        public double baseIVA15 { get; set; }

        public double baseIVA5 { get; set; }

        public double baseIVACero { get; set; }

        public double baseIVA14 { get; set; }

        public double baseIVA13 { get; set; }

        public double baseIVA8 { get; set; }

        public double ICE { get; set; }

        public double baseICE { get; set; }
    }

    /// <summary>
    /// Both values are set outside this type; Resultado is an int and Mensaje is text.
    /// </summary>
    public class ArticuloProv5ResultDto
    {
        public int Resultado { get; set; }

        public string Mensaje { get; set; }
    }

    public class ArticuloProv3ImportarXmlLoteInputDto
    {
        public int codempresa { get; set; }

        public string IdempotencyKey { get; set; } = "";

        public List<ArticuloProv5InsertDto> items { get; set; } = new List<ArticuloProv5InsertDto>();
    }

    /// <summary>
    /// Indice is an int position and Resultado an int. ClaveAac, Documento and Mensaje start as "".
    /// </summary>
    public class ArticuloProv3ImportarXmlItemResultDto
    {
        public int Indice { get; set; }

        public int Resultado { get; set; }

        public string ClaveAac { get; set; } = "";

        public string Documento { get; set; } = "";

        public string Mensaje { get; set; } = "";
    }

    /// <summary>
    /// Total, Insertados, Omitidos and Errores are separate ints. The type derives none of them
    /// from the others, so any sum relation holds only if the code that fills them keeps it.
    /// </summary>
    public class ArticuloProv3ImportarXmlLoteResultDto
    {
        public int Total { get; set; }

        public int Insertados { get; set; }

        public int Omitidos { get; set; }

        public int Errores { get; set; }

        public string IdempotencyKey { get; set; } = "";

        public List<ArticuloProv3ImportarXmlItemResultDto> Items { get; set; } = new List<ArticuloProv3ImportarXmlItemResultDto>();
    }

    /// <summary>
    /// The two preparation inputs differ only in their first member: a ClaveAcceso string here, and
    /// the full XmlTexto in the next type. Both carry codempresa, pc and usuario.
    /// </summary>
    public class ArticuloProv3PrepararHomologacionInputDto
    {
        public string ClaveAcceso { get; set; }

        public int codempresa { get; set; }

        public string pc { get; set; }

        public string usuario { get; set; }
    }

    public class ArticuloProv3PrepararHomologacionXmlInputDto
    {
        public string XmlTexto { get; set; }

        public int codempresa { get; set; }

        public string pc { get; set; }

        public string usuario { get; set; }
    }

    /// <summary>
    /// String members start as "", so they read empty rather than null when unset. FechaEmision and
    /// FechaClaveAcceso are nullable and hold null when absent. TotalDescuento is a decimal, while
    /// Renglones is an int.
    /// </summary>
    public class ArticuloProv3PrepararHomologacionResultDto
    {
        public string Estado { get; set; } = "";

        public string Mensaje { get; set; } = "";

        public string Serie { get; set; } = "";

        public string Secuencial { get; set; } = "";

        public string ClaveAcceso { get; set; } = "";

        public int Renglones { get; set; }

        public string Ruc { get; set; } = "";

        public string Codproveedor { get; set; } = "";

        public string RazonSocialEmisor { get; set; } = "";

        public string NombreComercialEmisor { get; set; } = "";

        public string DireccionEmisor { get; set; } = "";

        public string DireccionEstablecimientoEmisor { get; set; } = "";

        public string ObligadoContabilidadEmisor { get; set; } = "";

        public DateTime? FechaEmision { get; set; }

        public DateTime? FechaClaveAcceso { get; set; }

        public decimal TotalDescuento { get; set; }
    }

    /// <summary>
    /// A full document row with base0, base15, base5, base14, base8 and base13 amounts, bloquear,
    /// cuenta1 to cuenta3, centros and an int oculto. fechainc and fechaEmision are non-nullable
    /// DateTime values that read DateTime.MinValue when unset.
    /// </summary>
    public class ArticuloProv4Dto
    {
        public string Comprobante { get; set; }

        public string Documento { get; set; }

        public string Ruc { get; set; }

        public string Emisor { get; set; }

        public string FechaEmi { get; set; }

        public string FechaAut { get; set; }

        public string ClaveAac { get; set; }

        public int codempresa { get; set; }

        public string Receptor { get; set; }

        public double Total { get; set; }

        public string Factura { get; set; }

        public string xml { get; set; }

        public double IVA { get; set; }

        public double IVA5 { get; set; }

        public double base0 { get; set; }

        public double base15 { get; set; }

        public double base5 { get; set; }

        public double base14 { get; set; }

        public double base8 { get; set; }

        public double base13 { get; set; }

        public double ICE { get; set; }

        public double baseICE { get; set; }

        public int bloquear { get; set; }

        public string cuenta1 { get; set; }

        public string cuenta2 { get; set; }

        public string cuenta3 { get; set; }

        public string centros { get; set; }

        public int oculto { get; set; }

        public DateTime fechainc { get; set; }

        public DateTime fechaEmision { get; set; }
    }

    /// <summary>
    /// Pairs codarticulo with codarticuloR under one codempresa, with double cantidad and valor.
    /// primario is an int, not a bool.
    /// </summary>
    public class ArticuloRelacionadoDto
    {
        public string codarticulo { get; set; }

        public string codarticuloR { get; set; }

        public int codempresa { get; set; }

        public double cantidad { get; set; }

        public int primario { get; set; }

        public string aux { get; set; }

        public double valor { get; set; }
    }

    /// <summary>
    /// Ten double slots, renta1 to renta10, numbered like the renta members of
    /// ArticuloListaPrecioAgregarPreciosDto. The _Grupo form adds codgrupo.
    /// </summary>
    public class ArticuloRentDto
    {
        public double renta1 { get; set; }

        public double renta2 { get; set; }

        public double renta3 { get; set; }

        public double renta4 { get; set; }

        public double renta5 { get; set; }

        public double renta6 { get; set; }

        public double renta7 { get; set; }

        public double renta8 { get; set; }

        public double renta9 { get; set; }

        public double renta10 { get; set; }
    }

    public class ArticuloRent_GrupoDto
    {
        public string codgrupo { get; set; }

        public double renta1 { get; set; }

        public double renta2 { get; set; }

        public double renta3 { get; set; }

        public double renta4 { get; set; }

        public double renta5 { get; set; }

        public double renta6 { get; set; }

        public double renta7 { get; set; }

        public double renta8 { get; set; }

        public double renta9 { get; set; }

        public double renta10 { get; set; }
    }

    /// <summary>
    /// Both consultation inputs carry a strsql string next to codempresa and either codprov1 or
    /// cadena.
    /// </summary>
    public class ArticuloRequisicionConsultaInputDto
    {
        public int codempresa { get; set; }

        public string codprov1 { get; set; }

        public string strsql { get; set; }
    }

    public class ArticuloRequisicionConsultaCadenaInputDto
    {
        public int codempresa { get; set; }

        public string cadena { get; set; }

        public string strsql { get; set; }
    }
}
