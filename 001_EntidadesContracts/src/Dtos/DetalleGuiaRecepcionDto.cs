/*
 * Plain data carrier for one DetalleGuiaRecepcion line. gramos, talla, piscina and certificacion
 * are free strings, while factor and cantidad are doubles with no relation between them enforced
 * here.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleGuiaRecepcionDto {
    public int codguia { get; set; }
    public int codempresa { get; set; }
    public int registro { get; set; }
    public string codarticulo { get; set; }
    public string gramos { get; set; }
    public string codmedida { get; set; }
    public double factor { get; set; }
    public string talla { get; set; }
    public string piscina { get; set; }
    public double cantidad { get; set; }
    public string certificacion { get; set; }
}
