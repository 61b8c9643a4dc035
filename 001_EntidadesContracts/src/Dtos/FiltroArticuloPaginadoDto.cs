/*
 * Carries a request for a paged, sorted and filtered article listing. It holds the page number and
 * size, and a sort field and direction as free strings. It also holds per-column text filters, an
 * optional homologation flag and an optional date range.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class FiltroArticuloPaginadoDto
    {
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public string OrdenCampo { get; set; }
        public string OrdenDireccion { get; set; }
        public string FiltroCodigo { get; set; }
        public string FiltroNombre { get; set; }
        public string FiltroCodBarra { get; set; }
        public string FiltroEstado { get; set; }
        /// <summary>
        /// This field is nullable, so a request can leave the filter unset instead of being forced
        /// to send true or false.
        /// </summary>
        public bool? FiltroHomologado { get; set; }
        public string FiltroGrupo { get; set; }
        public string FiltroSubGrupo { get; set; }
        public string FiltroMarca { get; set; }
        public string FiltroMedida { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroGlobal { get; set; }
        public string TipoVista { get; set; }
    }
}
