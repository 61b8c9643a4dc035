/*
 * Groups every value needed to request one page of invoices: position, size, sort, per-column text
 * filters, a date range and a global term. Clonar produces an independent copy of the whole set.
 */
namespace Entidades
{
    /// <summary>
    /// Filtros, orden y paginación para la consulta de facturas.
    /// </summary>
    public class FiltroFacturaPaginado
    {
        /// <summary>
        /// Defaults give page 1 of 100 rows sorted by "Codigo" descending; nothing here checks that
        /// Pagina or TamanoPagina are positive.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "Codigo";
        public string OrdenDireccion { get; set; } = "DESC";
        /// <summary>
        /// Text filters stay null until set.
        /// </summary>
        public string FiltroCodigo { get; set; }
        public string FiltroCliente { get; set; }
        public string FiltroDocumento { get; set; }
        public string FiltroEstado { get; set; }
        /// <summary>
        /// These are nullable so an unset bound (null) is told apart from any real date, and either
        /// bound may be set alone.
        /// </summary>
        public System.DateTime? FiltroFechaDesde { get; set; }
        public System.DateTime? FiltroFechaHasta { get; set; }
        public string FiltroPlazo { get; set; }
        public string FiltroReferencia { get; set; }
        public string FiltroAutorizacion { get; set; }
        public string FiltroUsuario { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroSucursalCol { get; set; }
        public string FiltroGuia { get; set; }
        public string FiltroGuiasDetalle { get; set; }
        public string FiltroGlobal { get; set; }

        /// <summary>
        /// Copies every property into a new instance. All of them are strings, ints or nullable
        /// dates, so later changes to either object never reach the other.
        /// </summary>
        public FiltroFacturaPaginado Clonar()
        {
            return new FiltroFacturaPaginado
            {
                Pagina = Pagina,
                TamanoPagina = TamanoPagina,
                OrdenCampo = OrdenCampo,
                OrdenDireccion = OrdenDireccion,
                FiltroCodigo = FiltroCodigo,
                FiltroCliente = FiltroCliente,
                FiltroDocumento = FiltroDocumento,
                FiltroEstado = FiltroEstado,
                FiltroFechaDesde = FiltroFechaDesde,
                FiltroFechaHasta = FiltroFechaHasta,
                FiltroPlazo = FiltroPlazo,
                FiltroReferencia = FiltroReferencia,
                FiltroAutorizacion = FiltroAutorizacion,
                FiltroUsuario = FiltroUsuario,
                FiltroDescripcion = FiltroDescripcion,
                FiltroSucursalCol = FiltroSucursalCol,
                FiltroGuia = FiltroGuia,
                FiltroGuiasDetalle = FiltroGuiasDetalle,
                FiltroGlobal = FiltroGlobal
            };
        }
    }
}
