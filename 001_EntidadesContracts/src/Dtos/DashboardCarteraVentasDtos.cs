using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashBoardTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// Solo en Dashboard; no se materializa en tablas propias.
    /// </summary>
    public class DashBoardCarVsCobInputDto
    {
        public int codempresa { get; set; }
        public DateTime desde { get; set; }
        public DateTime hasta { get; set; }
        public string sucursalesCsv { get; set; }
        public string sucursalesCredito { get; set; }
        public string sucursalesEfectivo { get; set; }
        public string agrupacion { get; set; }
        public bool porSucursal { get; set; }
    }
}
