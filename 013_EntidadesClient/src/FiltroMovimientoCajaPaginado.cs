/*
 * Holds paging, sorting, typed filter values and four context settings for one paged query. Clonar
 * copies the settings into a new instance, and ToDto maps them onto the contracts DTO. Both
 * methods list the same twenty-four properties. Nullable ints, decimals and DateTimes use null for
 * a filter with no value, while the text filters and contexts start null. A new instance asks for
 * page 1 of 100 rows, ordered by "codmovimiento" with direction "DESC".
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Cabecera del Grid de Movimiento de Cajas paginado.
    // Los campos extra responden a contexto UI (SucursalContexto,
    // CajaContexto, OcultarAnulados, SoloNoVinculados).
    public class FiltroMovimientoCajaPaginado
    {
        public int    Pagina          { get; set; } = 1;
        public int    TamanoPagina    { get; set; } = 100;
        public string OrdenCampo      { get; set; } = "codmovimiento";
        public string OrdenDireccion  { get; set; } = "DESC";

        public System.Nullable<int>      FiltroCodMovimiento  { get; set; }
        public System.Nullable<System.DateTime> FiltroFechaDesde { get; set; }
        public System.Nullable<System.DateTime> FiltroFechaHasta { get; set; }
        public string FiltroCodCaja       { get; set; }
        public string FiltroCodTipo       { get; set; }
        public string FiltroDescripcion   { get; set; }
        public string FiltroDocumento     { get; set; }
        /// <summary>
        /// The amount range uses two nullable decimals, so either bound can be set alone, such as a
        /// lower bound of 100 with no upper bound.
        /// </summary>
        public System.Nullable<decimal>  FiltroMontoDesde { get; set; }
        public System.Nullable<decimal>  FiltroMontoHasta { get; set; }
        public string FiltroOrigen        { get; set; }
        public System.Nullable<int>      FiltroNroOrigen  { get; set; }
        public System.Nullable<int>      FiltroAnulado    { get; set; }
        public string FiltroSucursal      { get; set; }
        public string FiltroCentro        { get; set; }
        public string FiltroAux           { get; set; }
        public string FiltroGlobal        { get; set; }
        public string SucursalContexto    { get; set; }
        /// <summary>
        /// The contexts are separate from FiltroSucursal and FiltroCodCaja, and both pairs go to
        /// the DTO as distinct members.
        /// </summary>
        public string CajaContexto        { get; set; }
        /// <summary>
        /// These bools have no initializer, so both start false and are always sent.
        /// </summary>
        public bool   OcultarAnulados     { get; set; }
        public bool   SoloNoVinculados    { get; set; }

        /// <summary>
        /// Builds an independent copy: every property is a string or a value type, so changing a
        /// property on the copy does not change this filter. Keep this list in step with ToDto when
        /// properties are added.
        /// </summary>
        public FiltroMovimientoCajaPaginado Clonar() => new FiltroMovimientoCajaPaginado
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
            FiltroCodMovimiento = FiltroCodMovimiento, FiltroFechaDesde = FiltroFechaDesde, FiltroFechaHasta = FiltroFechaHasta,
            FiltroCodCaja = FiltroCodCaja, FiltroCodTipo = FiltroCodTipo, FiltroDescripcion = FiltroDescripcion,
            FiltroDocumento = FiltroDocumento, FiltroMontoDesde = FiltroMontoDesde, FiltroMontoHasta = FiltroMontoHasta,
            FiltroOrigen = FiltroOrigen, FiltroNroOrigen = FiltroNroOrigen, FiltroAnulado = FiltroAnulado,
            FiltroSucursal = FiltroSucursal, FiltroCentro = FiltroCentro, FiltroAux = FiltroAux, FiltroGlobal = FiltroGlobal,
            SucursalContexto = SucursalContexto, CajaContexto = CajaContexto,
            OcultarAnulados = OcultarAnulados, SoloNoVinculados = SoloNoVinculados,
        };

        /// <summary>
        /// Maps the same twenty-four properties onto the same-named DTO members.
        /// </summary>
        internal global::Entidades.Contracts.Dtos.FiltroMovimientoCajaPaginadoDto ToDto() => new global::Entidades.Contracts.Dtos.FiltroMovimientoCajaPaginadoDto
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
            FiltroCodMovimiento = FiltroCodMovimiento, FiltroFechaDesde = FiltroFechaDesde, FiltroFechaHasta = FiltroFechaHasta,
            FiltroCodCaja = FiltroCodCaja, FiltroCodTipo = FiltroCodTipo, FiltroDescripcion = FiltroDescripcion,
            FiltroDocumento = FiltroDocumento, FiltroMontoDesde = FiltroMontoDesde, FiltroMontoHasta = FiltroMontoHasta,
            FiltroOrigen = FiltroOrigen, FiltroNroOrigen = FiltroNroOrigen, FiltroAnulado = FiltroAnulado,
            FiltroSucursal = FiltroSucursal, FiltroCentro = FiltroCentro, FiltroAux = FiltroAux, FiltroGlobal = FiltroGlobal,
            SucursalContexto = SucursalContexto, CajaContexto = CajaContexto,
            OcultarAnulados = OcultarAnulados, SoloNoVinculados = SoloNoVinculados,
        };
    }
}
