/*
 * Groups a user's pending CRM work into four activity lists, plus a list of opportunities without
 * a next action, and offers a count-only form of the same groups. All lists start empty, and the
 * strings in CrmMisPendientesDto and CrmOportunidadSinAccionDto start as empty strings instead of
 * null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class CrmOportunidadSinAccionDto
    {
        public Guid CrmOportunidadId { get; set; }

        public string Titulo { get; set; } = "";

        public string CuentaNombre { get; set; } = "";

        public string Etapa { get; set; } = "";

        public decimal ValorEstimado { get; set; }

        public DateTime FechaModificacionUtc { get; set; }

        public int DiasSinAccion { get; set; }

        /// <summary>
        /// Alerta is a stored flag set beside DiasSinAccion; this class does not compare it with
        /// UmbralDiasSinAccion.
        /// </summary>
        public bool Alerta { get; set; }
    }

    public sealed class CrmMisPendientesDto
    {
        public string Usuario { get; set; } = "";

        public DateTime HoyLocal { get; set; }

        public int UmbralDiasSinAccion { get; set; }

        public int RecordatoriosNoVistos { get; set; }

        public List<CrmActividadDetalleDto> Vencidas { get; set; } = new List<CrmActividadDetalleDto>();

        public List<CrmActividadDetalleDto> Hoy { get; set; } = new List<CrmActividadDetalleDto>();

        public List<CrmActividadDetalleDto> Proximas { get; set; } = new List<CrmActividadDetalleDto>();

        public List<CrmActividadDetalleDto> SinFecha { get; set; } = new List<CrmActividadDetalleDto>();

        public List<CrmOportunidadSinAccionDto> SinProximaAccion { get; set; } = new List<CrmOportunidadSinAccionDto>();
    }

    public sealed class CrmPendientesConteoDto
    {
        public int Vencidas { get; set; }

        public int Hoy { get; set; }

        public int Proximas { get; set; }

        public int SinProximaAccion { get; set; }

        public int RecordatoriosNoVistos { get; set; }

        /// <summary>
        /// Badge is its own field, so it is not derived here from the other counts.
        /// </summary>
        public int Badge { get; set; }
    }
}
