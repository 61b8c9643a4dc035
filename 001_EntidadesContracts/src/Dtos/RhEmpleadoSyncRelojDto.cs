/*
 * Carries one employee's identity, area, status and salary, together with the separate identifier
 * the employee has on the time clock.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhEmpleadoSyncRelojDto
    {
        public string codempleado { get; set; }
        public string apellidos { get; set; }
        public string nombres { get; set; }
        public string ci { get; set; }
        public string area { get; set; }
        public string status { get; set; }
        public decimal sueldo { get; set; }
        public string idEnReloj { get; set; }
    }
}
