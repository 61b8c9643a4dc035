/*
 * Per-product row holding quantity, required hours and cost, all as decimals.
 */
namespace Entidades.Contracts.Dtos;

public class PphModDto
{
    public string  codarticulo     { get; set; } = "";
    public string  nombre          { get; set; } = "";
    public decimal cantidad        { get; set; }
    public decimal horasrequeridas { get; set; }
    public decimal costomod        { get; set; }
}
