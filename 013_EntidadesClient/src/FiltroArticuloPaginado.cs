/*
 * Holds the article-list filters, page, sort and view settings, and ToDto copies them one-to-one
 * into the contract FiltroArticuloPaginadoDto sent to the service.
 */
using System;

namespace Entidades.Client
{
    /// <summary>
    /// Filtro y paginación de la lista de artículos; un filtro null no se aplica.
    /// </summary>
    public class FiltroArticuloPaginado
    {
        public string FiltroCodigo { get; set; }
        public string FiltroNombre { get; set; }
        public string FiltroCodBarra { get; set; }
        public string FiltroEstado { get; set; }
        public bool? FiltroHomologado { get; set; }
        public string FiltroGrupo { get; set; }
        public string FiltroSubGrupo { get; set; }
        public string FiltroMarca { get; set; }
        public string FiltroMedida { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroGlobal { get; set; }

        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "codarticulo";
        public string OrdenDireccion { get; set; } = "ASC";
        public string TipoVista { get; set; } = "TODOS";

        /// <summary>
        /// This is a field-by-field copy into the DTO. A property added to this class must also be
        /// added to this initializer, or it is silently left out of the request.
        /// </summary>
        internal global::Entidades.Contracts.Dtos.FiltroArticuloPaginadoDto ToDto() => new global::Entidades.Contracts.Dtos.FiltroArticuloPaginadoDto
        {
            // Nothing is trimmed or converted, so an empty string is sent as empty, not turned
            // into null.
            Pagina           = Pagina,
            TamanoPagina     = TamanoPagina,
            OrdenCampo       = OrdenCampo,
            OrdenDireccion   = OrdenDireccion,
            FiltroCodigo     = FiltroCodigo,
            FiltroNombre     = FiltroNombre,
            FiltroCodBarra   = FiltroCodBarra,
            FiltroEstado     = FiltroEstado,
            FiltroHomologado = FiltroHomologado,
            FiltroGrupo      = FiltroGrupo,
            FiltroSubGrupo   = FiltroSubGrupo,
            FiltroMarca      = FiltroMarca,
            FiltroMedida     = FiltroMedida,
            FiltroFechaDesde = FiltroFechaDesde,
            FiltroFechaHasta = FiltroFechaHasta,
            FiltroGlobal     = FiltroGlobal,
            TipoVista        = TipoVista,
        };
    }
}
