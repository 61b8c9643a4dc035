/*
 * Holds a table as a list of column names plus rows of untyped values, and both lists start empty
 * rather than null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public partial class DetalleFacturaTablaDto
    {
        public List<string> Columnas { get; set; } = new();
        /// <summary>
        /// Nothing ties a row's length or order to Columnas, and readers must cast each object
        /// value themselves.
        /// </summary>
        public List<List<object>> Filas { get; set; } = new();
    }
}
