/*
 * Holds paging, sorting, typed filter values and two context settings for one paged query. It
 * offers Clonar to copy the settings and ToDto to map them onto the contracts DTO. Both copy the
 * same twenty-three properties, so the clone and the DTO see identical values. Code, origin
 * number, annulment and reconciliation filters are nullable ints, amount bounds are nullable
 * decimals and dates are nullable DateTimes, where null means the filter has no value.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Cabecera del Grid de Movimiento de Bancos paginado.
    // Calco de FiltroMovimientoCajaPaginado sin CajaContexto/SoloNoVinculados
    // y con CodCuentaBancaria (la PK del maestro cuenta bancaria).
    public class FiltroMovimientoBancoPaginado
    {
        /// <summary>
        /// A new instance asks for page 1 of 100 rows, ordered by "codmovimiento" with direction
        /// "DESC".
        /// </summary>
        public int    Pagina          { get; set; } = 1;
        public int    TamanoPagina    { get; set; } = 100;
        public string OrdenCampo      { get; set; } = "codmovimiento";
        public string OrdenDireccion  { get; set; } = "DESC";

        public System.Nullable<int>      FiltroCodMovimiento  { get; set; }
        public System.Nullable<System.DateTime> FiltroFechaDesde { get; set; }
        public System.Nullable<System.DateTime> FiltroFechaHasta { get; set; }
        public string FiltroCodCuentaBancaria { get; set; }
        public string FiltroCodTipo      { get; set; }
        public string FiltroDescripcion  { get; set; }
        public string FiltroDocumento    { get; set; }
        public System.Nullable<decimal>  FiltroMontoDesde { get; set; }
        public System.Nullable<decimal>  FiltroMontoHasta { get; set; }
        public string FiltroOrigen       { get; set; }
        public System.Nullable<int>      FiltroNroOrigen  { get; set; }
        /// <summary>
        /// Nullable int flags: null is distinct from 0, so an unset filter is not sent as a zero
        /// value.
        /// </summary>
        public System.Nullable<int>      FiltroAnulado    { get; set; }
        public System.Nullable<int>      FiltroConciliado { get; set; }
        public string FiltroSucursal     { get; set; }
        public string FiltroCentro       { get; set; }
        public string FiltroIngresoE     { get; set; }
        public string FiltroGlobal       { get; set; }
        public string SucursalContexto   { get; set; }
        /// <summary>
        /// A plain bool with no default, so it starts false and is always sent, unlike the nullable
        /// filters.
        /// </summary>
        public bool OcultarAnulados { get; set; }

        /// <summary>
        /// Each property is reassigned rather than shared, and all are strings, value types or
        /// nullable value types, so later changes to the clone's properties leave this instance
        /// untouched. A property added to the class must be added here and in ToDto to survive both
        /// copies.
        /// </summary>
        public FiltroMovimientoBancoPaginado Clonar() => new FiltroMovimientoBancoPaginado
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
            FiltroCodMovimiento = FiltroCodMovimiento, FiltroFechaDesde = FiltroFechaDesde, FiltroFechaHasta = FiltroFechaHasta,
            FiltroCodCuentaBancaria = FiltroCodCuentaBancaria, FiltroCodTipo = FiltroCodTipo, FiltroDescripcion = FiltroDescripcion,
            FiltroDocumento = FiltroDocumento, FiltroMontoDesde = FiltroMontoDesde, FiltroMontoHasta = FiltroMontoHasta,
            FiltroOrigen = FiltroOrigen, FiltroNroOrigen = FiltroNroOrigen, FiltroAnulado = FiltroAnulado,
            FiltroConciliado = FiltroConciliado, FiltroSucursal = FiltroSucursal, FiltroCentro = FiltroCentro,
            FiltroIngresoE = FiltroIngresoE, FiltroGlobal = FiltroGlobal,
            SucursalContexto = SucursalContexto, OcultarAnulados = OcultarAnulados,
        };

        /// <summary>
        /// Mirrors Clonar line for line, copying all twenty-three properties onto the DTO.
        /// </summary>
        internal global::Entidades.Contracts.Dtos.FiltroMovimientoBancoPaginadoDto ToDto() => new global::Entidades.Contracts.Dtos.FiltroMovimientoBancoPaginadoDto
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
            FiltroCodMovimiento = FiltroCodMovimiento, FiltroFechaDesde = FiltroFechaDesde, FiltroFechaHasta = FiltroFechaHasta,
            FiltroCodCuentaBancaria = FiltroCodCuentaBancaria, FiltroCodTipo = FiltroCodTipo, FiltroDescripcion = FiltroDescripcion,
            FiltroDocumento = FiltroDocumento, FiltroMontoDesde = FiltroMontoDesde, FiltroMontoHasta = FiltroMontoHasta,
            FiltroOrigen = FiltroOrigen, FiltroNroOrigen = FiltroNroOrigen, FiltroAnulado = FiltroAnulado,
            FiltroConciliado = FiltroConciliado, FiltroSucursal = FiltroSucursal, FiltroCentro = FiltroCentro,
            FiltroIngresoE = FiltroIngresoE, FiltroGlobal = FiltroGlobal,
            SucursalContexto = SucursalContexto, OcultarAnulados = OcultarAnulados,
        };
    }
}
