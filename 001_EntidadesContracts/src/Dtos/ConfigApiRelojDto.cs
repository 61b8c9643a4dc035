/*
 * Holds clientId, secret and baseUrl plus two company codes; every member is nullable, so unset
 * values stay null.
 */
namespace Entidades.Contracts.Dtos;

public class ConfigApiRelojDto
{
    public string? clientId { get; set; }
    public string? secret { get; set; }
    public string? baseUrl { get; set; }
    public int? codempresaLocal { get; set; }
    public int? codempresaCentral { get; set; }
}
