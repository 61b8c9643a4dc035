/*
 * Holds the page, sort and filter settings for one bank-movement query: exact per-column values,
 * numeric and date ranges, context and visibility flags. Clonar duplicates the full set.
 */
using System;

namespace Entidades
{
    /// <summary>
    /// Filtros exactos de columnas + búsqueda global para movimientos de banco.
    /// </summary>
    public class FiltroMovimientoBancoPaginado
    {
        /// <summary>
        /// Defaults give page 1 of 100 rows ordered by "codmovimiento" descending.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "codmovimiento";
        public string OrdenDireccion { get; set; } = "DESC";
        /// <summary>
        /// Nullable numeric filters use null to mean no filter, so an explicit 0 remains a usable
        /// value.
        /// </summary>
        public int? FiltroCodMovimiento { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroCodCuentaBancaria { get; set; }
        public string FiltroCodTipo { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroDocumento { get; set; }
        /// <summary>
        /// FiltroMontoDesde and FiltroMontoHasta form an amount range, and either bound may be left
        /// null.
        /// </summary>
        public double? FiltroMontoDesde { get; set; }
        public double? FiltroMontoHasta { get; set; }
        public string FiltroOrigen { get; set; }
        public int? FiltroNroOrigen { get; set; }
        /// <summary>
        /// FiltroAnulado and FiltroConciliado are int? rather than bool, which gives three states:
        /// null, 0 or another number.
        /// </summary>
        public int? FiltroAnulado { get; set; }
        public int? FiltroConciliado { get; set; }
        public string FiltroSucursal { get; set; }
        public string FiltroCentro { get; set; }
        public string FiltroIngresoE { get; set; }
        public string FiltroGlobal { get; set; }
        public string SucursalContexto { get; set; }
        public bool OcultarAnulados { get; set; }

        /// <summary>
        /// Copies every property, including SucursalContexto and OcultarAnulados, into a new
        /// instance. All values are strings, numbers, bools or nullable structs, so the copy shares
        /// no mutable state with the original.
        /// </summary>
        public FiltroMovimientoBancoPaginado Clonar()
        {
            return new FiltroMovimientoBancoPaginado
            {
                Pagina = Pagina,
                TamanoPagina = TamanoPagina,
                OrdenCampo = OrdenCampo,
                OrdenDireccion = OrdenDireccion,
                FiltroCodMovimiento = FiltroCodMovimiento,
                FiltroFechaDesde = FiltroFechaDesde,
                FiltroFechaHasta = FiltroFechaHasta,
                FiltroCodCuentaBancaria = FiltroCodCuentaBancaria,
                FiltroCodTipo = FiltroCodTipo,
                FiltroDescripcion = FiltroDescripcion,
                FiltroDocumento = FiltroDocumento,
                FiltroMontoDesde = FiltroMontoDesde,
                FiltroMontoHasta = FiltroMontoHasta,
                FiltroOrigen = FiltroOrigen,
                FiltroNroOrigen = FiltroNroOrigen,
                FiltroAnulado = FiltroAnulado,
                FiltroConciliado = FiltroConciliado,
                FiltroSucursal = FiltroSucursal,
                FiltroCentro = FiltroCentro,
                FiltroIngresoE = FiltroIngresoE,
                FiltroGlobal = FiltroGlobal,
                SucursalContexto = SucursalContexto,
                OcultarAnulados = OcultarAnulados
            };
        }
    }
}
