/*
 * Reduced comprobante line: codcuenta with its descripcioncuenta, a line descripcion, and double
 * debe and haber.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleComprobanteFiscalDto
{
    public string codcuenta { get; set; }
    public string descripcioncuenta { get; set; }
    public string descripcion { get; set; }
    public double debe { get; set; }
    public double haber { get; set; }
}
