/*
 * Declares the data shapes exchanged with the chat server: incoming message payloads, outgoing
 * send requests, acks, read, delivery, edit, pin, typing and presence updates, and records for
 * tasks, tickets, retention, audit and ephemeral sessions. It adds two helpers.
 * ProgressStreamContent streams an HTTP upload in 80 KB chunks and reports the percentage sent.
 * HubE2eeSignalR turns IChatE2eeHub calls into named invocations on a SignalR HubConnection.
 * Properties marked JsonIgnore hold state set on the client and are skipped by System.Text.Json,
 * while ChatUnread fixes its JSON names explicitly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace SignalRBridge
{
    /// <summary>
    /// Incoming chat message. Seq orders messages and drives both read coverage and recovery
    /// paging, MensajeId is the deduplication key, and Sala plus ConvId choose the room whose read
    /// mark applies (ConvId for private chats).
    /// </summary>
    public class ChatMessagePayload
    {
        public string Sala          { get; set; }
        public string Usuario       { get; set; }
        public string RemitenteLogin { get; set; }
        public string Mensaje       { get; set; }
        public DateTime? Fecha      { get; set; }
        public int Canal            { get; set; }
        public string Plataforma    { get; set; }
        /// <summary>
        /// Collections start as empty lists rather than null, so code can enumerate them when the
        /// JSON omits the field.
        /// </summary>
        public List<ChatAttachment> Attachments { get; set; } = new List<ChatAttachment>();
        public long Seq             { get; set; }
        public string MensajeId     { get; set; }
        public string ClientMsgId   { get; set; }
        public string ConvId        { get; set; }
        public List<string>           Menciones        { get; set; } = new List<string>();
        public List<ChatMentionRetired> MencionesRetiradas { get; set; } = new List<ChatMentionRetired>();
        public ChatOperationInfo Operacion { get; set; }
        public bool Silencioso { get; set; }
        public bool Borrado    { get; set; }
        public int  Prioridad  { get; set; }
        /// <summary>
        /// Defaults to -1 when the field is absent, which keeps an omitted value distinguishable
        /// from 0.
        /// </summary>
        public int ConvTipo { get; set; } = -1;

        public bool Editado { get; set; }
        public DateTime? FechaEdicionUtc { get; set; }

        public bool Fijado { get; set; }
        public string FijadoPor { get; set; }
        public DateTime? FechaFijadoUtc { get; set; }

        public string ActorUsuario { get; set; }

        public int CodEmpresaOrigen  { get; set; }
        public string EmpresaOrigen  { get; set; }

        public string RemitenteId { get; set; }

        /// <summary>
        /// Cifrado and ClaveVersion come from the server with the message. EstadoE2ee below is
        /// never read from or written to JSON and has to be set in client code.
        /// </summary>
        public bool Cifrado { get; set; }

        public int? ClaveVersion { get; set; }

        public bool AutorServidor { get; set; }
        public string ConvNombre { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public ChatEstadoE2ee EstadoE2ee { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public string SobreOriginal { get; set; }

        /// <summary>
        /// Origen is set locally, never from JSON. ChatPoliticaAviso never notifies for Historial
        /// and, for Recuperado, only for the message flagged CierraLote.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public ChatOrigenMensaje Origen { get; set; }

        /// <summary>Último mensaje conocido del lote de recuperación: el SDK sólo lo marca en ese.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public bool CierraLote { get; set; }
    }

    /// <summary>
    /// Operation details attached to a message through ChatMessagePayload.Operacion. The nullable
    /// Monto, Fecha and FechaVinculoUtc stay null when the server sends no value.
    /// </summary>
    public class ChatOperationInfo
    {
        public string ThreadId     { get; set; }
        public string Tipo         { get; set; }
        public string OrigenId     { get; set; }
        public int    CodEmpresa   { get; set; }
        public string NumeroVisible { get; set; }
        public string Titulo       { get; set; }
        public string Estado       { get; set; }
        public decimal? Monto      { get; set; }
        public DateTime? Fecha     { get; set; }
        public string TipoEvento   { get; set; }
        public string EmpresaNombre { get; set; }
        public string VinculoOrigen  { get; set; }
        public string VinculadoPor   { get; set; }
        public DateTime? FechaVinculoUtc { get; set; }
    }

    /// <summary>
    /// Minimal key of an operation (Tipo, OrigenId and CodEmpresa), sent in place of the full
    /// ChatOperationInfo.
    /// </summary>
    public class ChatOperationReference
    {
        public string Tipo     { get; set; }
        public string OrigenId { get; set; }
        public int    CodEmpresa { get; set; }
    }

    /// <summary>
    /// Outgoing message tied to an operation. Attachments and mentions go as plain string lists,
    /// and both lists start empty.
    /// </summary>
    public class ChatOperationMessage
    {
        public string Sala { get; set; }
        public string Mensaje { get; set; }
        public string ClientMsgId { get; set; }
        public ChatOperationReference Operacion { get; set; }
        public string DeviceId { get; set; }
        public int Prioridad { get; set; }
        public List<string> AttachmentIds { get; set; } = new List<string>();
        public List<string> Menciones { get; set; } = new List<string>();
    }

    public class ChatAttachment
    {
        public string AttachmentId  { get; set; }
        public string FileName      { get; set; }
        public string ContentType   { get; set; }
        public int    Category      { get; set; }
        public int    Status        { get; set; }
        public long   Size          { get; set; }
        public string Sha256        { get; set; }
        public int?   DurationMs    { get; set; }
        [Obsolete("Sin prefijo /notifier: cae en el SPA. Usar AttachmentId con DownloadAttachmentAsync/DownloadAttachmentBytesAsync.")]
        public string DownloadUrl   { get; set; }
    }

    /// <summary>
    /// Outgoing message. Attachments are referenced only by id, and ChatAck also carries a
    /// ClientMsgId, which allows a reply to be paired with the send that caused it.
    /// </summary>
    public class ChatMessageV2
    {
        public string Sala { get; set; }
        public string Destinatario { get; set; }
        public string Mensaje { get; set; }
        public List<string> AttachmentIds { get; set; } = new List<string>();
        public string ClientMsgId { get; set; }
        public string DeviceId { get; set; }
        public int Prioridad { get; set; }
        public List<string> Menciones { get; set; } = new List<string>();
    }

    /// <summary>
    /// Server reply to a send. It carries the Seq and MensajeId of the stored message, plus the
    /// YaExistia and Persistido flags as reported by the server.
    /// </summary>
    public class ChatAck
    {
        public long Seq { get; set; }
        public string MensajeId { get; set; }
        public string ClientMsgId { get; set; }
        public string ConvId { get; set; }
        public DateTime? Fecha { get; set; }
        public bool YaExistia { get; set; }
        public bool Persistido { get; set; }
    }

    public class ChatTenantNotice
    {
        public string Sala { get; set; }
        public string Tipo { get; set; }
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public string ClientMsgId { get; set; }
    }

    /// <summary>
    /// JSON names are fixed with JsonPropertyName so these fields bind whatever naming policy the
    /// serializer is configured with.
    /// </summary>
    public class ChatUnread
    {
        [System.Text.Json.Serialization.JsonPropertyName("seqUltimo")]
        public long SeqUltimo { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("lastReadSeq")]
        public long LastReadSeq { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("noLeidos")]
        public long NoLeidos { get; set; }
    }

    /// <summary>
    /// Per-message counters for a conversation, giving how many users have the message at Seq
    /// delivered and read.
    /// </summary>
    public class ChatDeliverySummary
    {
        public string ConvId { get; set; }
        public long Seq { get; set; }
        public int DeliveredUsers { get; set; }
        public int ReadUsers { get; set; }
    }

    /// <summary>
    /// Read mark for ConvId. Its Seq is a long like ChatMessagePayload.Seq, the value the read
    /// checks compare against.
    /// </summary>
    public class ChatReadUpdate
    {
        public string ConvId { get; set; }
        public long Seq { get; set; }
    }

    public class ChatDeletedUpdate
    {
        public string ConvId { get; set; }
        public string MessageId { get; set; }
    }

    public class ChatTypingUpdate
    {
        public string Sala { get; set; }
        public string Usuario { get; set; }
        public bool Escribiendo { get; set; }
    }

    /// <summary>
    /// Users present in a room; the list starts empty.
    /// </summary>
    public class ChatRoomPresence
    {
        public string Sala { get; set; }
        public List<string> Usuarios { get; set; } = new List<string>();
    }

    public class ChatRoomMember
    {
        public string UserId { get; set; }
        public string Rol { get; set; }
        public bool EnLinea { get; set; }
    }

    public class ChatSupportInfo
    {
        public bool Enabled { get; set; }
        public string DisplayName { get; set; }
        public string UserId { get; set; }
        public string ConvId { get; set; }
    }

    /// <summary>
    /// Edit of an existing message, identified by ConvId and MessageId. The encryption flags travel
    /// with the new text, and EstadoE2ee is client-only, as on ChatMessagePayload.
    /// </summary>
    public class ChatEditedUpdate
    {
        public string ConvId { get; set; }
        public string MessageId { get; set; }
        public string Mensaje { get; set; }
        public DateTime? FechaEdicionUtc { get; set; }

        public string RemitenteId { get; set; }
        public string ClientMsgId { get; set; }

        public bool Cifrado { get; set; }

        public int? ClaveVersion { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public ChatEstadoE2ee EstadoE2ee { get; set; }
    }

    public class ChatPinnedUpdate
    {
        public string ConvId { get; set; }
        public string MessageId { get; set; }
        public bool Fijado { get; set; }
        public string FijadoPor { get; set; }
    }

    // Tareas operativas ligadas a un mensaje.
    public class ChatTaskInfo
    {
        public string TaskId { get; set; }
        public string ConvId { get; set; }
        public string MessageId { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>Valores de <see cref="ChatTareaEstados"/>.</summary>
        public string Estado { get; set; }
        public int Prioridad { get; set; }
        public string AsignadoA { get; set; }
        public DateTime? FechaVencimientoUtc { get; set; }
        public string CreadoPor { get; set; }
        /// <summary>
        /// These dates are not nullable, so a missing value deserializes as DateTime.MinValue.
        /// </summary>
        public DateTime FechaCreacionUtc { get; set; }
        public DateTime FechaActualizacionUtc { get; set; }

        public bool Ciclo { get; set; }
        public string Revisor { get; set; }
        public DateTime? FechaInicioUtc { get; set; }
        public DateTime? FechaRevisionUtc { get; set; }
        public DateTime? FechaTerminadaUtc { get; set; }
        public DateTime? FechaCanceladaUtc { get; set; }
        public string TareaOrigenId { get; set; }

        public string Sala { get; set; }
        public string NombreSala { get; set; }
        public string EtapaTexto { get; set; }
        public bool Vencida { get; set; }

        /// <summary>
        /// Starts empty, so a task with no permitted actions can still be enumerated.
        /// </summary>
        public List<string> AccionesPermitidas { get; set; } = new List<string>();
    }

    // Solicitudes de soporte.
    public class ChatSupportTicketInfo
    {
        public string TicketId { get; set; }
        public string ConvId { get; set; }
        public string Categoria { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public int Prioridad { get; set; }
        public string Estado { get; set; }
        public string SolicitadoPor { get; set; }
        public string AsignadoA { get; set; }
    }

    // Pineados y retención.
    public class ChatPinnedMessageInfo
    {
        public string MessageId { get; set; }
        public long Seq { get; set; }
        public string Usuario { get; set; }
        public string Mensaje { get; set; }
        /// <summary>
        /// Not nullable: a missing date becomes DateTime.MinValue.
        /// </summary>
        public DateTime FechaUtc { get; set; }
        public int Prioridad { get; set; }
        public string FijadoPor { get; set; }
        public DateTime FechaFijadoUtc { get; set; }
        public string RemitenteId { get; set; }
        public string ClientMsgId { get; set; }

        public bool Cifrado { get; set; }

        public int? ClaveVersion { get; set; }
        /// <summary>
        /// Not serialized; like the other EstadoE2ee properties, it is filled on the client.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public ChatEstadoE2ee EstadoE2ee { get; set; }
    }

    public class ChatRetentionPolicyInfo
    {
        public string Ambito { get; set; }
        public int DiasRetencion { get; set; }
        public bool PreservarFijados { get; set; }
        public bool PreservarTareas { get; set; }
        public bool Activa { get; set; }
        public string ModificadoPor { get; set; }
        public DateTime FechaModificacionUtc { get; set; }
    }

    /// <summary>
    /// Result of one retention run for a conversation, giving the count of messages marked deleted
    /// and the cutoff used.
    /// </summary>
    public class ChatRetentionRunResult
    {
        public string ConvId { get; set; }
        public int MarcadosBorrados { get; set; }
        public DateTime? CorteUtc { get; set; }
    }

    public class ChatGovernanceAuditInfo
    {
        public long AuditId { get; set; }
        public string ConvId { get; set; }
        public string EntityType { get; set; }
        public string EntityId { get; set; }
        public string Action { get; set; }
        public string ActorUserId { get; set; }
        public string Detail { get; set; }
        public DateTime FechaUtc { get; set; }
    }

    public class ChatRoomInfo
    {
        public string RoomId { get; set; }
        public string DisplayName { get; set; }
        public string Tipo { get; set; }
        public string Rol { get; set; }
        public bool Archivada { get; set; }
        public bool Silenciosa { get; set; }
        public bool Ocultable { get; set; }
    }

    // Conversaciones temporales de captura protegida.
    public class ChatEphemeralSessionInfo
    {
        public string SesionId { get; set; }
        public DateTime CreadaUtc { get; set; }
        public string Estado { get; set; }
        public string CreadorId { get; set; }
        public List<string> Participantes { get; set; } = new List<string>();
        /// <summary>
        /// The 60-second value applies only when the JSON omits the field.
        /// </summary>
        public int DuracionMensajeSegundos { get; set; } = 60;

        /// <summary>
        /// Starts as an empty list when the server sends none.
        /// </summary>
        public List<string> PendientesAceptacion { get; set; } = new List<string>();

        public List<ChatEphemeralParticipantInfo> ParticipantesDetalle { get; set; } = new List<ChatEphemeralParticipantInfo>();

        public bool HayParticipanteSinProteccion { get; set; }

        public string Aviso { get; set; }

        public bool RequiereAceptacion { get; set; }

        public DateTime? InvitacionExpiraUtc { get; set; }

        public int Revision { get; set; }
    }

    public class ChatEphemeralParticipantInfo
    {
        public string UsuarioId { get; set; }

        public string Plataforma { get; set; }

        public List<string> Plataformas { get; set; } = new List<string>();
        public bool CapturaProtegida { get; set; }

        public bool Aceptada { get; set; }
    }

    public class ChatEphemeralMessagePayload
    {
        public string SesionId { get; set; }
        public string MensajeId { get; set; }
        public string Usuario { get; set; }
        public string UsuarioId { get; set; }
        public string RemitenteLogin { get; set; }
        public string Mensaje { get; set; }
        public DateTime EnviadoUtc { get; set; }
        /// <summary>
        /// Not nullable, unlike the ExpiraUtc on ChatEphemeralAck.
        /// </summary>
        public DateTime ExpiraUtc { get; set; }
        public int Canal { get; set; }
        public string Plataforma { get; set; }
        public bool Temporal { get; set; }
    }

    public class ChatEphemeralSessionClosed
    {
        public string SesionId { get; set; }
        public string Motivo { get; set; }
        public string RechazadaPor { get; set; }
    }

    public class ChatEphemeralCloseAck
    {
        public bool Cerrada { get; set; }
        public string SesionId { get; set; }
    }

    public class ChatEphemeralAck
    {
        public string SesionId { get; set; }
        public string MensajeId { get; set; }
        public DateTime? ExpiraUtc { get; set; }
        public bool YaExistia { get; set; }
    }

    // Contenido de subida que informa el porcentaje enviado a medida que copia el stream.
    internal sealed class ProgressStreamContent : HttpContent
    {
        private readonly Stream _source;
        private readonly IProgress<int> _progress;
        private readonly CancellationToken _ct;

        /// <summary>
        /// The content type is always application/octet-stream. The source stream is read from its
        /// current position and is not disposed here.
        /// </summary>
        public ProgressStreamContent(Stream source, IProgress<int> progress, CancellationToken ct)
        {
            _source = source;
            _progress = progress;
            _ct = ct;
            Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // Copies through an 81,920-byte buffer so progress can be reported after each write,
            // and the token stops both reads and writes.
            var buffer = new byte[81920];
            // Length is read once before copying, so the source must know its length. A Length of
            // 0 means no progress is reported.
            long sent = 0, total = _source.Length;
            while (true)
            {
                int read = await _source.ReadAsync(buffer, 0, buffer.Length, _ct).ConfigureAwait(false);
                if (read == 0) break;
                await stream.WriteAsync(buffer, 0, read, _ct).ConfigureAwait(false);
                sent += read;
                // The percentage is computed in long before the cast, so sent * 100 does not
                // overflow on large files. Example: with a total of 1,000,000, the first 81,920
                // bytes report 8, and the final read reports 100.
                if (_progress != null && total > 0) _progress.Report((int)(sent * 100 / total));
            }
        }

        /// <summary>
        /// Reporting a known length lets HttpClient send a Content-Length header instead of a
        /// chunked body.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = _source.Length;
            return true;
        }
    }

    // Adapta la HubConnection a IChatE2eeHub: un puente fino sobre las invocaciones del hub.
    internal sealed class HubE2eeSignalR : IChatE2eeHub
    {
        /// <summary>
        /// Connection supplied by the caller; this adapter never starts, stops or disposes it.
        /// </summary>
        private readonly Microsoft.AspNetCore.SignalR.Client.HubConnection _c;
        private readonly Func<string> _deviceIdActual;

        public HubE2eeSignalR(Microsoft.AspNetCore.SignalR.Client.HubConnection connection, Func<string> deviceIdActual)
        {
            _c = connection;
            _deviceIdActual = deviceIdActual;
        }

        /// <summary>
        /// Each member is one InvokeAsync on the connection, using the hub method's name. The task
        /// completes with the server result deserialized to the return type, and a hub error
        /// surfaces as an exception on that task.
        /// </summary>
        public Task<ChatE2eeConfig>         GetE2eeConfigAsync()                                   => _c.InvokeAsync<ChatE2eeConfig>("GetE2eeConfig");
        public Task<ChatDeviceKeyPublishResult> PublishDeviceKeyAsync(ChatDeviceKeyPublishRequest request) => _c.InvokeAsync<ChatDeviceKeyPublishResult>("PublishDeviceKey", request);
        public Task<ChatRoomKeyTargets>     ListRoomKeyTargetsAsync(string convId)                => _c.InvokeAsync<ChatRoomKeyTargets>("ListRoomKeyTargets", convId);
        public Task<ChatRoomKeysPublishResult> PublishRoomKeysAsync(ChatRoomKeysPublishRequest request) => _c.InvokeAsync<ChatRoomKeysPublishResult>("PublishRoomKeys", request);
        public Task<ChatMyRoomKeys>         GetMyRoomKeysAsync(ChatMyRoomKeysRequest request)      => _c.InvokeAsync<ChatMyRoomKeys>("GetMyRoomKeys", request);
        public Task<ChatRoomKeyRequestResult> RequestRoomKeyAsync(ChatRoomKeyRequest request)      => _c.InvokeAsync<ChatRoomKeyRequestResult>("RequestRoomKey", request);
        /// <summary>
        /// Every call sends a new correlationId (a Guid in "D" format). It reports the platform as
        /// windows, sends a null push token and declares supportsE2ee false. The property names of
        /// the anonymous object are the field names the hub receives.
        /// </summary>
        public Task RegisterDeviceAsync(string deviceId)
            => _c.InvokeAsync("RegisterDevice", new { correlationId = Guid.NewGuid().ToString("D"), deviceId, platform = "windows", pushToken = (string)null, supportsE2ee = false });
        /// <summary>
        /// Unregistration also makes its own correlationId on each call and sends only that and the
        /// device id.
        /// </summary>
        public Task UnregisterDeviceAsync(string deviceId)
            => _c.InvokeAsync("UnregisterDevice", new { correlationId = Guid.NewGuid().ToString("D"), deviceId });
    }
}
