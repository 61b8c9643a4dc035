/*
 * Generic table of column names and rows of untyped cells. Both lists start null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DescuadreContableTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }
}
