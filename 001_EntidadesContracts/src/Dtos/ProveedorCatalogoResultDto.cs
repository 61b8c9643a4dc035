/*
 * Supplier catalogue result that exposes a TerminoCorto flag, false by default.
 */
namespace Entidades.Contracts.Dtos
{
    public class ProveedorCatalogoResultDto
    {
        public bool TerminoCorto { get; set; }
    }
}
