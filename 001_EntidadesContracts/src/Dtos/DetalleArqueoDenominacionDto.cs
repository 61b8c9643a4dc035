/*
 * Denominacion row with a display nombre and double cantidad and valor; DetalleArqueoDto has no
 * valor.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleArqueoDenominacionDto
{
    public string tipo { get; set; }
    public string coddenominacion { get; set; }
    public string nombre { get; set; }
    public double cantidad { get; set; }
    public double valor { get; set; }
}
