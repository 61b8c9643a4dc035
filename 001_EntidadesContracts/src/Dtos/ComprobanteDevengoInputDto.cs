/*
 * Input naming one comprobante by Codempresa and Numerocomprobante, with a Cancelar flag that
 * defaults to false.
 */
namespace Entidades.Contracts.Dtos;

public class ComprobanteDevengoInputDto
{
    public int Codempresa { get; set; }
    public int Numerocomprobante { get; set; }
    public bool Cancelar { get; set; }
}
