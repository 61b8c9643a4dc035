/*
 * Carries depositado and nrodeposito beside registro, codcobro and codempresa; depositado is an
 * int, not a bool.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCobroFormaActualizarDepositoInputDto
{
    public int depositado { get; set; }
    public int registro { get; set; }
    public int codcobro { get; set; }
    public int codempresa { get; set; }
    public int nrodeposito { get; set; }
}
