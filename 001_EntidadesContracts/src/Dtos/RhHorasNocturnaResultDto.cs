/*
 * Carries one per-employee result row: a success flag and message, plus the approval id, work
 * date, hours, percentage and origin it refers to.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhHorasNocturnaResultDto
    {
        public bool success { get; set; }
        public int registro { get; set; }
        public long idAprobacion { get; set; }
        public string codempleado { get; set; }
        public System.DateTime fechaLaboral { get; set; }
        public decimal horas { get; set; }
        public decimal porcentaje { get; set; }
        public string origen { get; set; }
        public string mensaje { get; set; }
    }
}
