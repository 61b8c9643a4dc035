/*
 * Generic column-and-row table; both lists start empty and each row holds untyped cells.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class GalvefenTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
}
