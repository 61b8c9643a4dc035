using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class FiltroProvisionPaginado
    {
        public int    Pagina          { get; set; } = 1;
        public int    TamanoPagina    { get; set; } = 100;
        public string OrdenCampo      { get; set; } = "Codigo";
        public string OrdenDireccion  { get; set; } = "DESC";

        public string FiltroCodigo    { get; set; }
        public string FiltroTipoDoc   { get; set; }
        public string FiltroProveedor { get; set; }
        public string FiltroDocumento { get; set; }
        public string FiltroEstado    { get; set; }
        public string FiltroPlazo     { get; set; }
        public string FiltroUsuario   { get; set; }
        public string FiltroDescripcion { get; set; }
        public string TipoVista       { get; set; } = "TODOS";
        public System.DateTime? FiltroFechaDesde { get; set; }
        public System.DateTime? FiltroFechaHasta { get; set; }
        public string FiltroGlobal    { get; set; }
        /// <summary>
        /// Usuario is a separate member from FiltroUsuario, and ToDto sends each to its own DTO
        /// member.
        /// </summary>
        public string Usuario         { get; set; }

        /// <summary>
        /// Copies all seventeen properties one to one; nothing is defaulted here, so nulls reach
        /// the DTO as null.
        /// </summary>
        internal global::Entidades.Contracts.Dtos.FiltroProvisionPaginadoDto ToDto() => new global::Entidades.Contracts.Dtos.FiltroProvisionPaginadoDto
        {
            Pagina              = Pagina,
            TamanoPagina        = TamanoPagina,
            OrdenCampo          = OrdenCampo,
            OrdenDireccion      = OrdenDireccion,
            FiltroCodigo        = FiltroCodigo,
            FiltroTipoDoc       = FiltroTipoDoc,
            FiltroProveedor     = FiltroProveedor,
            FiltroDocumento     = FiltroDocumento,
            FiltroEstado        = FiltroEstado,
            FiltroPlazo         = FiltroPlazo,
            FiltroUsuario       = FiltroUsuario,
            FiltroDescripcion   = FiltroDescripcion,
            FiltroFechaDesde    = FiltroFechaDesde,
            FiltroFechaHasta    = FiltroFechaHasta,
            FiltroGlobal        = FiltroGlobal,
            TipoVista           = TipoVista,
            Usuario             = Usuario,
        };
    }
}
