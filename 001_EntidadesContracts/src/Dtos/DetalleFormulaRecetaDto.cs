/*
 * Holds only Articulo, Cantidad and Costo, named in PascalCase unlike the other DetalleFormula
 * DTOs.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleFormulaRecetaDto {
    public string Articulo { get; set; }
    public double Cantidad { get; set; }
    public double Costo { get; set; }
}
