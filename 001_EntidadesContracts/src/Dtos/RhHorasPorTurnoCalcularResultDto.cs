/*
 * Returns three tables of the same type from a calculation: summary, detail and lateness (Atraso).
 */
namespace Entidades.Contracts.Dtos
{
    public class RhHorasPorTurnoCalcularResultDto
    {
        public RhHorasCabeceraAutTablaDto Resumen { get; set; }
        public RhHorasCabeceraAutTablaDto Detalle { get; set; }
        public RhHorasCabeceraAutTablaDto Atraso { get; set; }
    }
}
