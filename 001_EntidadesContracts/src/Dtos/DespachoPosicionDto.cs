/*
 * Locates a row as a Pagina and Fila pair; both default to 0.
 */
namespace Entidades.Contracts.Dtos;

public class DespachoPosicionDto
{
    public int Pagina { get; set; }
    public int Fila { get; set; }
}
