/*
 * Bundles the settings for one query over cash movements: page, sort, exact per-column filters,
 * date and amount ranges, a global term and the cash-box context. Clonar duplicates the whole set.
 */
using System;

namespace Entidades
{
    /// <summary>
    /// Filtros exactos por columna + búsqueda global para movimientos de caja.
    /// </summary>
    public class FiltroMovimientoCajaPaginado
    {
        /// <summary>
        /// Defaults are page 1, 100 rows, sorted by "codmovimiento" descending.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "codmovimiento";
        public string OrdenDireccion { get; set; } = "DESC";

        /// <summary>
        /// Nullable filters mean no condition while null, so 0 can still be requested as a value.
        /// </summary>
        public int? FiltroCodMovimiento { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroCodCaja { get; set; }
        public string FiltroCodTipo { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroDocumento { get; set; }
        /// <summary>
        /// The two amount bounds are independent: one may be set while the other stays null.
        /// </summary>
        public double? FiltroMontoDesde { get; set; }
        public double? FiltroMontoHasta { get; set; }
        public string FiltroOrigen { get; set; }
        public int? FiltroNroOrigen { get; set; }
        /// <summary>
        /// This is int? rather than bool, which gives three states: null, 0 or another number.
        /// </summary>
        public int? FiltroAnulado { get; set; }
        public string FiltroSucursal { get; set; }
        public string FiltroCentro { get; set; }
        public string FiltroAux { get; set; }
        public string FiltroGlobal { get; set; }
        /// <summary>Sucursal del contexto.</summary>
        public string SucursalContexto { get; set; }
        /// <summary>Caja del contexto.</summary>
        public string CajaContexto { get; set; }
        /// <summary>
        /// OcultarAnulados and SoloNoVinculados both default to false; unlike the nullable filters
        /// above, they cannot be left unset.
        /// </summary>
        public bool OcultarAnulados { get; set; }
        public bool SoloNoVinculados { get; set; }

        /// <summary>
        /// Copies all properties, including both context strings and both flags. Each one is a
        /// string, number, bool or nullable struct, so edits to the copy leave the original
        /// untouched.
        /// </summary>
        public FiltroMovimientoCajaPaginado Clonar()
        {
            return new FiltroMovimientoCajaPaginado
            {
                Pagina = Pagina,
                TamanoPagina = TamanoPagina,
                OrdenCampo = OrdenCampo,
                OrdenDireccion = OrdenDireccion,
                FiltroCodMovimiento = FiltroCodMovimiento,
                FiltroFechaDesde = FiltroFechaDesde,
                FiltroFechaHasta = FiltroFechaHasta,
                FiltroCodCaja = FiltroCodCaja,
                FiltroCodTipo = FiltroCodTipo,
                FiltroDescripcion = FiltroDescripcion,
                FiltroDocumento = FiltroDocumento,
                FiltroMontoDesde = FiltroMontoDesde,
                FiltroMontoHasta = FiltroMontoHasta,
                FiltroOrigen = FiltroOrigen,
                FiltroNroOrigen = FiltroNroOrigen,
                FiltroAnulado = FiltroAnulado,
                FiltroSucursal = FiltroSucursal,
                FiltroCentro = FiltroCentro,
                FiltroAux = FiltroAux,
                FiltroGlobal = FiltroGlobal,
                SucursalContexto = SucursalContexto,
                CajaContexto = CajaContexto,
                OcultarAnulados = OcultarAnulados,
                SoloNoVinculados = SoloNoVinculados
            };
        }
    }
}
