/*
 * Holds filter, paging and sort values as plain settable properties, with no logic of its own.
 */
using System;

namespace Entidades
{
    public class FiltroCompraPaginado
    {
        public string FiltroCodigo { get; set; }
        public string FiltroProveedor { get; set; }
        public string FiltroDocumento { get; set; }
        public string FiltroEstado { get; set; }
        public string FiltroPlazo { get; set; }
        public string FiltroTipoDocumento { get; set; }
        public string FiltroUsuario { get; set; }
        public string FiltroDescripcion { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroGlobal { get; set; }

        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "Codigo";
        public string OrdenDireccion { get; set; } = "DESC";
        public string TipoVista { get; set; } = "TODOS";
    }
}
