/*
 * Plain data carrier for one DetalleFormula line, holding codFormula and registro alongside
 * codarticulo, cantidad, costo and total. total is stored as given, not computed from cantidad and
 * costo.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleFormulaDto {
    public string codarticulo { get; set; }
    public double cantidad { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public int codFormula { get; set; }
    public int codempresa { get; set; }
    public string codmedida { get; set; }
    public string codalmacen { get; set; }
}
