/*
 * Two-string item, codcaja and nombre, both defaulting to empty rather than null.
 */
namespace Entidades.Contracts.Dtos;

public class ConciliacionCajaCajaCboDto
{
    public string codcaja { get; set; } = "";
    public string nombre { get; set; } = "";
}
