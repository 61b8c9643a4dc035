/*
 * Holds two contract shapes: a column-and-row table for reconciliation grids, and a Success flag
 * with a Mensaje text for late-item results.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ConciliacionCajaTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class ConciliacionTardiosResultDto
    {
        public bool Success { get; set; }
        public string Mensaje { get; set; }
    }
}
