/*
 * Defines ExtractoBancarioLoteTablaDto and ExtractoBancoPlantillaTablaDto, two identical
 * column-and-row table shapes. Both lists start empty, and each row is an untyped object list.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ExtractoBancarioLoteTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class ExtractoBancoPlantillaTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
}
