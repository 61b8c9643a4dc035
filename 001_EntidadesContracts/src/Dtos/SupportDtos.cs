using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>Página de cursor de eventos (bandeja del superadmin). El cursor es el SupportEventoId máximo de la página.</summary>
    public sealed class SupportEventPageDto
    {
        public long? NextCursor { get; set; }
        public List<SupportEventSummaryDto> Items { get; set; } = new List<SupportEventSummaryDto>();
    }

    public sealed class SupportEventDetailDto : SupportEventSummaryDto
    {
        public string Source { get; set; }
        public string SourceTenantId { get; set; }
        public string CorrelationId { get; set; }
        public string EntityType { get; set; }
        public string EntityRef { get; set; }
    }

    /// <summary>Transiciones de estado con control de versión optimista (If-Match sería el expectedVersion).</summary>
    public sealed class SupportEventTransitionRequestDto
    {
        public long ExpectedVersion { get; set; }
        public string Motivo { get; set; }
    }

    public sealed class SupportConversationDto
    {
        public System.Guid SupportConversationId { get; set; }
        public string SourceTenantId { get; set; }
        public int CodEmpresa { get; set; }
        public string Estado { get; set; }
        public int Prioridad { get; set; }
        public System.DateTime FechaActualizacionUtc { get; set; }
    }

    public sealed class SupportMessageDto
    {
        public System.Guid SupportMessageId { get; set; }
        public System.Guid SupportConversationId { get; set; }
        /// <summary>Entrante = del tenant; Saliente = de soporte.</summary>
        public string Direccion { get; set; }
        public string Autor { get; set; }
        public string Cuerpo { get; set; }
        public System.DateTime FechaCreacionUtc { get; set; }
    }

    public sealed class SupportSendMessageRequestDto
    {
        public string Cuerpo { get; set; }
    }

    /// <summary>
    /// Envelope para ingesta interna de eventos de soporte. Se persiste
    /// idempotente por (source, eventId).
    /// </summary>
    public sealed class SupportInternalEventRequestDto
    {
        public System.Guid EventId { get; set; }
        public string Kind { get; set; }          // error | incidencia | mensaje
        public string Severity { get; set; }      // critico | urgente | observacion
        public string Status { get; set; }        // broadcast | open | local_only | closed
        public System.DateTime OccurredAtUtc { get; set; }
        public string Source { get; set; }        // saas
        public string SourceTenantId { get; set; }
        public string Title { get; set; }
        public string SafeSummary { get; set; }   // saneado en origen
        public string CorrelationId { get; set; }
        public string EntityType { get; set; }
        public string EntityRef { get; set; }
        public string DeepLink { get; set; }
        public bool RequiresAck { get; set; }
        public long Version { get; set; } = 1;
    }

    public class SupportEventSummaryDto
    {
    }
}
