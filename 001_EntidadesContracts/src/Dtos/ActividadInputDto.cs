/*
 * Holds one activity entry as settable properties. Its text fields start as empty strings, while
 * numero and total are nullable and start as null.
 */
namespace Entidades.Contracts.Dtos
{
    public class ActividadInputDto
    {
        public string usuario { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public int? numero { get; set; }
        public string accion { get; set; } = "";
        public decimal? total { get; set; }
        public string detalles { get; set; } = "";
        public string pc { get; set; } = "";
    }
}
