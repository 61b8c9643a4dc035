/*
 * Row shape for listing DetalleFormula lines. It has the same fields as DetalleFormulaFormulaDto
 * without Stock and StockFaltante.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleFormulaListaDto {
    public string codarticulo { get; set; }
    public string nombrearticulo { get; set; }
    public string codalmacen { get; set; }
    public string codmedida { get; set; }
    public double cantidad { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
}
