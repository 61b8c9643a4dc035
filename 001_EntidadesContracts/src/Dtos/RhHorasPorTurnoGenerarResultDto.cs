/*
 * Same shape as the calculation result, but without the lateness table.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhHorasPorTurnoGenerarResultDto
    {
        public RhHorasCabeceraAutTablaDto Resumen { get; set; }
        public RhHorasCabeceraAutTablaDto Detalle { get; set; }
    }
}
