/*
 * Filter by codalmacen and codempresa, plus an int filtroStock that defaults to zero.
 */
namespace Entidades.Contracts.Dtos;
public class ConsultasStockInputDto
{
    public string codalmacen { get; set; } = null!;
    public int codempresa { get; set; }
    public int filtroStock { get; set; }
}
