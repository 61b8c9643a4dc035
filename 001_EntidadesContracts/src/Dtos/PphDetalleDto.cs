/*
 * One row of PphAtomicoInputDto.Detalles, holding a product with its recipe, planned quantity and
 * estimated sale price, plus int registro and ordenid.
 */
namespace Entidades.Contracts.Dtos;

public class PphDetalleDto
{
    public int       registro          { get; set; }
    public int       recetaid          { get; set; }
    public string    codarticulo       { get; set; } = "";
    public string    nombre            { get; set; } = "";
    public decimal    cantidadplanificada { get; set; }
    public decimal    precioventaestimado { get; set; }
    public int        ordenid            { get; set; }
}
