/*
 * Asks for a company's paged sales-invoice returns; Filtro starts as a default instance, not null.
 */
namespace Entidades.Contracts.Dtos;

public class DevolucionFacturaPaginadoInputDto
{
    public int Codempresa { get; set; }
    public FiltroDevolucionFacturaPaginadoDto Filtro { get; set; } = new();
}
