/*
 * Filter by codproveedor, the fecemis-to-fecven date pair and codempresa; codproveedor starts null
 * despite its null! initializer.
 */
namespace Entidades.Contracts.Dtos;

public class ConsultasFechaProveedorInputDto
{
    public string codproveedor { get; set; } = null!;
    public DateTime fecemis { get; set; }
    public DateTime fecven { get; set; }
    public int codempresa { get; set; }
}
