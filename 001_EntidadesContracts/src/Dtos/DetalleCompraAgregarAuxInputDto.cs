/*
 * Same fields as DetalleCompra2AgregarAuxInputDto plus bl and auxiliar, all strings except the
 * three int identifiers codcompra, codempresa and registro.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCompraAgregarAuxInputDto
{
    public int codcompra { get; set; }
    public int codempresa { get; set; }
    public int registro { get; set; }
    public string gramo { get; set; }
    public string talla { get; set; }
    public string certificacion { get; set; }
    public string piscina { get; set; }
    public string bl { get; set; }
    public string auxiliar { get; set; }
}
