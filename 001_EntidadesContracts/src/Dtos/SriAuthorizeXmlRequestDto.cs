/*
 * Request to authorize raw XML for a company; GenerateRide defaults to true.
 */
namespace Entidades.Contracts.Dtos;

public class SriAuthorizeXmlRequestDto
{
    public int CodEmpresa { get; set; }
    public string Xml { get; set; } = string.Empty;
    public bool GenerateRide { get; set; } = true;
}
