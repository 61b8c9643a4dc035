/*
 * Arqueo line with integer codarqueo, registro and codempresa, plus tipo, coddenominacion and a
 * double cantidad.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleArqueoDto
{
    public int registro { get; set; }
    public int codarqueo { get; set; }
    public string tipo { get; set; }
    public string coddenominacion { get; set; }
    public double cantidad { get; set; }
    public int codempresa { get; set; }
}
