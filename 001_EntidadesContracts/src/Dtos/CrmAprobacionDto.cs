using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Controles: aprobaciones sobre entidades CRM. Una solicitud referencia a la
    /// entidad por (EntidadTipo, EntidadId), de modo que sirve igual para una
    /// oportunidad que para un cliente o cualquier aprobación futura.
    /// </summary>
    public sealed class CrmAprobacionDto
    {
        public Guid CrmAprobacionId { get; set; }

        public int CodEmpresa { get; set; }

        public string EntidadTipo { get; set; } = "";

        public string EntidadId { get; set; } = "";

        public Guid? CrmCuentaId { get; set; }

        public string Tipo { get; set; } = "";

        public string Detalle { get; set; } = "";

        public decimal? ValorSolicitado { get; set; }

        public string Estado { get; set; } = "";

        public string SolicitadoPor { get; set; } = "";

        public DateTime FechaSolicitudUtc { get; set; }

        public string ResueltoPor { get; set; } = "";

        public DateTime? FechaResolucionUtc { get; set; }

        public string Comentario { get; set; } = "";

        public int VersionActual { get; set; }

        /// <summary>
        /// Si el usuario puede aprobar, rechazar o vetar esta solicitud (no por ser
        /// el solicitante). Lo calcula el servidor contra los límites del dueño.
        /// </summary>
        public bool PuedeResolver { get; set; }
    }

    public sealed class CrmAprobacionResolverInputDto
    {
        public int CodEmpresa { get; set; }

        public bool Aprobar { get; set; }

        public int VersionEsperada { get; set; }

        public string Comentario { get; set; } = "";
    }

    public class CrmAprobacionSolicitarInputDto
    {
    }
}
