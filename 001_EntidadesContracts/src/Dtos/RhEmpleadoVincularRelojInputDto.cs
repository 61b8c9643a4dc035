/*
 * Inputs that link a company's employee to a time-clock identifier, and that undo that link, which
 * needs no identifier.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhEmpleadoVincularRelojInputDto
    {
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public string idReloj { get; set; }
    }

    public class RhEmpleadoDesvincularRelojInputDto
    {
        public int codempresa { get; set; }
        public string codempleado { get; set; }
    }
}
