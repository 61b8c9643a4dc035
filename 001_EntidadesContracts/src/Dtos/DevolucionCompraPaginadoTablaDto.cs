/*
 * Defines a generic paged table of purchase returns as column names and rows of nullable objects.
 * It also defines a page-and-row position and a search input holding two SQL strings, the page
 * requested and the rows per page.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class DevolucionCompraPaginadoTablaDto
{
    public List<string> Columnas { get; set; } = new();
    public List<List<object?>> Filas { get; set; } = new();
    public int TotalPaginas { get; set; }
}

public class DevolucionCompraPosicionDto
{
    public int Pagina { get; set; }
    public int Fila { get; set; }
}

public class DevolucionCompraPaginadoBusquedaInputDto
{
    public int codempresa { get; set; }
    public string strsql { get; set; } = "";
    public string strsql2 { get; set; } = "";
    public int paginasolicitada { get; set; }
    public int registrospagina { get; set; }
}
