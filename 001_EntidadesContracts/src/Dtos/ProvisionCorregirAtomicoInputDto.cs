/*
 * Wraps a ProvisionAtomicoInputDto, which starts null despite null!, together with a
 * ConfirmaAnularRetencion flag and an IdempotencyKey that defaults to empty.
 */
namespace Entidades.Contracts.Dtos;

public class ProvisionCorregirAtomicoInputDto
{
    public ProvisionAtomicoInputDto Provision { get; set; } = null!;
    public bool ConfirmaAnularRetencion { get; set; }
    public string IdempotencyKey { get; set; } = "";
}
