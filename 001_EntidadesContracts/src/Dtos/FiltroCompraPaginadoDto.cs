/*
 * Carries a request for a paged purchase listing. It holds the page number and size, the sort
 * field and direction as strings, and text filters for code, supplier, document, status,
 * FiltroPlazo, document type, user and description. It also holds an optional date range, a global
 * search term and a view type.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class FiltroCompraPaginadoDto
    {
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public string OrdenCampo { get; set; }
        public string OrdenDireccion { get; set; }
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
        public string TipoVista { get; set; }
    }
}
