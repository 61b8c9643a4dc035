/*
 * Defines a table of column names and nullable-object rows, and a page-and-row position whose
 * properties are lowercase.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class DevolucionFacturaTablaDto
{
    public List<string> Columnas { get; set; } = new();
    public List<List<object?>> Filas { get; set; } = new();
}

public class DevolucionFacturaPosicionDto
{
    public int pagina { get; set; }
    public int fila { get; set; }
}
