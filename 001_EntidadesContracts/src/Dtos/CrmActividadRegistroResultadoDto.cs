/*
 * Carries two CrmActividadDetalleDto values together: the activity and its next action.
 */
namespace Entidades.Contracts.Dtos
{
    public sealed class CrmActividadRegistroResultadoDto
    {
        public CrmActividadDetalleDto Actividad { get; set; }

        public CrmActividadDetalleDto ProximaAccion { get; set; }
    }
}
