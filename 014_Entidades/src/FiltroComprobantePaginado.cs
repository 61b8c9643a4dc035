/*
 * Holds search text, paging, a date range, a mode and sort values as settable properties. Every
 * filter field is a string, including FiltroFecha.
 */
using System;

namespace Entidades
{
    public class FiltroComprobantePaginado
    {
        public string FiltroBusqueda { get; set; }
        public string FiltroNumero { get; set; }
        public string FiltroFecha { get; set; }
        public string FiltroTipo { get; set; }
        public string FiltroDescripcionTipo { get; set; }
        public string FiltroDescripcionGeneral { get; set; }
        public string FiltroAuxiliar { get; set; }
        public string FiltroOrigen { get; set; }

        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 50;
        /// <summary>
        /// DateTime.Today is evaluated each time an instance is created, so FechaIni and FechaFin
        /// both start at midnight of the current day.
        /// </summary>
        public DateTime FechaIni { get; set; } = DateTime.Today;
        public DateTime FechaFin { get; set; } = DateTime.Today;
        public string Modo { get; set; } = "DIARIO";
        public string OrdenCampo { get; set; } = "numerocomprobante";
        public string OrdenDireccion { get; set; } = "DESC";
    }
}
