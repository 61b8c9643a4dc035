using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Read model tabular de ingresos (mismodatos), para grids dinámicos.
    /// </summary>
    public class RhIngresosTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }
}
