/*
 * Same identifying trio as the deposito input, registro, codcobro and codempresa, but with
 * recaudacion, vinculado and envioCuentaIngresos, all ints.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCobroFormaActualizarRecaudacionInputDto
{
    public int recaudacion { get; set; }
    public int registro { get; set; }
    public int codcobro { get; set; }
    public int codempresa { get; set; }
    public int vinculado { get; set; }
    public int envioCuentaIngresos { get; set; }
}
