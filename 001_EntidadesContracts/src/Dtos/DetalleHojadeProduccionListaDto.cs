/*
 * Row shape for listing DetalleHojadeProduccion lines. It keeps both quantities, costo, total, the
 * two weights and nombrearticulo. It drops codHojadeProduccion, codempresa, tipoMovimiento, the
 * dates, estado, usuario, codcliente2, color, lotemarcado and both talla fields.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleHojadeProduccionListaDto {
    public string codarticulo { get; set; }
    public string nombrearticulo { get; set; }
    public string codalmacen { get; set; }
    public string codmedida { get; set; }
    public double cantidad { get; set; }
    public double cantidadf { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public double pesobruto { get; set; }
    public double pesoneto { get; set; }

}
