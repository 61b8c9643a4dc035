/*
 * Green and yellow thresholds for a named indicator, each a nullable decimal.
 */
namespace Entidades.Contracts.Dtos;

public class IndicadorUmbralInputDto
{
    public int Codempresa { get; set; }
    public string Indicador { get; set; } = "";
    public decimal? Verde { get; set; }
    public decimal? Amarillo { get; set; }
}
