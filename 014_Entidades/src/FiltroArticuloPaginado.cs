using System;

namespace Entidades
{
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
        /// Copies every one of the 17 properties. All of them are strings, ints or nullable value
        /// types, so later changes to the clone leave the original unchanged.
        /// </summary>
        public FiltroArticuloPaginado Clonar()
        {
            // FiltroGlobal is copied too, so a clone keeps the global search text.
            return new FiltroArticuloPaginado
            {
                Pagina = this.Pagina,
                TamanoPagina = this.TamanoPagina,
                OrdenCampo = this.OrdenCampo,
                OrdenDireccion = this.OrdenDireccion,
                FiltroCodigo = this.FiltroCodigo,
                FiltroNombre = this.FiltroNombre,
                FiltroCodBarra = this.FiltroCodBarra,
                FiltroEstado = this.FiltroEstado,
                FiltroHomologado = this.FiltroHomologado,
                FiltroGrupo = this.FiltroGrupo,
                FiltroSubGrupo = this.FiltroSubGrupo,
                FiltroMarca = this.FiltroMarca,
                FiltroMedida = this.FiltroMedida,
                FiltroFechaDesde = this.FiltroFechaDesde,
                FiltroFechaHasta = this.FiltroFechaHasta,
                FiltroGlobal = this.FiltroGlobal,
                TipoVista = this.TipoVista
            };
        }
    }
}
