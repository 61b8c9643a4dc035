/*
 * Row shape for listing documcp detail lines. It matches DetalleDocumccListaDto with costo in
 * place of precio and carries no registro, numero or tipodoc.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleDocumcpListaDto {
    public string codarticulo { get; set; }
    public string nombrearticulo { get; set; }
    public string codalmacen { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public string codmedida { get; set; }
    public double cantidad { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
}
