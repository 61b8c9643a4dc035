/*
 * Pairs an integer TotalPaginas with a GalvefenTablaDto Grid that stays null until assigned.
 */
namespace Entidades.Contracts.Dtos;

public class DespachoPaginadoBusquedaResultDto
{
    public int TotalPaginas { get; set; }
    public GalvefenTablaDto Grid { get; set; }
}
