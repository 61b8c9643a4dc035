using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // DTO universal para presentar cualquier consulta tabular
    public class PagoTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
}
