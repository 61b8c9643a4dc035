/*
 * Extends ProvisionAtomicoResultDto with a CorreccionRetencion string that stays null until set.
 */
namespace Entidades.Contracts.Dtos
{
    public class ProvisionCorregirAtomicoResultDto : ProvisionAtomicoResultDto
    {
        public string CorreccionRetencion { get; set; }
    }
}
