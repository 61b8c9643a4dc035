/*
 * Filter by placa and codempresa over the date pair fecemis to fecven.
 */
namespace Entidades.Contracts.Dtos;
public class ConsultasTransporteInputDto
{
    public string placa { get; set; } = null!;
    public DateTime fecemis { get; set; }
    public DateTime fecven { get; set; }
    public int codempresa { get; set; }
}
