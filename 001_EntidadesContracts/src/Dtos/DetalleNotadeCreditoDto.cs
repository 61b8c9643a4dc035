/*
 * Plain data carrier for one notadecredito detail line, holding codnotadecredito and registro.
 * Apart from that property, it has the same fields as DetalleDespachoDto. It stores descuento,
 * totalsindesc and pendiente as given rather than computing them.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleNotadeCreditoDto {
    public string codarticulo { get; set; }
    public double cantidad { get; set; }
    public double precio { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public int codnotadecredito { get; set; }
    public string codmedida { get; set; }
    public string codalmacen { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public double descuento { get; set; }
    public double totalsindesc { get; set; }
    public int codempresa { get; set; }
    public string tipoorigen { get; set; }
    public int nroorigen { get; set; }
    public int renglonorigen { get; set; }
    public double pendiente { get; set; }
}
