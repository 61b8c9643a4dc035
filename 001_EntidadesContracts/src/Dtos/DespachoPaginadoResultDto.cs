/*
 * Same two properties as DespachoPaginadoBusquedaResultDto: TotalPaginas and a nullable-by-default
 * Grid.
 */
namespace Entidades.Contracts.Dtos;

public class DespachoPaginadoResultDto
{
    public int TotalPaginas { get; set; }
    public GalvefenTablaDto Grid { get; set; }
}
