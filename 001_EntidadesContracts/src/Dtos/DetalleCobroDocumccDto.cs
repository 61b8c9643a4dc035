/*
 * Cobro document line with tipodoc, numerodoc and numero, a double montoabono, integer codcobro,
 * registro and codempresa, and a string sucursal.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCobroDocumccDto
{
    public int codcobro { get; set; }
    public int registro { get; set; }
    public string tipodoc { get; set; }
    public string numerodoc { get; set; }
    public int numero { get; set; }
    public double montoabono { get; set; }
    public int codempresa { get; set; }
    public string sucursal { get; set; }
}
