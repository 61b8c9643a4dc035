/*
 * Input and result shapes for saving an article with its related data. One input bundles the
 * header, boolean switches for related tables, properties, cualidades, a two-level measure block
 * and a price array. The other bundles the header with per-list price lines, a properties array
 * and a cost. Both results report success, the article code, the failing step, error text, a code,
 * a trace id, a retry flag and an optional SQL number.
 */
namespace Entidades.Contracts.Dtos

{
    public class ArticuloMaestroAtomicoInputDto

    {
        public bool EsModificacion { get; set; }

        public int Codempresa { get; set; }

        public ArticuloCabeceraInputDto Articulo { get; set; }

        public bool RenombrarHistorico { get; set; }

        public bool RenombrarMedida { get; set; }

        public bool DeleteArticuloH { get; set; }

        public bool DeleteCostoHistorico { get; set; }

        public bool DeleteListaPrecio { get; set; }

        public bool DeleteMedida { get; set; }

        public ArticuloPropiedadesInputDto Propiedades { get; set; }

        public ArticuloCualidadesDto Cualidades { get; set; }

        public bool AgregaMedBase { get; set; }

        public ArticuloMedidaFarmaInputDto MedidaFarma { get; set; }

        /// <summary>
        /// PreciosFm starts null, and the type sets no length for it.
        /// </summary>
        public double[] PreciosFm { get; set; }

        /// <summary>
        /// CabeceraModo, NuevoCodigo and CodarticuloHomologar start as empty strings, so an unset
        /// value reads as "" rather than null.
        /// </summary>
        public string CabeceraModo { get; set; } = "";

        public string NuevoCodigo { get; set; } = "";

        public string CodarticuloHomologar { get; set; } = "";
    }

    /// <summary>
    /// Holds a caja level and a frac level, each with its own code, price and percentage, plus an
    /// int Contenido.
    /// </summary>
    public class ArticuloMedidaFarmaInputDto
    {
        public string CodmedidaCaja { get; set; } = "";

        public double PrecioCaja { get; set; }

        public double PorcenCaja { get; set; }

        public string CodmedidaFrac { get; set; } = "";

        public double PrecioFrac { get; set; }

        public double PorcenFrac { get; set; }

        public int Contenido { get; set; }
    }

    public class ArticuloMaestroAtomicoResultDto

    {
        public bool Success { get; set; }

        public string Codarticulo { get; set; }

        public string PasoQueFallo { get; set; }

        public string Error { get; set; }

        public string Code { get; set; }

        public string TraceId { get; set; }

        public bool Retryable { get; set; }

        /// <summary>
        /// SqlNumber is nullable, so a result with no number recorded holds null, which is distinct
        /// from 0.
        /// </summary>
        public int? SqlNumber { get; set; }
    }


    public class ArticuloConListasAtomicoInputDto

    {
        public bool EsModificacion { get; set; }

        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";

        public ArticuloCabeceraInputDto Articulo { get; set; }

        public string CabeceraModo { get; set; } = "";

        public bool EliminarListaPrecioAntes { get; set; }

        public ArticuloPreciosInputDto Precios10 { get; set; }

        /// <summary>
        /// ListasIndividuales and Propiedades are arrays left null until set, unlike the string
        /// members, which start as "".
        /// </summary>
        public ArticuloListaLineaDto[] ListasIndividuales { get; set; }

        public string PreciosModo { get; set; } = "";

        public bool GuardarSoloSiListaExiste { get; set; }

        public bool EliminarPropiedadesAntes { get; set; }

        public ArticuloPropiedadesInputDto[] Propiedades { get; set; }

        public string CodarticuloHomologar { get; set; } = "";

        public bool ActualizaCosto { get; set; }

        public double Costo { get; set; }
    }

    public class ArticuloListaLineaDto
    {
        public string codlista { get; set; } = "";

        public double precio { get; set; }

        public double ice { get; set; }

        public double rentabilidad { get; set; }
    }

    /// <summary>
    /// Has the same members as ArticuloMaestroAtomicoResultDto, as a separate type.
    /// </summary>
    public class ArticuloConListasAtomicoResultDto

    {
        public bool Success { get; set; }

        public string Codarticulo { get; set; }

        public string PasoQueFallo { get; set; }

        public string Error { get; set; }

        public string Code { get; set; }

        public string TraceId { get; set; }

        public bool Retryable { get; set; }

        public int? SqlNumber { get; set; }
    }
}
