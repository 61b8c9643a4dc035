/*
 * Success flag with an optional message, returned from an agency link operation.
 */
namespace Entidades.Contracts.Dtos
{
    public class GuiaAgenciasVincularResultDto
    {
        public bool Ok { get; set; }
        public string? Mensaje { get; set; }
    }
}
