/*
 * Counterpart of DetalleDocumccDto with costo in place of precio. Otherwise it has the same twelve
 * fields for one documcp detail line, including numero, tipodoc and registro.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleDocumcpDto {
    public string codarticulo { get; set; }
    public double cantidad { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public int numero { get; set; }
    public string codmedida { get; set; }
    public string tipodoc { get; set; }
    public string codalmacen { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public int codempresa { get; set; }
}
