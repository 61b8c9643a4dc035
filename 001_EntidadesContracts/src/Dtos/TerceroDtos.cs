/*
 * Declares a selector item and a selector result that carries a TerminoCorto flag.
 */
namespace Entidades.Contracts.Dtos
{
    public class TerceroSelectorItemDto
    {
    }

    public class TerceroSelectorResultDto
    {
        public bool TerminoCorto { get; set; }
    }
}
