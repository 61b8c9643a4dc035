/*
 * Three ints; Recaudacion and variasFacturas are typed int, not bool.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCobroDocumccCobroFacturaDto
{
    public int codcobro { get; set; }
    public int Recaudacion { get; set; }
    public int variasFacturas { get; set; }
}
