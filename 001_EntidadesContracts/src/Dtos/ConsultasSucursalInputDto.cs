/*
 * Filter for one codsucursal and codempresa on a single fecemis date rather than a range.
 */
namespace Entidades.Contracts.Dtos;
public class ConsultasSucursalInputDto
{
    public DateTime fecemis { get; set; }
    public string codsucursal { get; set; } = null!;
    public int codempresa { get; set; }
}
