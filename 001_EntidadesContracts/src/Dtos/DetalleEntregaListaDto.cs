/*
 * Row shape for listing entrega detail lines, matching DetalleDespachoListaDto field for field. It
 * adds nombrearticulo and leaves out codentrega, codempresa and descuento from DetalleEntregaDto.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleEntregaListaDto {
    public string codarticulo { get; set; }
    public string nombrearticulo { get; set; }
    public string codalmacen { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public string codmedida { get; set; }
    public double cantidad { get; set; }
    public double precio { get; set; }
    public double total { get; set; }
    public string tipoorigen { get; set; }
    public int nroorigen { get; set; }
    public int renglonorigen { get; set; }
    public double pendiente { get; set; }
    public int registro { get; set; }
    public double totalsindesc { get; set; }
}
