/*
 * Bridges a desktop chat UI to a SignalR chat hub. One HubConnection, which reconnects
 * automatically through a ReintentoInfinito policy, carries room, direct, support, operation, task
 * and governance calls, while an HttpClient uses bearer tokens from the same provider for
 * attachments and ephemeral sessions. Pushed messages are deduplicated by message id, move a
 * per-room seq cursor, acknowledge delivery and are re-raised as .NET events; any payload the E2EE
 * coordinator flags is first decrypted on a single sequential work queue. On reconnect the code
 * refreshes the JWT-derived scope, prepares the device again, resends pending reads, rejoins and
 * resyncs every remembered room and reattaches the outbound queue. When the scope moves from one
 * resolved identity to another, it drops the cursors, seen ids, direct-conversation cache and
 * attached queue, and it also serves as transport for the persistent outbound queue, source for
 * the local direct-message index and backend for server search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;

namespace SignalRBridge
{
    /// <summary>
    /// Cliente SignalR del canal de mensajería corporativa. Mantiene una conexión persistente contra el
    /// chat hub de la API, se une a salas, envía y recibe mensajes de sala, directos, de soporte y de
    /// operación, y expone eventos para que la interfaz de escritorio los presente.
    /// </summary>
    public sealed class ChatHubBridgeClient : IDisposable, IChatSalidaTransporte, IChatIndiceFuente, IChatBusquedaServidor
    {
        /// <summary>
        /// The single hub connection, built once in the constructor. Every hub invocation and
        /// server-event handler in this class goes through it, and the E2EE coordinator gets a
        /// wrapper over this same instance, so it must exist before InicializarE2ee runs.
        /// </summary>
        private readonly HubConnection _connection;
        /// <summary>
        /// Used only by the REST paths: attachment upload and download, and ephemeral sessions. Its
        /// five-minute timeout applies to every one of those requests, and Dispose releases it
        /// after the hub.
        /// </summary>
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        /// <summary>
        /// May be null. Then REST requests carry no Authorization header, the hub connects without
        /// a token, and ActualizarAmbitoAsync leaves the scope at the per-process value.
        /// </summary>
        private readonly Func<Task<string>> _accessTokenProvider;
        /// <summary>
        /// Passed with a trailing slash because downloads append the attachment id with new
        /// Uri(base, id). Relative resolution against a base whose path lacks the slash would
        /// replace its last segment instead of appending. The upload endpoint is posted to as is,
        /// so it has none.
        /// </summary>
        private readonly Uri _attachmentEndpoint;
        private readonly Uri _attachmentUploadEndpoint;
        /// <summary>
        /// Same trailing-slash rule: ephemeral calls resolve paths such as "sessions/{id}/messages"
        /// against it.
        /// </summary>
        private readonly Uri _ephemeralEndpoint;
        /// <summary>
        /// Device id sent with v2 sends, delivery acks and device registration. It starts as the
        /// constructor value or "windows-default", is replaced by the identity returned from E2EE
        /// preparation and publication, and falls back to _deviceIdBase when the authenticated
        /// identity changes.
        /// </summary>
        private string _deviceId;
        /// <summary>
        /// The device id as first configured. E2EE preparation derives the working identity from
        /// it, and OlvidarE2eeDeIdentidad restores it.
        /// </summary>
        private readonly string _deviceIdBase;
        /// <summary>
        /// Rooms to rejoin and resync after a reconnect, compared ignoring case. JoinRoomAsync adds
        /// to it; LeaveRoomAsync, a hidden-room rejection and a revoked-access push remove from it.
        /// Every access takes _salasLock because hub handlers and callers run on different threads.
        /// </summary>
        private readonly HashSet<string> _salas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _salasLock = new object();

        // Deduplicación de mensajes por Id de mensaje (envíos recibidos en vivo y durante recuperación).
        private const int MaxVistos = 8000;
        /// <summary>
        /// Lookup set for dedupe. _vistosOrden holds the same ids in insertion order so eviction
        /// can find the oldest; both change together under _vistosLock and must stay in step.
        /// </summary>
        private readonly HashSet<string> _vistos = new HashSet<string>(StringComparer.Ordinal);
        private readonly Queue<string> _vistosOrden = new Queue<string>();
        private readonly object _vistosLock = new object();

        // Cursor de sincronización confirmada por sala.
        private readonly Dictionary<string, long> _ultimoSeqPorSala = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly object _seqLock = new object();
        /// <summary>
        /// One-permit gate, so room resyncs run one at a time even when a reconnect and the
        /// outbound queue both ask for them.
        /// </summary>
        private readonly SemaphoreSlim _syncGate = new SemaphoreSlim(1, 1);

        /// <summary>Ámbito de conexión propio, ÚNICO del proceso e independiente del JWT. Se usa mientras
        /// la credencial no permite resolver el ámbito de la persona.</summary>
        private readonly string _ambitoPropio = "instancia:" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Scope taken from the JWT. It stays null until a token yields one, and Ambito falls back
        /// to the per-process scope meanwhile.
        /// </summary>
        private string _ambito;

        /// <summary>
        /// Kept in a field because it is attached to a static event. Dispose must unsubscribe this
        /// exact delegate instance, and a newly written lambda would not match it.
        /// </summary>
        private readonly Action<string, string, long> _alCubrirLectura;
        /// <summary>
        /// Not readonly because InicializarE2ee creates it, called from the constructor; every
        /// member that reads it relies on construction having finished.
        /// </summary>
        private ChatE2eeCoordinador _e2ee;
        /// <summary>
        /// Maps a trimmed user name to its direct conversation id, ignoring case. OpenDirectAsync,
        /// history loads, sends and room listings fill it; an identity change empties it.
        /// </summary>
        private readonly Dictionary<string, string> _directasPorUsuario = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _directasLock = new object();
        /// <summary>
        /// Tail of the sequential E2EE work chain. Each Encolar replaces it with a continuation, so
        /// jobs run in submission order.
        /// </summary>
        private Task _colaE2ee = Task.CompletedTask;
        private readonly object _colaE2eeLock = new object();
        /// <summary>
        /// Outbound queue currently attached to this connection. It is swapped under _colaLock, so
        /// the previous queue is released before another one is adopted.
        /// </summary>
        private ChatSalidaCola _colaAdjunta;
        private readonly object _colaLock = new object();
        /// <summary>
        /// Guards RegistrarEventosAcceso against registering the access handlers twice.
        /// </summary>
        private bool _eventosAccesoRegistrados;

        public Task<int> AddMessageReferencesAsync(string mensajeId, IEnumerable<ChatMessageReference> referencias)
        {
            // A null referencias becomes an empty list rather than a null field; the int returned
            // is whatever the hub reports.
            var body = new ChatMessageReferencesRequest { MensajeId = mensajeId, Referencias = new List<ChatMessageReference>(referencias ?? new ChatMessageReference[0]) };
            return _connection.InvokeAsync<int>("AddMessageReferences", body);
        }
        public async Task<List<ChatMessagePayload>> LoadOperationHistoryPageAsync(ChatOperationReference operacion, long antesDe = 0, int limite = 100)
        {
            // antesDe 0 asks for the newest page, and a null reply becomes an empty list. Messages
            // come back as the server sent them, without decryption;
            // LoadOperationConversationAsync adds that step.
            return await _connection.InvokeAsync<List<ChatMessagePayload>>("LoadOperationHistoryPage", operacion, antesDe, limite).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
        }
        /// <summary>Cambio de foto de perfil propio aceptado por la API. La imagen no viaja por SignalR:
        /// este evento solo anuncia el cambio para refrescar el avatar sin reiniciar el chat.</summary>
        public event Action<AvatarCambiadoPayload> AvatarCambiado;

        private void RegistrarEventosDirectorio()
        {
            _connection.On<AvatarCambiadoPayload>("AvatarCambiado", value =>
            {
                // The delegate is read into a local before the check, so an unsubscribe on another
                // thread between the check and the call cannot cause a NullReferenceException.
                // Null payloads are dropped.
                Action<AvatarCambiadoPayload> a = AvatarCambiado;
                if (a != null && value != null) a(value);
            });
        }
        public async Task<ChatDirectorioRespuesta> GetChatDirectoryAsync()
        {
            // A null reply becomes an empty ChatDirectorioRespuesta.
            return await _connection.InvokeAsync<ChatDirectorioRespuesta>("GetChatDirectory").ConfigureAwait(false) ?? new ChatDirectorioRespuesta();
        }
        public event Action<ChatOperationLinkChanged> VinculoOperacionCambiado;

        /// <summary>Retirada de menciones: solo observación/auditoría, sin badge de inbox ni aviso.</summary>
        public event Action<ChatMentionRemovedUpdate> MencionRetirada;

        private void RegistrarEventosDocumento()
        {
            // Unlike the avatar handler, these two forward null payloads to subscribers unchanged.
            _connection.On<ChatOperationLinkChanged>("OperationLinkChanged", value => { var a = VinculoOperacionCambiado; if (a != null) a(value); });
            _connection.On<ChatMentionRemovedUpdate>("MentionRemoved", value => { var a = MencionRetirada; if (a != null) a(value); });
        }
        public async Task<List<ChatMessagePayload>> LoadOperationConversationAsync(ChatOperationReference operacion, int limite = 200)
        {
            // Always fetches the newest page (antesDe 0) up to limite, then decrypts in place any
            // messages the coordinator flags.
            List<ChatMessagePayload> hist = await LoadOperationHistoryPageAsync(operacion, 0, limite).ConfigureAwait(false);
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        public Task<ChatOperationLinkAck> LinkMessageToOperationAsync(string mensajeId, ChatOperationReference operacion, string motivo = null, string clientMsgId = null)
        {
            // A blank clientMsgId is replaced by a new GUID. Passing the same id on a retry keeps
            // one identity for the request, while omitting it makes every call distinct. The
            // unlink and mention-removal calls below follow the same rule.
            return _connection.InvokeAsync<ChatOperationLinkAck>("LinkMessageToOperation", new ChatOperationLinkRequest { MensajeId = mensajeId, Operacion = operacion, Motivo = motivo, ClientMsgId = string.IsNullOrWhiteSpace(clientMsgId) ? Guid.NewGuid().ToString("N") : clientMsgId });
        }
        public Task<ChatOperationLinkAck> UnlinkMessageFromOperationAsync(string mensajeId, string motivo, string clientMsgId = null)
        {
            return _connection.InvokeAsync<ChatOperationLinkAck>("UnlinkMessageFromOperation", new ChatOperationUnlinkRequest { MensajeId = mensajeId, Motivo = motivo, ClientMsgId = string.IsNullOrWhiteSpace(clientMsgId) ? Guid.NewGuid().ToString("N") : clientMsgId });
        }
        public Task<ChatMentionRemoveResult> RemoveMentionAsync(string mensajeId, string usuario, string motivo, string clientMsgId = null)
        {
            return _connection.InvokeAsync<ChatMentionRemoveResult>("RemoveMention", new ChatMentionRemoveRequest { MensajeId = mensajeId, UsuarioDestino = usuario, Motivo = motivo, ClientMsgId = string.IsNullOrWhiteSpace(clientMsgId) ? Guid.NewGuid().ToString("N") : clientMsgId });
        }
        public async Task<List<ChatOperationLinkAuditInfo>> LoadOperationLinkAuditAsync(ChatOperationReference operacion)
        {
            return await _connection.InvokeAsync<List<ChatOperationLinkAuditInfo>>("LoadOperationLinkAudit", operacion).ConfigureAwait(false) ?? new List<ChatOperationLinkAuditInfo>();
        }
        public async Task<ChatOperationCandidatesResult> SearchOperationCandidatesAsync(ChatOperationCandidatesRequest request)
        {
            // Candidates whose text the server could not match arrive flagged
            // RequiereFiltroCliente and are checked here on the client after decryption.
            ChatOperationCandidatesResult raw = await _connection.InvokeAsync<ChatOperationCandidatesResult>("SearchOperationCandidates", request).ConfigureAwait(false);
            ChatOperationCandidatesResult result = raw ?? new ChatOperationCandidatesResult();
            // Only candidates that need client filtering and carry a message take part.
            // result.Candidatos is read directly, so the server reply is expected to include a
            // list.
            List<ChatOperationCandidate> cifrados = result.Candidatos.Where(c => c != null && c.RequiereFiltroCliente && c.Mensaje != null).ToList();
            if (cifrados.Count > 0)
            {
                // Decryption works in place on the same payload objects, so afterwards
                // c.Mensaje.Mensaje holds the plaintext wherever decryption succeeded.
                await DescifrarHistorialAsync(cifrados.Select(c => c.Mensaje).ToList()).ConfigureAwait(false);
                // The pattern is built from the visible number and sequence the server echoes
                // back. If it is null, no encrypted candidate gets a NUMERO match.
                Regex rx = ChatPresentacion.PatronNumeroDocumento(result.NumeroVisible, result.Secuencial);
                foreach (ChatOperationCandidate c in cifrados)
                {
                    // Example: a candidate with empty Criterios whose decrypted text matches gains
                    // "NUMERO" at position 0. A candidate that already holds "NUMERO" does not get
                    // a second one.
                    if (rx != null && rx.IsMatch(c.Mensaje.Mensaje ?? string.Empty) && !c.Criterios.Contains("NUMERO")) c.Criterios.Insert(0, "NUMERO");
                }
                // Candidates still without any criterion are dropped, so an encrypted message that
                // did not match disappears. This filter runs only when some candidate needed
                // client filtering; otherwise the server list comes back untouched.
                result.Candidatos = result.Candidatos.Where(c => c != null && c.Criterios.Count > 0).ToList();
            }
            return result;
        }

        /// <summary>Ámbito de lectura vigente: el de la sesión de la persona y, mientras se resuelve, el propio
        /// del proceso. Nunca queda vacío, así que la lectura se guarda igual en ambos casos.</summary>
        public string Ambito => _ambito ?? _ambitoPropio;

        /// <summary>Se publica cuando una lectura QUEDA registrada como cubierta en el ámbito vigente, con la
        /// sala y el seq a los que aplica. Permite limpiar el aviso de escritorio correspondiente.</summary>
        public event Action<string, long> LecturaPropiaActualizada;

        /// <summary>
        /// Raised for each message that survives dedupe, live or recovered, after its seq is
        /// recorded and its delivery ack is sent.
        /// </summary>
        public event Action<ChatMessagePayload> MensajeRecibido;
        /// <summary>
        /// Parameterless signal for the four pending-item hub events; subscribers must reload to
        /// learn what changed.
        /// </summary>
        public event Action PendientesCambiados;
        /// <summary>
        /// Raised for HistoryLoaded pushes, after decryption when any entry needs it.
        /// </summary>
        public event Action<List<ChatMessagePayload>> HistorialRecibido;
        /// <summary>
        /// Lifecycle events. Reconectando fires when the client starts retrying. Reconectado fires
        /// only after scope, E2EE, pending reads, rooms and the outbound queue are restored.
        /// Desconectado fires when the hub connection raises Closed.
        /// </summary>
        public event Action Reconectando;
        public event Action Reconectado;
        public event Action Desconectado;
        public event Action<ChatDeliverySummary> EntregaActualizada;
        public event Action<ChatReadUpdate> LecturaActualizada;
        public event Action<ChatDeletedUpdate> MensajeEliminado;
        public event Action<ChatTypingUpdate> EscrituraActualizada;
        public event Action<ChatRoomPresence> PresenciaSalaActualizada;
        public event Action<ChatEditedUpdate> MensajeEditado;
        public event Action<ChatPinnedUpdate> MensajeFijado;

        public event Action<ChatTaskInfo> TareaActualizada;
        public event Action<ChatSupportTicketInfo> TicketSoporteActualizado;
        /// <summary>
        /// Ephemeral session pushes are forwarded exactly as received; opening, messaging and
        /// closing those sessions go over REST, not the hub.
        /// </summary>
        public event Action<ChatEphemeralSessionInfo> SesionTemporalAbierta;
        public event Action<ChatEphemeralMessagePayload> MensajeTemporalRecibido;
        public event Action<ChatEphemeralSessionClosed> SesionTemporalCerrada;
        public event Action<ChatEphemeralSessionInfo> SesionTemporalInvitacion;

        public ChatHubBridgeClient(string hubUrl, Func<Task<string>> accessTokenProvider, string deviceId = null, IChatDeviceKeyStore almacenClavesE2ee = null)
        {
            // hubUrl must be non-blank and absolute; new Uri below throws for a relative one.
            if (string.IsNullOrWhiteSpace(hubUrl)) throw new ArgumentException("HubUrl inválida", nameof(hubUrl));
            _accessTokenProvider = accessTokenProvider;
            _deviceId = string.IsNullOrWhiteSpace(deviceId) ? "windows-default" : deviceId;
            _deviceIdBase = _deviceId;

            // The three REST endpoints are built from the hub URL by ChatNotifierRutas.Ruta rather
            // than configured separately.
            Uri baseAbsoluta = new Uri(hubUrl, UriKind.Absolute);
            _attachmentEndpoint = ChatNotifierRutas.Ruta(baseAbsoluta, "api/chat/attachments/");
            _attachmentUploadEndpoint = ChatNotifierRutas.Ruta(baseAbsoluta, "api/chat/attachments");
            _ephemeralEndpoint = ChatNotifierRutas.Ruta(baseAbsoluta, "api/chat/ephemeral/");

            _connection = new HubConnectionBuilder()
                .WithUrl(hubUrl, options =>
                {
                    // Without a provider the connection is anonymous. The SignalR client calls the
                    // provider when it connects, so a renewed token is picked up on the next
                    // connection attempt.
                    if (accessTokenProvider != null) options.AccessTokenProvider = accessTokenProvider;
                })
                .WithAutomaticReconnect(new ReintentoInfinito())
                .Build();

            // Must follow Build because it registers key-exchange handlers on _connection and
            // hands the coordinator a wrapper over it.
            InicializarE2ee(almacenClavesE2ee);

            // Live messages and mention notices share one path. If both deliver the same
            // MensajeId, dedupe in DespacharRecibido lets only the first one reach subscribers.
            _connection.On<ChatMessagePayload>("ReceiveMessage", payload => RecibirEnVivo(payload));
            _connection.On<ChatMessagePayload>("MentionReceived", payload => RecibirEnVivo(payload));

            _connection.On<ChatDeliverySummary>("MessageDeliveryUpdated", value =>
            {
                var handler = EntregaActualizada;
                if (handler != null) handler(value);
            });
            _connection.On<ChatReadUpdate>("MessageReadUpdated", value =>
            {
                var handler = LecturaActualizada;
                if (handler != null) handler(value);
            });
            _connection.On<ChatLecturaPropia>("OwnReadUpdated", value =>
            {
                // Null updates are ignored. Direct conversations report no Sala, so ConvId stands
                // in as the key.
                if (value == null) return;
                string sala = string.IsNullOrWhiteSpace(value.Sala) ? value.ConvId : value.Sala;
                // Autoritativo del servidor: confirma la lectura hecha en otra instancia para el ámbito vigente.
                ChatEstadoLectura.ConfirmarServidor(Ambito, sala, value.LastReadSeq);
            });
            // Lectura cubierta localmente: se avisa para retirar el aviso de escritorio del ámbito vigente.
            _alCubrirLectura = (ambito, sala, seq) =>
            {
                // The static LecturaCubierta event fires for every scope in the process; only
                // coverage in the current scope, compared ordinally, reaches
                // LecturaPropiaActualizada.
                if (!string.Equals(ambito, Ambito, StringComparison.Ordinal)) return;
                var handler = LecturaPropiaActualizada;
                if (handler != null) handler(sala, seq);
            };
            // Static subscription; Dispose removes it with the same delegate.
            ChatEstadoLectura.LecturaCubierta += _alCubrirLectura;
            _connection.On<ChatDeletedUpdate>("MessageDeleted", value =>
            {
                // The local index is updated before subscribers hear of the deletion, so a view
                // that refreshes from the index already sees it.
                IndexarBorrado(value);
                var handler = MensajeEliminado;
                if (handler != null) handler(value);
            });
            _connection.On<ChatTypingUpdate>("TypingChanged", value =>
            {
                var handler = EscrituraActualizada;
                if (handler != null) handler(value);
            });
            _connection.On<ChatRoomPresence>("RoomPresenceChanged", value =>
            {
                var handler = PresenciaSalaActualizada;
                if (handler != null) handler(value);
            });
            RegistrarEventosDirectorio();

            _connection.On<ChatEditedUpdate>("MessageEdited", value => RecibirEdicion(value));
            _connection.On<ChatPinnedUpdate>("MessagePinned", value =>
            {
                var handler = MensajeFijado;
                if (handler != null) handler(value);
            });
            // These four names carry payloads this class does not read; each one only raises
            // PendientesCambiados.
            foreach (string nombre in new string[] { "PendienteAbierto", "PendienteRecordatorio", "PendienteCerrado", "PendienteActualizado" })
            {
                _connection.On<object>(nombre, payload => PendientesCambiados?.Invoke());
            }

            _connection.On<ChatTaskInfo>("ChatTaskChanged", value =>
            {
                var handler = TareaActualizada;
                if (handler != null) handler(value);
            });
            // Adds the directed-task handler (ChatTaskForMe); general task changes arrive through
            // the ChatTaskChanged handler above.
            RegistrarEventosTareas();
            _connection.On<ChatSupportTicketInfo>("SupportTicketChanged", value =>
            {
                var handler = TicketSoporteActualizado;
                if (handler != null) handler(value);
            });

            _connection.On<ChatEphemeralSessionInfo>("EphemeralSessionOpened", value =>
            {
                var handler = SesionTemporalAbierta;
                if (handler != null) handler(value);
            });
            _connection.On<ChatEphemeralMessagePayload>("EphemeralMessageReceived", value =>
            {
                var handler = MensajeTemporalRecibido;
                if (handler != null) handler(value);
            });
            _connection.On<ChatEphemeralSessionClosed>("EphemeralSessionClosed", value =>
            {
                var handler = SesionTemporalCerrada;
                if (handler != null) handler(value);
            });
            _connection.On<ChatEphemeralSessionInfo>("EphemeralSessionInvitation", value =>
            {
                var handler = SesionTemporalInvitacion;
                if (handler != null) handler(value);
            });

            // A pushed history list, separate from the lists the Load* methods get back from their
            // own invocations.
            _connection.On<List<ChatMessagePayload>>("HistoryLoaded", historial => RecibirHistorialEvento(historial));

            // Accesos a sala revocados o restaurados por el servidor.
            RegistrarEventosAcceso();

            // Documentos de operación: vinculación post-envío y retirada de menciones (observación).
            RegistrarEventosDocumento();

            // Only signals. Nothing is torn down while the client retries.
            _connection.Reconnecting += _ =>
            {
                var handler = Reconectando;
                if (handler != null) handler();
                return Task.CompletedTask;
            };
            // Order matters. The scope comes first because pending reads and the outbound queue
            // are looked up by Ambito. Device preparation follows so key requests use the current
            // identity, then pending reads, rejoin and resync of each room, and finally the queue.
            _connection.Reconnected += async _ =>
            {
                await ActualizarAmbitoAsync().ConfigureAwait(false);
                await PrepararE2eeTrasReconexionAsync().ConfigureAwait(false);
                await ReintentarLecturasPendientesAsync().ConfigureAwait(false);
                string[] salas;
                // Snapshot under the lock, so the loop can await while other threads add or remove
                // rooms.
                lock (_salasLock) salas = _salas.ToArray();
                foreach (var sala in salas)
                {
                    // A failed rejoin is only logged; the resync below still runs for that room.
                    try { await _connection.InvokeAsync("JoinRoom", sala).ConfigureAwait(false); }
                    catch (Exception ex) { Log("Chat: no se pudo volver a unir a la sala tras reconectar.", ex); }
                    // El fallo de sincronización ya queda registrado; se sigue con las demás salas.
                    try { await SincronizarSalaAsync(sala).ConfigureAwait(false); }
                    catch (Exception) { }
                }
                // La cola de salida se vuelve a adjuntar a la conexión recuperada.
                AdjuntarSalida();
                // Raised last, after the queue is reattached.
                var handler = Reconectado;
                if (handler != null) handler();
            };
            // The exception argument is ignored; subscribers only learn that the connection
            // closed.
            _connection.Closed += _ =>
            {
                var handler = Desconectado;
                if (handler != null) handler();
                return Task.CompletedTask;
            };
        }


        // Despacho común de lo recibido: en vivo, recuperado y por lotes.
        private void DespacharRecibido(ChatMessagePayload payload)
        {
            // Live path: marked EnVivo and never closing a batch.
            DespacharRecibido(payload, ChatOrigenMensaje.EnVivo, false);
        }

        /// <summary>
        /// Steps run in this order: tag the origin, drop duplicates, advance the cursor,
        /// acknowledge delivery, raise the event. A duplicate returns before the cursor or ack, so
        /// a replayed message has no further side effects.
        /// </summary>
        private void DespacharRecibido(ChatMessagePayload payload, ChatOrigenMensaje origen, bool cierraLote)
        {
            if (payload == null) return;
            // Set before the dedupe check, so even a payload that is then dropped carries the new
            // origin and batch flag.
            payload.Origen = origen;
            payload.CierraLote = cierraLote;

            // Messages without a MensajeId skip dedupe and are always dispatched.
            if (!string.IsNullOrEmpty(payload.MensajeId))
            {
                lock (_vistosLock)
                {
                    if (_vistos.Contains(payload.MensajeId)) return; // ya entregado (dedupe)
                    _vistos.Add(payload.MensajeId);
                    _vistosOrden.Enqueue(payload.MensajeId);
                    // Example: with 8000 ids stored, adding one more makes the count 8001, so the
                    // oldest is dequeued and removed from the set, bringing both back to 8000.
                    if (_vistosOrden.Count > MaxVistos)
                    {
                        string viejo = _vistosOrden.Dequeue();
                        _vistos.Remove(viejo);
                    }
                }
            }

            // The cursor advances before subscribers run, so a resync they trigger starts after
            // this message.
            RegistrarSeq(payload.Sala, payload.Seq);
            // Recibir NO marca leído.  Reconoce RECEPCIÓN (delivered).  Las salas usan
            // sala + seqGlobal; directos usan convId + seq.
            string delivRoom = string.Equals(payload.Sala, "privado", StringComparison.OrdinalIgnoreCase) ? payload.ConvId : payload.Sala;
            // Fire-and-forget: dispatch does not wait for the server, and AckDeliveredAsync
            // swallows its own failures.
            _ = AckDeliveredAsync(delivRoom, payload.Seq);
            var handler = MensajeRecibido;
            if (handler != null) handler(payload);
        }

        /// <summary>
        /// Keeps only the highest seq. Example: with 10 stored, seq 7 leaves 10 and seq 12 stores
        /// 12. Blank rooms, non-positive seqs and "privado" are ignored.
        /// </summary>
        private void RegistrarSeq(string sala, long seq)
        {
            if (string.IsNullOrWhiteSpace(sala) || seq <= 0) return;
            if (string.Equals(sala, "privado", StringComparison.OrdinalIgnoreCase)) return; // seq de DM no es global
            lock (_seqLock)
            {
                long actual;
                if (!_ultimoSeqPorSala.TryGetValue(sala, out actual) || seq > actual) _ultimoSeqPorSala[sala] = seq;
            }
        }

        /// <summary>
        /// 0 means no cursor yet; callers treat it as unknown rather than as a real seq.
        /// </summary>
        private long UltimoSeq(string sala)
        {
            lock (_seqLock)
            {
                long v; return _ultimoSeqPorSala.TryGetValue(sala, out v) ? v : 0;
            }
        }

        /// <summary>Recuperación GENÉRICA por sala: pagina <c>SyncSince</c> desde la frontera efectiva y
        /// descifra/despacha en orden lo que todavía no se vio.</summary>
        private async Task SincronizarSalaAsync(string sala)
        {
            // A blank room is a no-op and never takes the gate.
            if (string.IsNullOrWhiteSpace(sala)) return;
            // Held across all the server round trips and released in finally, even when the sync
            // throws.
            await _syncGate.WaitAsync().ConfigureAwait(false);
            try
            {
                // Asked even when a cursor exists, because the same call confirms the server's
                // read position for the current scope. A failure yields null.
                ChatUnread u = await ConsultarLecturaAsync(sala).ConfigureAwait(false);
                long after = UltimoSeq(sala);
                // The baseline is the live cursor, else the server's LastReadSeq. Example: cursor
                // 0 and LastReadSeq 40 resume after 40; cursor 0 with no server answer returns
                // without syncing.
                if (after <= 0) { if (u == null) return; after = u.LastReadSeq; }
                // Paging is delegated to ChatSincronizacion.RecuperarAsync, with the hub's
                // SyncSince for this room as the page source, starting after the baseline; 200 and
                // 50 are passed through as given.
                List<ChatMessagePayload> mensajes = await ChatSincronizacion.RecuperarAsync(
                    (from, limit) => _connection.InvokeAsync<List<ChatMessagePayload>>("SyncSince", sala, from, limit), after, 200, 50).ConfigureAwait(false);
                // Already-seen ids are removed before decryption, so duplicates are neither
                // decrypted nor dispatched again.
                var nuevos = mensajes.Where(m => !YaVisto(m.MensajeId)).ToList();
                await DescifrarHistorialAsync(nuevos).ConfigureAwait(false);
                // Dispatched in server order with origin Recuperado. Only the last one sets
                // CierraLote, so a consumer can act once per batch; an empty result dispatches
                // nothing.
                for (int i = 0; i < nuevos.Count; i++) DespacharRecibido(nuevos[i], ChatOrigenMensaje.Recuperado, i == nuevos.Count - 1);
            }
            catch (Exception ex) { Log("Chat: no se pudo sincronizar la sala.", ex); throw; }
            finally { _syncGate.Release(); }
        }

        /// <summary>
        /// Never throws: a hub error or a null reply gives null. When a reply exists, its
        /// LastReadSeq goes to ChatEstadoLectura.ConfirmarServidor before returning.
        /// </summary>
        private async Task<ChatUnread> ConsultarLecturaAsync(string sala)
        {
            try
            {
                ChatUnread u = await _connection.InvokeAsync<ChatUnread>("GetUnread", sala).ConfigureAwait(false);
                // Umbral autoritativo del servidor para distinguir lo leído (incluido en otra instancia) de lo nuevo.
                if (u == null) return null;
                ChatEstadoLectura.ConfirmarServidor(Ambito, sala, u.LastReadSeq);
                return u;
            }
            catch { return null; }
        }

        /// <summary>Frontera de sincronización cuando la sala es nueva en esta sesión y no hay seq vivo:
        /// toma el último seq informado por el servidor, descartando la historia previa.</summary>
        private async Task EstablecerFronteraAsync(string sala)
        {
            // Only for rooms with no cursor yet; this method never moves an existing cursor.
            if (string.IsNullOrWhiteSpace(sala) || UltimoSeq(sala) > 0) return;
            ChatUnread u = await ConsultarLecturaAsync(sala).ConfigureAwait(false);
            // Uses SeqUltimo, not LastReadSeq, so the cursor jumps to the newest message and a
            // later resync fetches only what arrives after joining. Example: SeqUltimo 120 sets
            // the cursor to 120, and SyncSince resumes after 120. Without an answer no cursor is
            // set, and a resync falls back to LastReadSeq.
            if (u != null) RegistrarSeq(sala, u.SeqUltimo);
        }

        /// <summary>Ámbito derivado del JWT del usuario autenticado. Si el token no permite resolverlo, el
        /// ámbito vigente se conserva intacto y no se tocan el cursor ni la deduplicación.</summary>
        private async Task ActualizarAmbitoAsync()
        {
            // Without a token provider the scope stays at the per-process value.
            if (_accessTokenProvider == null) return;
            string token;
            // A provider failure leaves the current scope untouched.
            try { token = await _accessTokenProvider().ConfigureAwait(false); }
            catch { return; }
            string nuevo = ChatEstadoLectura.AmbitoDesdeJwt(token);
            // A null or empty result, or an unchanged scope, needs nothing.
            if (string.IsNullOrEmpty(nuevo) || string.Equals(nuevo, _ambito, StringComparison.Ordinal)) return;
            bool habiaAmbitoPrevio = _ambito != null;
            _ambito = nuevo;
            // The first resolved scope replaces the per-process one and keeps cursors, seen ids
            // and cached conversations.
            if (!habiaAmbitoPrevio) return; // primer ámbito: los cursores y el buzón siguen siendo válidos.
            // Only a switch between two resolved identities gets here. Cursors, seen ids, the E2EE
            // identity and the direct-conversation cache belonged to the previous person and are
            // cleared. Example: scope A then B clears everything; null then A clears nothing.
            lock (_seqLock) _ultimoSeqPorSala.Clear();
            lock (_vistosLock) { _vistos.Clear(); _vistosOrden.Clear(); }
            OlvidarE2eeDeIdentidad();
            // Cambió la identidad: la cola de salida del ámbito anterior se suelta.
            SoltarSalida();
        }

        /// <summary>Reenvía las lecturas pendientes del ámbito vigente.</summary>
        public async Task ReintentarLecturasPendientesAsync()
        {
            // Sends one entry at a time, in the order ChatEstadoLectura.Pendientes yields them. A
            // failed send skips ConfirmarPendiente for that entry; this method runs again after
            // each reconnect and each room join.
            foreach (var p in ChatEstadoLectura.Pendientes(Ambito)) await EnviarLecturaAsync(p).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true for a null entry or a send the hub accepted. It returns false when
        /// disconnected, without attempting the call, or when the hub call throws.
        /// </summary>
        private async Task<bool> EnviarLecturaAsync(ChatLecturaPendiente pendiente)
        {
            if (pendiente == null) return true;
            if (_connection.State != HubConnectionState.Connected) return false;
            try
            {
                // The entry's own IdempotencyKey travels with every attempt, so repeated retries
                // of one pending read carry the same key.
                await _connection.InvokeAsync("MarkRead", new { idempotencyKey = pendiente.IdempotencyKey, sala = pendiente.Sala, seq = pendiente.Seq }).ConfigureAwait(false);
                // Confirmed only after the hub call returns, so a read interrupted mid-call is
                // retried later.
                ChatEstadoLectura.ConfirmarPendiente(Ambito, pendiente);
                return true;
            }
            catch { return false; }
        }

        public async Task StartAsync()
        {
            // Ignored unless fully disconnected, so a call while connecting or reconnecting has no
            // effect.
            if (_connection.State != HubConnectionState.Disconnected) return;
            // The scope is resolved before connecting, so the outbound queue attached below
            // belongs to the right person.
            await ActualizarAmbitoAsync().ConfigureAwait(false);
            await _connection.StartAsync().ConfigureAwait(false);
            // registrarSiempre registers the device on every start. A preparation failure is only
            // logged, and the connection stays up.
            try { await PrepararE2eeAsync(registrarSiempre: true).ConfigureAwait(false); }
            catch (Exception ex) { Log("E2EE: no se pudo preparar el dispositivo al conectar.", ex); }
            // Attaches the scope's queue and starts draining it in the background.
            AdjuntarSalida();
        }

        public async Task StopAsync()
        {
            // Ignored when already disconnected.
            if (_connection.State == HubConnectionState.Disconnected) return;
            await _connection.StopAsync().ConfigureAwait(false);
        }

        public async Task JoinRoomAsync(string sala)
        {
            // Blank names are ignored. Rooms that ChatSalasOcultas marks as retired return without
            // joining or being remembered.
            if (string.IsNullOrWhiteSpace(sala)) return;
            // Una sala retirada nunca vuelve a unirse.
            if (ChatSalasOcultas.EsRetirada(sala)) return;
            // Remembered before the call, so a join that fails for another reason is still retried
            // after the next reconnect.
            lock (_salasLock) _salas.Add(sala);
            try
            {
                await _connection.InvokeAsync("JoinRoom", sala).ConfigureAwait(false);
            }
            catch (Exception ex) when (ChatSalasOcultas.EsErrorSalaOculta(ex))
            {
                // El servidor ya decidió: no mantener la sala en el conjunto de reintento.
                lock (_salasLock) _salas.Remove(sala);
                // Only the hidden-room rejection removes the room. Any other exception propagates
                // with the room kept in the set.
                throw;
            }
            // Una sala recién abierta no tiene seq vivo: la línea base la da el servidor.
            await EstablecerFronteraAsync(sala).ConfigureAwait(false);
            // Pending reads may target this room, so they are resent once it is joined.
            await ReintentarLecturasPendientesAsync().ConfigureAwait(false);
        }

        public async Task LeaveRoomAsync(string sala)
        {
            if (string.IsNullOrWhiteSpace(sala)) return;
            // Forgotten before the hub call, so even if LeaveRoom throws, the room is not rejoined
            // on reconnect.
            lock (_salasLock) _salas.Remove(sala);
            await _connection.InvokeAsync("LeaveRoom", sala).ConfigureAwait(false);
        }

        public async Task<List<ChatRoomInfo>> ListMyRoomsAsync()
        {
            // Rooms retired locally are filtered out of the server list.
            return ChatSalasOcultas.SinRetiradas(
                await _connection.InvokeAsync<List<ChatRoomInfo>>("ListMyRooms").ConfigureAwait(false));
        }

        // id del envío (evita duplicados en salida y en recuperación)
        private static string NuevoClientMsgId() { return Guid.NewGuid().ToString("N"); }

        public async Task SendMessageAsync(string sala, string mensaje)
        {
            // Convenience wrapper that discards the ack.
            await SendMessageIdAsync(sala, mensaje).ConfigureAwait(false);
        }

        public async Task<ChatAck> SendMessageIdAsync(string sala, string mensaje, string clientMsgId = null)
        {
            // A caller retrying an unacknowledged send should pass back the same clientMsgId; a
            // fresh one makes a new message.
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            var ack = await _connection.InvokeAsync<ChatAck>("SendMessageId", sala, mensaje, clientMsgId).ConfigureAwait(false);
            // The server's seq moves the room cursor and its MensajeId is marked seen, so the copy
            // that comes back through ReceiveMessage is dropped as a duplicate.
            if (ack != null) { RegistrarSeq(sala, ack.Seq); MarcarVisto(ack.MensajeId); }
            return ack;
        }

        public async Task<ChatAck> SendTenantNoticeAsync(string sala, string tipo, string titulo, string mensaje, string clientMsgId = null)
        {
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            var notice = new ChatTenantNotice
            {
                Sala = sala,
                Tipo = tipo,
                Titulo = titulo ?? string.Empty,
                Mensaje = mensaje ?? string.Empty,
                ClientMsgId = clientMsgId
            };
            var ack = await _connection.InvokeAsync<ChatAck>("SendTenantNotice", notice).ConfigureAwait(false);
            if (ack != null)
            {
                // The ack's ConvId is preferred as the cursor key when present, falling back to
                // the requested room.
                RegistrarSeq(ack.ConvId ?? sala, ack.Seq);
                MarcarVisto(ack.MensajeId);
            }
            return ack;
        }

        public async Task<ChatAck> SendMessageV2Async(string sala, string mensaje, IEnumerable<string> attachmentIds, string clientMsgId = null, int prioridad = 0)
        {
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            // Blank attachment ids are removed and duplicates collapsed with ordinal comparison.
            // DeviceId is read at send time, so it reflects the latest E2EE identity.
            var payload = new ChatMessageV2
            {
                Sala = sala,
                Mensaje = mensaje ?? string.Empty,
                ClientMsgId = clientMsgId,
                AttachmentIds = (attachmentIds ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList(),
                DeviceId = _deviceId,
                Prioridad = prioridad
            };
            var ack = await _connection.InvokeAsync<ChatAck>("SendMessageV2", payload).ConfigureAwait(false);
            if (ack != null) { RegistrarSeq(sala, ack.Seq); MarcarVisto(ack.MensajeId); }
            return ack;
        }

        /// <summary>Envía un mensaje de sala con menciones estructuradas de colaborador (hasta 20),
        /// sin inyectar nombres en el cuerpo.</summary>
        public async Task<ChatAck> SendMessageWithMentionsAsync(string sala, string mensaje, IEnumerable<string> menciones, IEnumerable<string> attachmentIds = null, string clientMsgId = null, int prioridad = 0)
        {
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            // Mentions are deduplicated ignoring case before the cut to 20. Example: 25 names in
            // which "ana" and "ANA" both appear become 24 distinct names, and the first 20 are
            // sent.
            var payload = new ChatMessageV2
            {
                Sala = sala,
                Mensaje = mensaje ?? string.Empty,
                ClientMsgId = clientMsgId,
                AttachmentIds = (attachmentIds ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList(),
                Menciones = (menciones ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct(StringComparer.OrdinalIgnoreCase).Take(20).ToList(),
                DeviceId = _deviceId,
                Prioridad = prioridad
            };
            var ack = await _connection.InvokeAsync<ChatAck>("SendMessageV2", payload).ConfigureAwait(false);
            if (ack != null) { RegistrarSeq(sala, ack.Seq); MarcarVisto(ack.MensajeId); }
            return ack;
        }

        /// <summary>Envía una nota de operación estructurada en sala. La referencia de operación
        /// viaja por campos explícitos (SendOperationMessage), nunca por prefijos del texto libre.</summary>
        public async Task<ChatAck> SendOperationMessageAsync(string sala, string mensaje, ChatOperationInfo operacion, IEnumerable<string> menciones = null, IEnumerable<string> attachmentIds = null, string clientMsgId = null, int prioridad = 0)
        {
            // operacion is required. Only its Tipo, OrigenId and CodEmpresa are copied into the
            // reference sent to the hub.
            if (operacion == null) throw new ArgumentNullException(nameof(operacion));
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            var payload = new ChatOperationMessage
            {
                Sala = sala,
                Mensaje = mensaje ?? string.Empty,
                ClientMsgId = clientMsgId,
                Operacion = new ChatOperationReference { Tipo = operacion.Tipo, OrigenId = operacion.OrigenId, CodEmpresa = operacion.CodEmpresa },
                AttachmentIds = (attachmentIds ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList(),
                DeviceId = _deviceId,
                Menciones = (menciones ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct(StringComparer.OrdinalIgnoreCase).Take(20).ToList(),
                Prioridad = prioridad
            };
            // No E2EE step here; the text goes out as given.
            var ack = await _connection.InvokeAsync<ChatAck>("SendOperationMessage", payload).ConfigureAwait(false);
            if (ack != null) { RegistrarSeq(sala, ack.Seq); MarcarVisto(ack.MensajeId); }
            return ack;
        }

        public async Task<ChatAck> SendPrivateV2Async(string destinatario, string mensaje, IEnumerable<string> attachmentIds, string clientMsgId = null, int prioridad = 0)
        {
            // Direct sends never move a room cursor; only the returned MensajeId is marked seen.
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            List<string> adjuntos = (attachmentIds ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList();
            // invocar builds the v2 request for a given body and id. That lets the same call carry
            // plaintext or a sealed envelope, and a replacement id after a key-version retry.
            Func<string, string, Task<ChatAck>> invocar = (cuerpo, id) => _connection.InvokeAsync<ChatAck>("SendPrivateV2", new ChatMessageV2
            {
                Destinatario = destinatario,
                Mensaje = cuerpo ?? string.Empty,
                ClientMsgId = id,
                AttachmentIds = adjuntos,
                DeviceId = _deviceId,
                Prioridad = prioridad
            });
            // Sealed only when E2EE is enabled and the text is non-empty, so an attachment-only
            // message goes out without an envelope.
            ChatAck ack = DebeCifrarDirecta(mensaje)
                ? await EnviarDirectaCifradaAsync(destinatario, mensaje, clientMsgId, invocar).ConfigureAwait(false)
                : await invocar(mensaje, clientMsgId).ConfigureAwait(false);
            if (ack != null) MarcarVisto(ack.MensajeId);
            return ack;
        }

        // ------------------------------------------------------------- temporales

        /// <summary>Lista los usuarios conectados y elegibles para una sesión temporal.</summary>
        public Task<List<string>> GetEphemeralOnlineUsersAsync(CancellationToken ct = default(CancellationToken))
        {
            // GET: no idempotency key and no body are sent.
            return SendEphemeralRequestAsync<List<string>>(HttpMethod.Get, "online", null, null, ct);
        }

        /// <summary>Solicita una sala temporal entre el colaborador autenticado y los usuarios indicados.
        /// El servidor resuelve, valida y deduplica la conversación.</summary>
        public Task<ChatEphemeralSessionInfo> CreateEphemeralSessionAsync(IEnumerable<string> participantes, string idempotencyKey = null, CancellationToken ct = default(CancellationToken))
        {
            // Blank entries are dropped, the rest trimmed, and duplicates collapsed ignoring case.
            // Example: [" ana ", "ANA", ""] becomes ["ana"].
            List<string> usuarios = (participantes ?? Enumerable.Empty<string>())
                .Where(value => !string.IsNullOrWhiteSpace(value))
                .Select(value => value.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            if (usuarios.Count == 0)
                throw new ArgumentException("Seleccione al menos un usuario conectado.", "participantes");
            // A new key is made per call unless the caller supplies one. A caller retrying a
            // timed-out creation must pass the same key for the retry to count as the same
            // request.
            return SendEphemeralRequestAsync<ChatEphemeralSessionInfo>(HttpMethod.Post, "sessions",
                new { participantes = usuarios }, string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey, ct);
        }

        /// <summary>Envía un mensaje a una sala temporal activa. Un reintento debe preservar la misma
        /// clave idempotente.</summary>
        public Task<ChatEphemeralAck> SendEphemeralMessageAsync(string sesionId, string mensaje, string idempotencyKey = null, CancellationToken ct = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(sesionId))
                throw new ArgumentException("Sesión temporal inválida.", "sesionId");
            if (string.IsNullOrWhiteSpace(mensaje))
                throw new ArgumentException("Escriba un mensaje.", "mensaje");
            // The session id is trimmed and escaped into the path, and the text is trimmed before
            // sending.
            return SendEphemeralRequestAsync<ChatEphemeralAck>(HttpMethod.Post,
                "sessions/" + Uri.EscapeDataString(sesionId.Trim()) + "/messages",
                new { texto = mensaje.Trim() }, string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey, ct);
        }

        /// <summary>Cierra una sala temporal.</summary>
        public async Task CloseEphemeralSessionAsync(string sesionId, string idempotencyKey = null, CancellationToken ct = default(CancellationToken))
        {
            // A blank id returns silently, while the other session calls throw for it.
            if (string.IsNullOrWhiteSpace(sesionId)) return;
            // The response body is deserialized as object and discarded.
            await SendEphemeralRequestAsync<object>(HttpMethod.Delete,
                "sessions/" + Uri.EscapeDataString(sesionId.Trim()),
                null, string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey, ct).ConfigureAwait(false);
        }

        public Task<ChatEphemeralSessionInfo> AcceptEphemeralSessionAsync(string sesionId, string idempotencyKey = null, CancellationToken ct = default(CancellationToken))
        {
            // Accept and reject post an empty anonymous object, so the JSON body is "{}".
            return SendEphemeralRequestAsync<ChatEphemeralSessionInfo>(HttpMethod.Post,
                RutaSesionTemporal(sesionId, "accept"), new { }, string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey, ct);
        }

        public Task<ChatEphemeralCloseAck> RejectEphemeralSessionAsync(string sesionId, string idempotencyKey = null, CancellationToken ct = default(CancellationToken))
        {
            return SendEphemeralRequestAsync<ChatEphemeralCloseAck>(HttpMethod.Post,
                RutaSesionTemporal(sesionId, "reject"), new { }, string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey, ct);
        }

        /// <summary>
        /// Trims and escapes the id, then appends the action. Example: " a b " with "accept" gives
        /// "sessions/a%20b/accept". Blank ids throw.
        /// </summary>
        public static string RutaSesionTemporal(string sesionId, string accion)
        {
            if (string.IsNullOrWhiteSpace(sesionId)) throw new ArgumentException("Sesión temporal inválida.", "sesionId");
            return "sessions/" + Uri.EscapeDataString(sesionId.Trim()) + "/" + accion;
        }

        private async Task<T> SendEphemeralRequestAsync<T>(HttpMethod method, string relativePath, object payload, string idempotencyKey, CancellationToken ct)
        {
            // A token is fetched for every request, so one refreshed by the provider is used
            // immediately.
            string token = _accessTokenProvider == null ? null : await _accessTokenProvider().ConfigureAwait(false);
            using (var request = new HttpRequestMessage(method, new Uri(_ephemeralEndpoint, relativePath)))
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // no-cache and no-store ask caches along the way not to serve or keep a stored
                // copy of session state.
                request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
                if (!string.IsNullOrWhiteSpace(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Only non-GET requests need the idempotency key and may carry a JSON body. A
                // missing key throws before anything is sent.
                if (method != HttpMethod.Get)
                {
                    if (string.IsNullOrWhiteSpace(idempotencyKey))
                        throw new InvalidOperationException("La operación temporal requiere X-Idempotency-Key.");
                    // Added without validation because the typed header collection has no member
                    // for this custom header.
                    request.Headers.TryAddWithoutValidation("X-Idempotency-Key", idempotencyKey);
                    if (payload != null)
                        request.Content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
                }
                using (HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseContentRead, ct).ConfigureAwait(false))
                {
                    // The body is read before the status check so a problem-details body can
                    // supply the error text.
                    string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        string detail = LeerDetalleProblema(json);
                        // Example: a 409 whose body has a string "detail" throws with that string,
                        // while a 500 with an empty body throws "Operación temporal rechazada
                        // (HTTP 500).".
                        throw new InvalidOperationException(string.IsNullOrWhiteSpace(detail)
                            ? "Operación temporal rechazada (HTTP " + (int)response.StatusCode + ")."
                            : detail);
                    }
                    // Property names match ignoring case, so server casing need not equal the C#
                    // property casing.
                    return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }
            }
        }

        /// <summary>
        /// Returns the string in a top-level "detail" property. A blank or non-JSON body, a
        /// non-object root, or a non-string detail gives null; GetString throws for the last, and
        /// the catch turns that into null.
        /// </summary>
        private static string LeerDetalleProblema(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement value;
                    if (document.RootElement.ValueKind == JsonValueKind.Object &&
                        document.RootElement.TryGetProperty("detail", out value)) return value.GetString();
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Sube un adjunto por multipart con progreso y clave idempotente.
        /// </summary>
        public async Task<ChatAttachment> UploadAttachmentAsync(string sala, string filePath, int? durationMs = null, IProgress<int> progress = null, CancellationToken ct = default(CancellationToken))
        {
            // Fails fast with FileNotFoundException for a blank or missing path.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) throw new FileNotFoundException("Archivo no encontrado.", filePath);
            string token = _accessTokenProvider == null ? null : await _accessTokenProvider().ConfigureAwait(false);
            // Request, form, file stream and progress content are all disposed when the call ends.
            // The file opens for async reads with an 80 KiB buffer, and other readers may open it
            // meanwhile.
            using (var request = new HttpRequestMessage(HttpMethod.Post, _attachmentUploadEndpoint))
            using (var form = new MultipartFormDataContent())
            using (var source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true))
            using (var content = new ProgressStreamContent(source, progress, ct))
            {
                if (!string.IsNullOrWhiteSpace(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // A new key per call, so calling this method again uploads again rather than
                // repeating the same request.
                request.Headers.TryAddWithoutValidation("X-Idempotency-Key", Guid.NewGuid().ToString("D"));
                // A null room becomes an empty form value; durationMs is included only when given.
                form.Add(new StringContent(sala ?? string.Empty), "sala");
                if (durationMs.HasValue) form.Add(new StringContent(durationMs.Value.ToString()), "durationMs");
                // Sent under the field name "file" with just the file name, not the local path.
                form.Add(content, "file", Path.GetFileName(filePath));
                request.Content = form;
                using (HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseContentRead, ct).ConfigureAwait(false))
                {
                    string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        string detail = LeerDetalleProblema(json);
                        throw new InvalidOperationException(string.IsNullOrWhiteSpace(detail) ? "Carga rechazada (HTTP " + (int)response.StatusCode + ")." : detail);
                    }
                    return JsonSerializer.Deserialize<ChatAttachment>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }
            }
        }

        /// <summary>Reconoce RECEPCIÓN (delivered) en esta estación. Nunca marca LEÍDO
        /// (eso lo hace el usuario al abrir la conversación).</summary>
        public async Task AckDeliveredAsync(string sala, long seq)
        {
            // A non-positive seq or blank room sends nothing. Any hub failure is swallowed, so a
            // delivery ack never interrupts message dispatch.
            if (seq <= 0 || string.IsNullOrWhiteSpace(sala)) return;
            try
            {
                // Each ack gets a new clientMsgId, so resends of the same seq are distinct
                // requests.
                await _connection.InvokeAsync("AckDelivered", new { clientMsgId = Guid.NewGuid().ToString("D"), sala = sala, seq = seq, deviceId = _deviceId }).ConfigureAwait(false);
            }
            catch { }
        }

        /// <summary>Descarga un adjunto autenticado a la ruta indicada.</summary>
        public async Task DownloadAttachmentAsync(string attachmentId, string destinationPath, CancellationToken ct = default(CancellationToken))
        {
            // Ids must be exactly 32 characters; anything else throws before any request is made.
            if (string.IsNullOrWhiteSpace(attachmentId) || attachmentId.Length != 32) throw new ArgumentException("Adjunto inválido.");
            string token = _accessTokenProvider == null ? null : await _accessTokenProvider().ConfigureAwait(false);
            using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(_attachmentEndpoint, attachmentId)))
            {
                if (!string.IsNullOrWhiteSpace(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // ResponseHeadersRead lets the body stream to disk instead of being buffered in
                // memory first.
                using (HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    // Validated before the destination is opened, so a rejected response neither
                    // creates nor truncates the file.
                    ChatNotifierRutas.ValidarRespuestaAdjunto(response);
                    using (Stream source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (FileStream target = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
                    {
                        // FileMode.Create above overwrites an existing file; the token also
                        // cancels the copy.
                        await source.CopyToAsync(target, 81920, ct).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>Descarga en memoria, acotada, para la vista previa de imágenes (evita tocar disco).
        /// Misma autenticación que <see cref="DownloadAttachmentAsync"/>.</summary>
        public async Task<byte[]> DownloadAttachmentBytesAsync(string attachmentId, long maxBytes, CancellationToken ct = default(CancellationToken))
        {
            // Same id rule as the file download; maxBytes must be positive.
            if (string.IsNullOrWhiteSpace(attachmentId) || attachmentId.Length != 32) throw new ArgumentException("Adjunto inválido.");
            if (maxBytes <= 0) throw new ArgumentOutOfRangeException(nameof(maxBytes));
            string token = _accessTokenProvider == null ? null : await _accessTokenProvider().ConfigureAwait(false);
            using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(_attachmentEndpoint, attachmentId)))
            {
                if (!string.IsNullOrWhiteSpace(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using (HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    ChatNotifierRutas.ValidarRespuestaAdjunto(response);
                    // A declared length over the limit fails before any body is read. Bodies
                    // without a Content-Length are still bounded by the loop below.
                    long? declarado = response.Content.Headers.ContentLength;
                    if (declarado.HasValue && declarado.Value > maxBytes) throw new InvalidOperationException("El adjunto excede el tamaño permitido para vista previa.");
                    using (Stream source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var buffer = new MemoryStream(declarado.HasValue ? (int)declarado.Value : 81920))
                    {
                        byte[] chunk = new byte[81920];
                        int read;
                        // Counts the bytes actually read. Example: maxBytes 100000 with reads of
                        // 81920 and then 30000 gives 111920, so the second read throws before it
                        // is written.
                        while ((read = await source.ReadAsync(chunk, 0, chunk.Length, ct).ConfigureAwait(false)) > 0)
                        {
                            if (buffer.Length + read > maxBytes) throw new InvalidOperationException("El adjunto excede el tamaño permitido para vista previa.");
                            buffer.Write(chunk, 0, read);
                        }
                        // Returns a copy of exactly the bytes received.
                        return buffer.ToArray();
                    }
                }
            }
        }

        public async Task SendPrivateAsync(string destinatario, string mensaje)
        {
            // Wrapper that discards the ack.
            await SendPrivateIdAsync(destinatario, mensaje).ConfigureAwait(false);
        }

        public async Task<ChatAck> SendPrivateIdAsync(string destinatario, string mensaje, string clientMsgId = null)
        {
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            // Older hub method taking destination, body and id positionally; the v2 path sends one
            // object instead.
            Func<string, string, Task<ChatAck>> invocar = (cuerpo, id) => _connection.InvokeAsync<ChatAck>("SendPrivateId", destinatario, cuerpo, id);
            ChatAck ack = DebeCifrarDirecta(mensaje)
                ? await EnviarDirectaCifradaAsync(destinatario, mensaje, clientMsgId, invocar).ConfigureAwait(false)
                : await invocar(mensaje, clientMsgId).ConfigureAwait(false);
            // Like the v2 direct send, no room cursor is touched.
            if (ack != null) MarcarVisto(ack.MensajeId);
            return ack;
        }

        /// <summary>
        /// Read-only check that never records the id; empty ids count as unseen.
        /// </summary>
        private bool YaVisto(string mensajeId)
        {
            if (string.IsNullOrEmpty(mensajeId)) return false;
            lock (_vistosLock) return _vistos.Contains(mensajeId);
        }

        /// <summary>
        /// Same bounded eviction as DespacharRecibido. HashSet.Add returns false for a known id, so
        /// an id is never queued twice.
        /// </summary>
        private void MarcarVisto(string mensajeId)
        {
            if (string.IsNullOrEmpty(mensajeId)) return;
            lock (_vistosLock)
            {
                if (_vistos.Add(mensajeId))
                {
                    _vistosOrden.Enqueue(mensajeId);
                    if (_vistosOrden.Count > MaxVistos) _vistos.Remove(_vistosOrden.Dequeue());
                }
            }
        }

        public async Task<string> OpenDirectAsync(string otroUsuario)
        {
            // A new GUID per call. The returned id is cached for the user and registered with the
            // E2EE coordinator through RecordarDirecta.
            string convId = await _connection.InvokeAsync<string>("OpenDirect", new { clientMsgId = Guid.NewGuid().ToString("D"), otroUsuario }).ConfigureAwait(false);
            RecordarDirecta(otroUsuario, convId);
            return convId;
        }

        public async Task<List<ChatMessagePayload>> LoadPrivateHistoryAsync(string otroUsuario)
        {
            // The conversation id is learned from the raw history before decryption, then the list
            // is decrypted in place.
            List<ChatMessagePayload> hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("LoadPrivateHistory", otroUsuario).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            RecordarDirectaDeHistorial(otroUsuario, hist);
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        private void RecordarDirectaDeHistorial(string otroUsuario, List<ChatMessagePayload> hist)
        {
            // Takes the first non-blank ConvId in the list; an empty history records nothing.
            string convId = hist == null ? null : hist.Select(m => m == null ? null : m.ConvId).FirstOrDefault(c => !string.IsNullOrWhiteSpace(c));
            if (convId != null) RecordarDirecta(otroUsuario, convId);
        }

        public async Task<List<ChatMessagePayload>> LoadRoomHistoryAsync(string sala)
        {
            // Absorbed before decryption, so ids are marked seen and the cursor moves even if
            // decryption then fails.
            List<ChatMessagePayload> hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("LoadRoomHistory", sala).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            AbsorberHistorial(sala, hist);
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        /// <summary>Operaciones corporativas del día, marcadas como historial y ya vistas.</summary>
        public async Task<List<ChatMessagePayload>> LoadCorporateOperationsTodayAsync()
        {
            // Marked as history and seen, but no cursor moves because no room is given.
            List<ChatMessagePayload> hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("LoadCorporateOperationsToday").ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            foreach (ChatMessagePayload m in hist) { if (m != null) { m.Origen = ChatOrigenMensaje.Historial; MarcarVisto(m.MensajeId); } }
            return hist;
        }

        public async Task<List<ChatMessagePayload>> LoadRoomHistoryPageAsync(string sala, long beforeSeq, int limit)
        {
            // Older pages also pass through RegistrarSeq, which keeps the maximum, so a page of
            // older messages never moves the cursor backwards.
            List<ChatMessagePayload> hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("LoadRoomHistoryPage", sala, beforeSeq, limit).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            AbsorberHistorial(sala, hist);
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        public async Task<List<ChatMessagePayload>> LoadPrivateHistoryPageAsync(string otroUsuario, long beforeSeq, int limit)
        {
            List<ChatMessagePayload> hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("LoadPrivateHistoryPage", otroUsuario, beforeSeq, limit).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            RecordarDirectaDeHistorial(otroUsuario, hist);
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        // El historial cargado cuenta como visto y avanza el cursor de la sala.
        private void AbsorberHistorial(string sala, List<ChatMessagePayload> hist)
        {
            // Tagging as Historial and marking seen keeps these messages from being raised as new
            // when they arrive again through SyncSince or a live push.
            if (hist == null) return;
            foreach (ChatMessagePayload m in hist)
            {
                if (m == null) continue;
                m.Origen = ChatOrigenMensaje.Historial;
                MarcarVisto(m.MensajeId);
                RegistrarSeq(sala, m.Seq);
            }
        }

        /// <summary>Una página estable del día CORPORATIVO en la sala central, con el modo de agrupación
        /// decidido por el servidor.</summary>
        public async Task<ChatOperationsDayPage> LoadOperationsDayAsync(string sala, int diasAtras)
        {
            // A null reply becomes an empty page that echoes the request, and a null message list
            // becomes empty, so callers can enumerate directly.
            ChatOperationsDayPage pagina = await _connection.InvokeAsync<ChatOperationsDayPage>("LoadOperationsDay", new ChatOperationsDayRequest
            {
                Sala = sala,
                DiasAtras = diasAtras
            }).ConfigureAwait(false) ?? new ChatOperationsDayPage { Sala = sala, DiasAtras = diasAtras };
            if (pagina.Mensajes == null) pagina.Mensajes = new List<ChatMessagePayload>();
            foreach (ChatMessagePayload m in pagina.Mensajes) { if (m != null) { m.Origen = ChatOrigenMensaje.Historial; MarcarVisto(m.MensajeId); } }
            return pagina;
        }

        /// <summary>Estado FRESCO y autoritativo del acceso a las salas corporativas de un usuario (catálogo
        /// compacto y exclusiones).</summary>
        public async Task<ChatUserRoomAccessInfo> GetUserRoomAccessAsync(string usuario)
        {
            // A null reply becomes an info object with only Usuario set.
            return await _connection.InvokeAsync<ChatUserRoomAccessInfo>("GetUserRoomAccess", new ChatUserRoomAccessRequest { Usuario = usuario }).ConfigureAwait(false)
                ?? new ChatUserRoomAccessInfo { Usuario = usuario };
        }

        /// <summary>Exclusiones CORPORATIVAS por usuario×sala.</summary>
        public async Task<List<ChatRoomExclusionInfo>> ListRoomExclusionsAsync()
        {
            return await _connection.InvokeAsync<List<ChatRoomExclusionInfo>>("ListRoomExclusions").ConfigureAwait(false) ?? new List<ChatRoomExclusionInfo>();
        }

        public Task<ChatRoomExclusionInfo> SetRoomExclusionAsync(string usuario, string sala, bool excluir, string motivo = null)
        {
            // motivo is trimmed, and blank becomes null. A new idempotency key per call makes a
            // retry a new request.
            return _connection.InvokeAsync<ChatRoomExclusionInfo>("SetRoomExclusion", new ChatRoomExclusionRequest
            {
                Usuario = usuario,
                Sala = sala,
                Excluir = excluir,
                Motivo = string.IsNullOrWhiteSpace(motivo) ? null : motivo.Trim(),
                IdempotencyKey = Guid.NewGuid().ToString("D")
            });
        }

        /// <summary>Oculta una sala del usuario autenticado (reversible).</summary>
        public Task<ChatHiddenRoomInfo> HideRoomAsync(string roomId)
        {
            // Hide and show share one request type; only the hub method differs.
            return _connection.InvokeAsync<ChatHiddenRoomInfo>("HideRoom", new ChatRoomHideRequest { RoomId = roomId, IdempotencyKey = Guid.NewGuid().ToString("D") });
        }

        /// <summary>Reactiva una sala ocultada.</summary>
        public Task<ChatHiddenRoomInfo> ShowRoomAsync(string roomId)
        {
            return _connection.InvokeAsync<ChatHiddenRoomInfo>("ShowRoom", new ChatRoomHideRequest { RoomId = roomId, IdempotencyKey = Guid.NewGuid().ToString("D") });
        }

        /// <summary>Lista las salas ocultadas vigentes, descartando las retiradas localmente.</summary>
        public async Task<List<ChatHiddenRoomInfo>> ListHiddenRoomsAsync()
        {
            List<ChatHiddenRoomInfo> raw = await _connection.InvokeAsync<List<ChatHiddenRoomInfo>>("ListHiddenRooms").ConfigureAwait(false) ?? new List<ChatHiddenRoomInfo>();
            // Removes null entries, blank ids, entries not flagged Oculta, and rooms retired
            // locally.
            return raw.Where(s => s != null && !string.IsNullOrWhiteSpace(s.RoomId) && s.Oculta && !ChatSalasOcultas.EsRetirada(s.RoomId)).ToList();
        }

        /// <summary>Pide al servidor los mensajes posteriores a <paramref name="afterSeq"/> en la sala
        /// (<c>afterSeq</c> &lt; 0 = posteriores al último conocido).</summary>
        public async Task<List<ChatMessagePayload>> SyncSinceAsync(string sala, long afterSeq = -1, int limit = 200)
        {
            // Any negative afterSeq means resume from the cursor, while 0 is honoured literally
            // and fetches from the start. Example: afterSeq -1 with cursor 57 asks for messages
            // after 57. The results are only decrypted: they are not deduplicated, dispatched or
            // used to move the cursor.
            long after = afterSeq >= 0 ? afterSeq : UltimoSeq(sala);
            var hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("SyncSince", sala, after, limit).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        public async Task<bool> MarkReadAsync(string sala, long seq)
        {
            // A non-positive seq or blank room returns false without recording anything.
            if (seq <= 0 || string.IsNullOrWhiteSpace(sala)) return false;
            // El marcador pendiente se conserva hasta que el servidor acepta la lectura.
            ChatLecturaPendiente pendiente = ChatEstadoLectura.RegistrarLecturaLocal(Ambito, sala, seq);
            // No pending entry from ChatEstadoLectura means nothing needs sending, which counts as
            // success.
            if (pendiente == null) return true;
            // On false, the read waits for ReintentarLecturasPendientesAsync after the next
            // reconnect or room join.
            return await EnviarLecturaAsync(pendiente).ConfigureAwait(false);
        }

        /// <summary>Cursor de lectura conocido de la sala en el ámbito vigente.</summary>
        public long LecturaConocida(string sala)
        {
            // Reads through the current scope, so after an identity switch a room shows the new
            // person's position.
            return ChatEstadoLectura.LecturaConocida(Ambito, sala);
        }

        /// <summary>Lectura confirmada por el servidor en el ámbito vigente. Distinta de
        /// <see cref="LecturaConocida"/>.</summary>
        public long LecturaConfirmada(string sala)
        {
            return ChatEstadoLectura.LecturaConfirmada(Ambito, sala);
        }

        // ------------------------------------------------ política de aviso de escritorio

        /// <summary>Si el mensaje es elegible para el aviso de escritorio en el ámbito vigente.</summary>
        public bool DebeAvisar(ChatMessagePayload payload)
        {
            return ChatPoliticaAviso.Elegible(Ambito, payload);
        }

        /// <summary>Registra que este mensaje produjo su aviso en el ámbito vigente y devuelve si todavía hay
        /// que mostrarlo.</summary>
        public bool RegistrarAviso(ChatMessagePayload payload)
        {
            // A null payload counts as still to be shown.
            if (payload == null) return true;
            return ChatEstadoLectura.MarcarNotificado(Ambito, payload.MensajeId);
        }

        /// <summary>¿El aviso sigue haciendo falta, o la lectura de este mensaje ya se confirmó?</summary>
        public bool AvisoVigente(ChatMessagePayload payload)
        {
            return !ChatPoliticaAviso.CubiertoPorLectura(Ambito, payload);
        }

        public async Task<ChatUnread> GetUnreadAsync(string sala)
        {
            // Unlike ConsultarLecturaAsync, errors propagate and the server position is not
            // confirmed locally. A null reply becomes an empty ChatUnread.
            var result = await _connection.InvokeAsync<ChatUnread>("GetUnread", sala).ConfigureAwait(false);
            return result ?? new ChatUnread();
        }

        public async Task<List<ChatMessagePayload>> SearchMessagesAsync(string sala, string texto = null, string usuario = null, DateTime? desdeUtc = null, DateTime? hastaUtc = null, int limite = 50)
        {
            // Every filter is optional and sent as null when absent; results are decrypted before
            // returning.
            var hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("SearchMessages", new {
                sala = sala,
                texto = texto,
                usuario = usuario,
                desdeUtc = desdeUtc,
                hastaUtc = hastaUtc,
                limite = limite
            }).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            return await DescifrarHistorialAsync(hist).ConfigureAwait(false);
        }

        /// <summary>Elimina (tombstone) tu propio mensaje en el servidor.</summary>
        public Task<bool> DeleteMessageAsync(string sala, string messageId)
        {
            // Only returns the hub's result; the local index changes when the MessageDeleted push
            // arrives.
            return _connection.InvokeAsync<bool>("DeleteMessage", new { clientMsgId = Guid.NewGuid().ToString("D"), sala = sala, mensajeId = messageId });
        }


        /// <summary>Edita tu propio mensaje en el servidor y conserva la versión original.</summary>
        public async Task<ChatEditedUpdate> EditMessageAsync(string sala, string messageId, string mensaje, string motivo = null, ChatMessagePayload original = null)
        {
            // En directo el texto se re-sella para la clave vigente y el servidor recibe un sobre
            // nuevo, nunca el mensaje en claro.
            string aEnviar = mensaje;
            // The edit is sealed when E2EE is on, the text is non-empty, and the target is a
            // direct conversation: either a room the coordinator knows as direct, or an original
            // that was encrypted or private. Otherwise the text is sent as given.
            bool cifrar = DebeCifrarDirecta(mensaje) && (
                _e2ee.EsDirectaConocida(sala)
                || (original != null && (original.Cifrado || ChatE2eeCoordinador.EsPrivado(original))));
            if (cifrar)
            {
                // The original's ConvId chooses the conversation to seal for; without one, the
                // room argument is used.
                string convId = original != null && !string.IsNullOrWhiteSpace(original.ConvId) ? original.ConvId : sala;
                aEnviar = await _e2ee.SobreParaEdicionAsync(convId, messageId, mensaje, original).ConfigureAwait(false);
            }
            ChatEditedUpdate r = await _connection.InvokeAsync<ChatEditedUpdate>(
                "EditMessage", new { clientMsgId = Guid.NewGuid().ToString("D"), sala = sala, mensajeId = messageId, mensaje = aEnviar, motivo = motivo }).ConfigureAwait(false);
            // Only the returned copy gets the plaintext back; the server received the envelope.
            if (cifrar && r != null)
            {
                // El llamador espera el texto en claro y el estado correspondiente.
                r.Mensaje = mensaje; r.EstadoE2ee = ChatEstadoE2ee.Descifrado;
            }
            return r;
        }

        /// <summary>Fija o desfija un mensaje de la sala.</summary>
        public Task<bool> PinMessageAsync(string sala, string messageId, bool fijado)
        {
            // A new clientMsgId per call.
            return _connection.InvokeAsync<bool>("PinMessage", new { clientMsgId = Guid.NewGuid().ToString("D"), sala = sala, mensajeId = messageId, fijado = fijado });
        }

        /// <summary>Lista los mensajes fijados vigentes de la sala.</summary>
        public async Task<List<ChatPinnedMessageInfo>> ListPinnedMessagesAsync(string sala, int limite = 20)
        {
            List<ChatPinnedMessageInfo> pinned = await _connection.InvokeAsync<List<ChatPinnedMessageInfo>>("ListPinnedMessages", sala, limite).ConfigureAwait(false);
            List<ChatPinnedMessageInfo> fijados = pinned ?? new List<ChatPinnedMessageInfo>();
            // Pinned entries are decrypted in place, with the room name used as the conversation
            // id.
            await DescifrarFijadosAsync(sala, fijados).ConfigureAwait(false);
            return fijados;
        }

        /// <summary>Crea una tarea pendiente de chat asociada opcionalmente a un mensaje.</summary>
        public Task<ChatTaskInfo> CreateTaskAsync(string sala, string titulo, string messageId = null, string descripcion = null, int prioridad = 0, string asignadoA = null, DateTime? fechaVencimientoUtc = null)
        {
            // This variant sends no tareaOrigenId; CreateTaskFullAsync does.
            return _connection.InvokeAsync<ChatTaskInfo>("CreateChatTask", new {
                clientMsgId = Guid.NewGuid().ToString("D"),
                sala = sala,
                messageId = messageId,
                titulo = titulo,
                descripcion = descripcion,
                prioridad = prioridad,
                asignadoA = asignadoA,
                fechaVencimientoUtc = fechaVencimientoUtc
            });
        }

        /// <summary>Lista tareas de chat de la sala.</summary>
        public async Task<List<ChatTaskInfo>> ListTasksAsync(string sala, bool incluirCerradas = true, int limite = 100)
        {
            return await _connection.InvokeAsync<List<ChatTaskInfo>>("ListChatTasks", sala, incluirCerradas, limite).ConfigureAwait(false) ?? new List<ChatTaskInfo>();
        }

        /// <summary>Actualiza estado, prioridad o asignación de una tarea de chat.</summary>
        public Task<ChatTaskInfo> UpdateTaskAsync(string sala, ChatTaskInfo tarea)
        {
            // Only TaskId, Estado, Prioridad, AsignadoA and FechaVencimientoUtc are sent. Title
            // and description changes go through EditTaskAsync.
            if (tarea == null) throw new ArgumentNullException("tarea");
            return _connection.InvokeAsync<ChatTaskInfo>("UpdateChatTask", new {
                clientMsgId = Guid.NewGuid().ToString("D"),
                tareaId = tarea.TaskId,
                sala = sala,
                estado = tarea.Estado,
                prioridad = tarea.Prioridad,
                asignadoA = tarea.AsignadoA,
                fechaVencimientoUtc = tarea.FechaVencimientoUtc
            });
        }

        /// <summary>
        /// Crea un ticket de soporte y devuelve el estado resuelto por el servidor.
        /// </summary>
        public Task<ChatSupportTicketInfo> CreateSupportTicketAsync(string categoria, string titulo, string descripcion, int prioridad = 0, string messageId = null)
        {
            return _connection.InvokeAsync<ChatSupportTicketInfo>("CreateSupportTicket", new {
                clientMsgId = Guid.NewGuid().ToString("D"),
                categoria = categoria,
                titulo = titulo,
                descripcion = descripcion,
                prioridad = prioridad,
                messageId = messageId
            });
        }

        /// <summary>Lista tickets de soporte de la empresa, o los propios para roles finales.</summary>
        public async Task<List<ChatSupportTicketInfo>> ListSupportTicketsAsync(bool incluirCerrados = true, int limite = 100)
        {
            return await _connection.InvokeAsync<List<ChatSupportTicketInfo>>("ListSupportTickets", incluirCerrados, limite).ConfigureAwait(false) ?? new List<ChatSupportTicketInfo>();
        }

        /// <summary>Actualiza estado, prioridad o asignación de un ticket de soporte.</summary>
        public Task<ChatSupportTicketInfo> UpdateSupportTicketAsync(ChatSupportTicketInfo ticket)
        {
            if (ticket == null) throw new ArgumentNullException("ticket");
            // Only id, state, priority and assignee are sent.
            return _connection.InvokeAsync<ChatSupportTicketInfo>("UpdateSupportTicket", new {
                clientMsgId = Guid.NewGuid().ToString("D"),
                ticketId = ticket.TicketId,
                estado = ticket.Estado,
                prioridad = ticket.Prioridad,
                asignadoA = ticket.AsignadoA
            });
        }

        /// <summary>Obtiene la política de retención/preservación efectiva de una sala.</summary>
        public Task<ChatRetentionPolicyInfo> GetRetentionPolicyAsync(string sala)
        {
            return _connection.InvokeAsync<ChatRetentionPolicyInfo>("GetRetentionPolicy", sala);
        }

        /// <summary>Actualiza la política de retención/preservación de una sala.</summary>
        public Task<ChatRetentionPolicyInfo> SetRetentionPolicyAsync(string sala, int diasRetencion, bool activa, bool preservarFijados = true, bool preservarTareas = true)
        {
            return _connection.InvokeAsync<ChatRetentionPolicyInfo>("SetRetentionPolicy", new {
                clientMsgId = Guid.NewGuid().ToString("D"),
                sala = sala,
                diasRetencion = diasRetencion,
                preservarFijados = preservarFijados,
                preservarTareas = preservarTareas,
                activa = activa
            });
        }

        /// <summary>Ejecuta la retención de salas del tenant.</summary>
        public Task<ChatRetentionRunResult> RunRetentionAsync(string sala, int limite = 500)
        {
            // force is always true, and each call gets a new clientMsgId.
            return _connection.InvokeAsync<ChatRetentionRunResult>("RunRetention", new {
                clientMsgId = Guid.NewGuid().ToString("D"),
                sala = sala,
                force = true,
                limite = limite
            });
        }

        /// <summary>Lista auditoría de gobierno de chat de la sala.</summary>
        public async Task<List<ChatGovernanceAuditInfo>> ListGovernanceAuditAsync(string sala, int limite = 100)
        {
            return await _connection.InvokeAsync<List<ChatGovernanceAuditInfo>>("ListGovernanceAudit", sala, limite).ConfigureAwait(false) ?? new List<ChatGovernanceAuditInfo>();
        }

        public Task SetTypingAsync(string sala, bool escribiendo)
        {
            // Every call reaches the hub; nothing is throttled here.
            return _connection.InvokeAsync("SetTyping", sala, escribiendo);
        }

        public async Task<ChatRoomPresence> GetRoomPresenceAsync(string sala)
        {
            return await _connection.InvokeAsync<ChatRoomPresence>("GetRoomPresence", sala).ConfigureAwait(false) ?? new ChatRoomPresence();
        }

        /// <summary>Lista integrantes disponibles de una sala.</summary>
        public async Task<List<ChatRoomMember>> ListRoomMembersAsync(string sala)
        {
            return await _connection.InvokeAsync<List<ChatRoomMember>>("ListRoomMembers", sala).ConfigureAwait(false) ?? new List<ChatRoomMember>();
        }

        /// <summary>Crea una sala privada para el tenant actual.</summary>
        public Task<ChatRoomInfo> CreateRoomAsync(string displayName, string tipo = "private")
        {
            // tipo defaults to "private" and is sent as given.
            return _connection.InvokeAsync<ChatRoomInfo>("CreateRoom", new { clientMsgId = Guid.NewGuid().ToString("D"), displayName = displayName, tipo = tipo });
        }

        /// <summary>Agrega un usuario a una sala.</summary>
        public Task AddMemberAsync(string roomId, string usuario, string rol = "member")
        {
            return _connection.InvokeAsync("AddMember", new { clientMsgId = Guid.NewGuid().ToString("D"), roomId = roomId, usuario = usuario, rol = rol });
        }

        /// <summary>Retira un usuario de una sala.</summary>
        public Task RemoveMemberAsync(string roomId, string usuario)
        {
            return _connection.InvokeAsync("RemoveMember", new { clientMsgId = Guid.NewGuid().ToString("D"), roomId = roomId, usuario = usuario });
        }

        /// <summary>Archiva o desarchiva una sala.</summary>
        public Task ArchiveRoomAsync(string roomId, bool archivada)
        {
            return _connection.InvokeAsync("ArchiveRoom", new { clientMsgId = Guid.NewGuid().ToString("D"), roomId = roomId, archivada = archivada });
        }

        /// <summary>Consulta la configuración multi-tenant de Soporte.</summary>
        public async Task<ChatSupportInfo> GetSupportInfoAsync()
        {
            return await _connection.InvokeAsync<ChatSupportInfo>("GetSupportInfo").ConfigureAwait(false) ?? new ChatSupportInfo();
        }

        /// <summary>Obtiene o crea la conversación de soporte del usuario actual.</summary>
        public async Task<ChatSupportInfo> OpenSupportAsync()
        {
            return await _connection.InvokeAsync<ChatSupportInfo>("OpenSupport", Guid.NewGuid().ToString("D")).ConfigureAwait(false) ?? new ChatSupportInfo();
        }

        /// <summary>Envía un mensaje al soporte del tenant actual.</summary>
        public Task<ChatAck> SendSupportMessageAsync(string categoria, string mensaje, string clientMsgId = null)
        {
            if (string.IsNullOrEmpty(clientMsgId)) clientMsgId = NuevoClientMsgId();
            // Goes straight to the hub, with no E2EE, no cursor update and no seen marking, unlike
            // the queued support path.
            return _connection.InvokeAsync<ChatAck>("SendSupportMessage", categoria, mensaje, clientMsgId);
        }

        public void Dispose()
        {
            // The static read-coverage handler is unsubscribed first, so the shared event stops
            // calling into a disposed client. The outbound queue is then released, and the hub and
            // HttpClient are disposed.
            ChatEstadoLectura.LecturaCubierta -= _alCubrirLectura;
            SoltarSalida();
            // El hub se libera de forma sincrónica para no dejar una conexión viva tras el cierre.
            try { _connection.DisposeAsync().AsTask().GetAwaiter().GetResult(); } catch { }
            _http.Dispose();
        }

        // ------------------------------------------------------------------ E2EE

        /// <summary>Destino de los diagnósticos técnicos del cifrado, sin texto claro. Sin suscriptor es
        /// inocuo.</summary>
        public static Action<string, System.Exception> RegistroE2ee { get; set; }

        /// <summary>Mensajes que se pudieron descifrar tarde, por conversación.</summary>
        public event Action<string, IReadOnlyList<ChatMessagePayload>> MensajesDescifradosTarde;

        /// <summary>Cambió el estado del cifrado de este dispositivo.</summary>
        public event Action EstadoE2eeCambiado;

        /// <summary>
        /// Changes during the session as E2EE preparation and identity switches replace it.
        /// </summary>
        public string DeviceId { get { return _deviceId; } }
        public bool E2eeHabilitado { get { return _e2ee.Habilitado; } }
        public bool E2eeListo { get { return _e2ee.Listo; } }
        public string E2eeError { get { return _e2ee.Error; } }
        /// <summary>Huella de ESTE dispositivo. Null hasta preparar el dispositivo.</summary>
        public string E2eeHuellaDispositivo { get { return _e2ee.Dispositivo?.Huella; } }

        /// <summary>Huella del juego de custodia de la configuración vigente.</summary>
        public string E2eeHuellaCustodia { get { return _e2ee.Config?.Custodia?.Huella; } }

        /// <summary>Dispositivo custodio declarado en la configuración vigente.</summary>
        public string E2eeCustodiaDeviceId { get { return _e2ee.Config?.Custodia?.DeviceId; } }
        /// <summary>Cantidad de mensajes cifrados que no se pudieron abrir.</summary>
        public int E2eeFallosDescifrado { get { return ChatE2eeLlavero.FallosDescifrado; } }

        /// <summary>Si corresponde mostrar el aviso de custodia.</summary>
        public bool DebeMostrarAvisoCustodia()
        {
            return _e2ee.DebeMostrarAvisoCustodia();
        }

        /// <summary>Marca ya mostrado el aviso de custodia.</summary>
        public void MarcarAvisoCustodiaMostrado()
        {
            _e2ee.MarcarAvisoCustodiaMostrado();
        }

        private static void Log(string mensaje, Exception ex)
        {
            // Reads the static sink once. A throwing sink is swallowed so diagnostics never break
            // the calling path.
            var registro = RegistroE2ee;
            if (registro == null) return;
            try { registro(mensaje, ex); } catch { }
        }

        private void InicializarE2ee(IChatDeviceKeyStore almacen)
        {
            // The coordinator reaches the hub through HubE2eeSignalR with a lambda, so it reads
            // the current _deviceId each time rather than the value at construction.
            _e2ee = new ChatE2eeCoordinador(
                new HubE2eeSignalR(_connection, () => _deviceId),
                almacen,
                Log,
                null);
            _e2ee.EstadoCambiado += () => { var h = EstadoE2eeCambiado; if (h != null) h(); };

            // Key requests go through the same queue as decryption, so they run after any work
            // queued earlier.
            _connection.On<ChatRoomKeyRequestedEvent>("RoomKeyRequested", evt => Encolar(() => _e2ee.ResponderSolicitudAsync(evt)));
            _connection.On<ChatRoomKeyPublishedEvent>("RoomKeyPublished", evt => Encolar(async () =>
            {
                // Messages the published key made readable are reported through
                // MensajesDescifradosTarde under the event's conversation id.
                List<ChatMessagePayload> cambiados = await _e2ee.AlPublicarseClaveAsync(evt).ConfigureAwait(false);
                AvisarDescifradosTarde(evt == null ? null : evt.ConvId, cambiados);
            }));
            _connection.On<ChatRoomKeyRotationRequiredEvent>("RoomKeyRotationRequired", evt =>
            {
                // Rotation notices are only logged; nothing here starts a rotation.
                Log("E2EE: rotacion requerida (" + (evt == null ? "" : evt.Motivo) + ").", null);
            });
        }

        /// <summary>Cola secuencial por proceso para el trabajo de cifrado. Los errores se registran y no
        /// cancelan el trabajo que sigue.</summary>
        private void Encolar(Func<Task> trabajo)
        {
            // Each job chains onto the previous tail. The inner lambda catches everything, so
            // every link completes normally and a failure doesn't stop later jobs. Example: with
            // A, B and C queued, if B throws it is logged and C still runs after B. Unwrap makes
            // the tail the job's own task, and the lock keeps two callers from chaining onto the
            // same tail.
            lock (_colaE2eeLock)
            {
                _colaE2ee = _colaE2ee.ContinueWith(async _ =>
                {
                    try { await trabajo().ConfigureAwait(false); } catch (Exception ex) { Log("E2EE: error en la cola de descifrado.", ex); }
                }, CancellationToken.None, TaskContinuationOptions.DenyChildAttach, TaskScheduler.Default).Unwrap();
            }
        }

        private void AvisarDescifradosTarde(string convId, List<ChatMessagePayload> cambiados)
        {
            // Nothing is raised for a null or empty list.
            if (cambiados == null || cambiados.Count == 0) return;
            var handler = MensajesDescifradosTarde;
            if (handler != null) handler(convId, cambiados);
        }

        /// <summary>Prepara la identidad de este dispositivo, la registra en el servidor cuando se pide o
        /// cuando cambió, y publica su clave si el cifrado está habilitado.</summary>
        private async Task PrepararE2eeAsync(bool registrarSiempre)
        {
            // The coordinator returns the identity to use, derived from the configured base id.
            string identidad = await _e2ee.PrepararAsync(_deviceIdBase).ConfigureAwait(false);
            bool cambioIdentidad = !string.Equals(identidad, _deviceId, StringComparison.Ordinal);
            _deviceId = identidad;
            // Registers on every start, and on reconnect only when the identity changed. A failed
            // registration is swallowed.
            if (registrarSiempre || cambioIdentidad)
            {
                try
                {
                    await _connection.InvokeAsync("RegisterDevice", new { clientMsgId = Guid.NewGuid().ToString("D"), deviceId = _deviceId, plataforma = "windows", pushToken = (string)null, pushHabilitado = false }).ConfigureAwait(false);
                }
                catch { }
            }
            if (_e2ee.Habilitado)
            {
                // Publication may return another device id; null keeps the current one.
                string nuevo = await _e2ee.PublicarAsync().ConfigureAwait(false);
                _deviceId = nuevo ?? _deviceId;
            }
        }

        /// <summary>Reconexión: prepara el dispositivo y reintenta las solicitudes de clave pendientes.</summary>
        private async Task PrepararE2eeTrasReconexionAsync()
        {
            // Any failure is logged, and the reconnect goes on with pending reads and rooms.
            try
            {
                await PrepararE2eeAsync(registrarSiempre: false).ConfigureAwait(false);
                // Messages unlocked by retried key requests are reported the same way as late
                // decryptions.
                await _e2ee.ReintentarSolicitudesAsync((c, evs) => AvisarDescifradosTarde(c, evs)).ConfigureAwait(false);
            }
            catch (Exception ex) { Log("E2EE: no se pudo preparar tras reconectar.", ex); }
        }

        private void OlvidarE2eeDeIdentidad()
        {
            // Resets the device id to the base and empties the user-to-conversation cache, so the
            // next person's direct conversations are resolved again.
            _e2ee.OlvidarIdentidad();
            _deviceId = _deviceIdBase;
            lock (_directasLock) _directasPorUsuario.Clear();
        }

        private void RecibirEnVivo(ChatMessagePayload payload)
        {
            if (payload == null) return;
            // Payloads the coordinator doesn't flag go straight to dispatch. Flagged ones are
            // decrypted on the queue and then dispatched, so their dedupe runs after decryption.
            if (!_e2ee.DebePasarPorCola(payload))
            {
                DespacharRecibido(payload);
                return;
            }
            Encolar(async () =>
            {
                await _e2ee.DescifrarAsync(payload).ConfigureAwait(false);
                DespacharRecibido(payload);
            });
        }

        private void RecibirEdicion(ChatEditedUpdate update)
        {
            if (update == null) return;
            // An edit counts as plain only when it isn't flagged as encrypted and its text doesn't
            // look like an envelope.
            if (!update.Cifrado && !ChatE2eeEngine.PareceSobre(update.Mensaje))
            {
                LevantarEdicion(update);
                return;
            }
            // Por el mismo canal que el resto: la edición no puede adelantarse al
            // material que la precede.
            Encolar(async () =>
            {
                await DescifrarEdicionAsync(update).ConfigureAwait(false);
                LevantarEdicion(update);
            });
        }

        private void LevantarEdicion(ChatEditedUpdate update)
        {
            // Indexación ANTES de la vista: el texto en claro ya es visible.
            IndexarEdicion(update);
            // Raised after indexing, with the text already readable.
            var handler = MensajeEditado;
            if (handler != null) handler(update);
        }

        private void RecibirHistorialEvento(List<ChatMessagePayload> historial)
        {
            historial = historial ?? new List<ChatMessagePayload>();
            // The list is handled as a whole: if any entry needs decryption, all of it waits on
            // the queue and subscribers get one decrypted list.
            if (!historial.Any(_e2ee.DebePasarPorCola))
            {
                var h0 = HistorialRecibido;
                if (h0 != null) h0(historial);
                return;
            }
            Encolar(async () =>
            {
                await _e2ee.DescifrarListaAsync(historial).ConfigureAwait(false);
                var handler = HistorialRecibido;
                if (handler != null) handler(historial);
            });
        }

        private async Task DescifrarEdicionAsync(ChatEditedUpdate update)
        {
            // An edit has no payload type of its own. It is wrapped in a ChatMessagePayload under
            // "privado" with the edit's conversation, ids, sender and key version, so message
            // decryption applies; text and state are copied back afterwards.
            var pseudo = new ChatMessagePayload
            {
                Sala = "privado",
                ConvId = update.ConvId,
                MensajeId = update.MessageId,
                Mensaje = update.Mensaje,
                RemitenteId = update.RemitenteId,
                ClientMsgId = update.ClientMsgId,
                Cifrado = update.Cifrado,
                ClaveVersion = update.ClaveVersion
            };
            await _e2ee.DescifrarAsync(pseudo).ConfigureAwait(false);
            update.Mensaje = pseudo.Mensaje;
            update.EstadoE2ee = pseudo.EstadoE2ee;
        }

        private async Task<List<ChatMessagePayload>> DescifrarHistorialAsync(List<ChatMessagePayload> hist)
        {
            // Null becomes an empty list; an empty list is returned as is.
            if (hist == null || hist.Count == 0) return hist ?? new List<ChatMessagePayload>();
            // Las salas en claro NO pasan por el coordinador.
            if (hist.Any(_e2ee.DebePasarPorCola))
                await _e2ee.DescifrarListaAsync(hist).ConfigureAwait(false);
            // The same list instance is returned, decrypted in place.
            return hist;
        }

        private async Task DescifrarFijadosAsync(string convId, List<ChatPinnedMessageInfo> fijados)
        {
            if (fijados == null) return;
            foreach (ChatPinnedMessageInfo pinned in fijados)
            {
                // Skips entries that are neither flagged nor envelope-shaped; the rest go through
                // the same wrapping as edits.
                if (pinned == null || (!pinned.Cifrado && !ChatE2eeEngine.PareceSobre(pinned.Mensaje))) continue;
                var temporal = new ChatMessagePayload { Sala = "privado", ConvId = convId, MensajeId = pinned.MessageId, Mensaje = pinned.Mensaje, RemitenteId = pinned.RemitenteId, ClientMsgId = pinned.ClientMsgId, Cifrado = pinned.Cifrado, ClaveVersion = pinned.ClaveVersion };
                await _e2ee.DescifrarAsync(temporal).ConfigureAwait(false);
                pinned.Mensaje = temporal.Mensaje;
                pinned.EstadoE2ee = temporal.EstadoE2ee;
            }
        }

        private async Task<string> ConvIdDirectaAsync(string usuario)
        {
            // The cache key is the trimmed name, matched ignoring case.
            string clave = (usuario ?? string.Empty).Trim();
            lock (_directasLock)
            {
                string cacheado;
                if (_directasPorUsuario.TryGetValue(clave, out cacheado)) return cacheado;
            }
            // OpenDirectAsync also records the result in the cache through RecordarDirecta.
            string convId = await OpenDirectAsync(clave).ConfigureAwait(false);
            // A blank id means the conversation could not be opened, so an encrypted send stops
            // here instead of sealing for an unknown conversation.
            if (string.IsNullOrWhiteSpace(convId)) throw new InvalidOperationException("No se pudo abrir la conversación directa con " + clave + ".");
            return convId;
        }

        private void RecordarDirecta(string usuario, string convId)
        {
            if (string.IsNullOrWhiteSpace(convId)) return;
            // The coordinator learns the conversation even when the user name is blank; only the
            // name cache needs both values.
            _e2ee.RegistrarDirecta(convId);
            if (string.IsNullOrWhiteSpace(usuario)) return;
            lock (_directasLock) _directasPorUsuario[usuario.Trim()] = convId;
        }

        /// <summary>E2EE activo y texto no vacío.</summary>
        private bool DebeCifrarDirecta(string mensaje)
        {
            // Sends with empty text, such as attachment-only ones, always go unsealed.
            return _e2ee.Habilitado && !string.IsNullOrEmpty(mensaje);
        }

        private async Task<ChatAck> EnviarDirectaCifradaAsync(string destinatario, string mensaje, string clientMsgId, Func<string, string, Task<ChatAck>> invocar)
        {
            // Resolved first, so a failure to open the conversation throws before anything is
            // sealed or sent.
            string convId = await ConvIdDirectaAsync(destinatario).ConfigureAwait(false);
            // Sealed under the caller's clientMsgId; false means no forced rotation.
            string sobre = await _e2ee.SobreParaEnvioAsync(convId, mensaje, clientMsgId, false).ConfigureAwait(false);
            try
            {
                ChatAck ack = await invocar(sobre, clientMsgId).ConfigureAwait(false);
                // Confirmed only once the hub accepts; any other error propagates without
                // confirmation.
                _e2ee.ConfirmarEnvio(clientMsgId);
                return ack;
            }
            catch (Exception ex) when (ChatE2eeException.CodigoDe(ex) == "version_obsoleta" || ChatE2eeException.CodigoDe(ex) == "version_inexistente")
            {
                // La clave cambió entre el cifrado y el envío: SIEMPRE un mensaje nuevo con su
                // propio id, sellado de nuevo con rotación forzada.
                _e2ee.ConfirmarEnvio(clientMsgId);
                // Only version_obsoleta and version_inexistente trigger this single retry. The
                // first id is confirmed, a new id and an envelope sealed with forced rotation are
                // used, and a second failure propagates.
                string nuevoId = NuevoClientMsgId();
                string sobre2 = await _e2ee.SobreParaEnvioAsync(convId, mensaje, nuevoId, true).ConfigureAwait(false);
                ChatAck ack = await invocar(sobre2, nuevoId).ConfigureAwait(false);
                _e2ee.ConfirmarEnvio(nuevoId);
                return ack;
            }
        }

        #region ---------------- indexación local ----------------

        /// <summary>¿Hay conexión activa con el hub?</summary>
        public bool EstaConectado { get { return _connection.State == HubConnectionState.Connected; } }

        /// <summary>
        /// Estado de conexión expuesto a la cola de salida.
        /// </summary>
        bool IChatSalidaTransporte.Conectado => EstaConectado;

        /// <summary>
        /// Si el ámbito vigente proviene de una identidad durable (la sesión de la persona) y no de la
        /// instancia del proceso.
        /// </summary>
        public bool IdentidadConocida
        {
            // Checks _ambito rather than Ambito, so while only the per-process scope is in use the
            // check receives null.
            get { return ChatAlmacenLocal.EsAmbitoDurable(_ambito); }
        }

        /// <summary>
        /// Resuelve la identidad vigente antes de operar el almacén local y devuelve si es conocida.
        /// </summary>
        public async Task<bool> PrepararIdentidadAsync()
        {
            // Refreshes the scope without reattaching the outbound queue; StartAsync and the
            // reconnect handler do that.
            await ActualizarAmbitoAsync().ConfigureAwait(false);
            return IdentidadConocida;
        }

        /// <summary>ID del remitente en la cuenta actual sin revelar claves.</summary>
        public string RemitenteIdPropio { get { return _e2ee?.Config?.RemitenteId; } }
        /// <summary>Resuelve una conversación directa existente sin crearla ni exponer claves.</summary>
        public async Task<string> ConvIdDirectaExistenteAsync(string usuario)
        {
            // Blank names return null. This never opens a conversation: it checks the cache first,
            // then the direct rooms the hub lists.
            string clave = (usuario ?? string.Empty).Trim(); if (clave.Length == 0) return null;
            lock (_directasLock) { string cacheada; if (_directasPorUsuario.TryGetValue(clave, out cacheada)) return cacheada; }
            // Takes the first "Direct" room whose trimmed display name equals the trimmed user
            // name, ignoring case.
            var existente = (await ListMyRoomsAsync().ConfigureAwait(false)).FirstOrDefault(x => x != null && string.Equals(x.Tipo, "Direct", StringComparison.OrdinalIgnoreCase) && string.Equals((x.DisplayName ?? string.Empty).Trim(), clave, StringComparison.OrdinalIgnoreCase));
            if (existente == null) return null;
            // A match is cached and registered with the coordinator.
            RecordarDirecta(clave, existente.RoomId);
            return existente.RoomId;
        }
        #endregion

        #region ---------------- cola persistente de salida ----------------

        /// <summary>Cola persistente de salida del ámbito vigente.</summary>
        public ChatSalidaCola ColaSalida { get { return ChatSalidaCola.DeAmbito(Ambito); } }

        /// <summary>Adjunta la cola del ámbito vigente a esta conexión, recupera los textos aparcados y
        /// arranca su vaciado.</summary>
        private void AdjuntarSalida()
        {
            // The queue is chosen by the current scope. A different queue replaces the attached
            // one, which is released first; the same queue is kept.
            ChatSalidaCola cola = ChatSalidaCola.DeAmbito(Ambito);
            lock (_colaLock)
            {
                if (!ReferenceEquals(_colaAdjunta, cola))
                {
                    if (_colaAdjunta != null) _colaAdjunta.Soltar(this);
                    _colaAdjunta = cola;
                }
            }
            // Adjuntar runs outside the lock, even when this queue was already attached.
            cola.Adjuntar(this);
            // Recovery and draining run on the thread pool so StartAsync and the reconnect handler
            // don't wait for them; errors are logged.
            Task.Run(async () => { try { await cola.RecuperarTextosAsync().ConfigureAwait(false); await cola.ProcesarAsync(true).ConfigureAwait(false); } catch (Exception ex) { Log("Chat: la cola de salida no pudo procesarse al conectar.", ex); } });
        }

        private void SoltarSalida()
        {
            lock (_colaLock)
            {
                if (_colaAdjunta != null) _colaAdjunta.Soltar(this);
                _colaAdjunta = null;
            }
        }

        /// <summary>
        /// Blank values are removed, duplicates collapsed (optionally ignoring case), then the
        /// result is capped. Example: ["a", " ", "A", "b"] with ignorarMayusculas true gives ["a",
        /// "b"].
        /// </summary>
        private static List<string> Limpios(IEnumerable<string> valores, bool ignorarMayusculas, int maximo)
        {
            return (valores ?? Enumerable.Empty<string>())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct(ignorarMayusculas ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
                .Take(maximo).ToList();
        }

        private ChatSalidaEntrada EncolarYEnviar(ChatSalidaEntrada e)
        {
            // The queue of the scope current at call time.
            ChatSalidaCola cola = ColaSalida;
            cola.Encolar(e);
            // Draining isn't awaited, so the entry is returned as soon as it is queued.
            cola.ProcesarAsync(true);
            return e;
        }

        /// <summary>Encola un texto para una sala. Con adjuntos, menciones o prioridad viaja como mensaje v2.</summary>
        public ChatSalidaEntrada EncolarMensajeSala(string sala, string texto, IEnumerable<string> menciones = null, IEnumerable<string> adjuntos = null, int prioridad = 0)
        {
            // Mentions are compared ignoring case and attachments exactly; each list is capped at
            // 20.
            ChatSalidaEntrada e = new ChatSalidaEntrada { Tipo = ChatSalidaTipo.Sala, Sala = sala, Texto = texto ?? string.Empty, Menciones = Limpios(menciones, true, 20), AttachmentIds = Limpios(adjuntos, false, 20), Prioridad = prioridad };
            // Example: plain text at priority 0 goes by SendMessageId, while one mention, one
            // attachment or priority 1 switches it to SendMessageV2.
            e.UsarV2 = e.AttachmentIds.Count > 0 || e.Menciones.Count > 0 || prioridad > 0;
            return EncolarYEnviar(e);
        }

        /// <summary>Encola un texto para un compañero. El sobre cifrado se sella en el momento del envío,
        /// no al encolar. Con adjuntos o prioridad viaja como v2.</summary>
        public ChatSalidaEntrada EncolarMensajeDirecto(string destinatario, string texto, IEnumerable<string> adjuntos = null, int prioridad = 0)
        {
            // The destination is trimmed; v2 is used only for attachments or priority.
            ChatSalidaEntrada e = new ChatSalidaEntrada { Tipo = ChatSalidaTipo.Directa, Destinatario = (destinatario ?? string.Empty).Trim(), Texto = texto ?? string.Empty, AttachmentIds = Limpios(adjuntos, false, 20), Prioridad = prioridad };
            e.UsarV2 = e.AttachmentIds.Count > 0 || prioridad > 0;
            return EncolarYEnviar(e);
        }

        /// <summary>Encola un mensaje de soporte. Sin destinatario va al canal de soporte, que solo admite
        /// texto; con destinatario y adjuntos o prioridad viaja como directo v2.</summary>
        public ChatSalidaEntrada EncolarMensajeSoporte(string categoria, string texto, IEnumerable<string> adjuntos = null, int prioridad = 0, string destinatarioDirecto = null)
        {
            // A blank category becomes "consulta"; others are trimmed and lowercased.
            ChatSalidaEntrada e = new ChatSalidaEntrada { Tipo = ChatSalidaTipo.Soporte, Categoria = string.IsNullOrWhiteSpace(categoria) ? "consulta" : categoria.Trim().ToLowerInvariant(), Destinatario = (destinatarioDirecto ?? string.Empty).Trim(), Texto = texto ?? string.Empty, AttachmentIds = Limpios(adjuntos, false, 20), Prioridad = prioridad };
            // Attachments without a destination are rejected before anything is queued.
            if (e.AttachmentIds.Count > 0 && e.Destinatario.Length == 0) throw new InvalidOperationException("El canal de soporte solo admite texto.");
            // Example: destination "ana" with priority 2 goes as a v2 direct message, while an
            // entry with no destination always goes by SendSupportMessage.
            e.UsarV2 = e.Destinatario.Length > 0 && (e.AttachmentIds.Count > 0 || prioridad > 0);
            return EncolarYEnviar(e);
        }

        /// <summary>Rótulo de categoría anteponible al texto cuando no hay columna que la lleve.</summary>
        public static string EtiquetaCategoriaSoporte(string categoria)
        {
            // Both spellings of configuration, with and without the accent, map to one label;
            // anything unknown becomes CONSULTA.
            switch ((categoria ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "error": return "ERROR";
                case "configuracion":
                case "configuración": return "CONFIGURACIÓN";
                case "mejora": return "MEJORA";
                default: return "CONSULTA";
            }
        }

        /// <summary>Encola una nota de operación con su referencia estructurada (la intención viaja en campos explícitos, nunca en prefijos del texto libre).</summary>
        public ChatSalidaEntrada EncolarNotaOperacion(string sala, string texto, ChatOperationInfo operacion, IEnumerable<string> menciones = null, int prioridad = 0, string destinatario = null)
        {
            if (operacion == null) throw new ArgumentNullException("operacion");
            // No attachment parameter here; Destinatario is trimmed and kept even when empty.
            return EncolarYEnviar(new ChatSalidaEntrada { Tipo = ChatSalidaTipo.Operacion, Sala = sala, Destinatario = (destinatario ?? string.Empty).Trim(), Texto = texto ?? string.Empty, Operacion = operacion, Menciones = Limpios(menciones, true, 20), Prioridad = prioridad });
        }

        /// <summary>Encola un aviso corporativo con tipo y título estructurados.</summary>
        public ChatSalidaEntrada EncolarAviso(string sala, string titulo, string texto)
        {
            // Tipo is always "AVISO".
            return EncolarYEnviar(new ChatSalidaEntrada { Tipo = ChatSalidaTipo.Aviso, Sala = sala, AvisoTipo = "AVISO", AvisoTitulo = titulo ?? string.Empty, Texto = texto ?? string.Empty });
        }

        #region IChatSalidaTransporte

        /// <summary>Cifra el texto para el destinatario sobre su conversación directa, resolviéndola si hace
        /// falta. Devuelve null si no corresponde cifrar.</summary>
        async Task<ChatSalidaSobre> IChatSalidaTransporte.PrepararSobreAsync(ChatSalidaEntrada e, bool forzarRotacion)
        {
            // Null tells the queue to send the text unsealed, because E2EE is off or the text is
            // empty.
            if (!DebeCifrarDirecta(e.Texto)) return null;
            string convId = await ConvIdParaSalidaAsync(e.Destinatario).ConfigureAwait(false);
            string sobre = await _e2ee.SobreParaEnvioAsync(convId, e.Texto, e.ClientMsgId, forzarRotacion).ConfigureAwait(false);
            // Confirmed right after sealing, before the send itself.
            _e2ee.ConfirmarEnvio(e.ClientMsgId);
            int version;
            byte[] cuerpo;
            // Only the version is kept from the parse; the body bytes are not used.
            ChatE2eeEngine.TryParseSobre(sobre, out version, out cuerpo);
            return new ChatSalidaSobre { ConvId = convId, Sobre = sobre, Version = version };
        }

        /// <summary>Conversación directa conocida o, si no la hay, abierta sobre la conexión. Un destino que
        /// no se puede abrir rechaza la entrada.</summary>
        private async Task<string> ConvIdParaSalidaAsync(string usuario)
        {
            // Same cache-then-open logic as ConvIdDirectaAsync, but a blank reply throws
            // ChatSalidaRechazoException naming the destination.
            string clave = (usuario ?? string.Empty).Trim();
            lock (_directasLock) { string conocida; if (_directasPorUsuario.TryGetValue(clave, out conocida)) return conocida; }
            string convId = await OpenDirectAsync(clave).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(convId)) throw new ChatSalidaRechazoException("Destinatario no válido o inactivo: " + clave + ".");
            return convId;
        }

        /// <summary>Envía una entrada de la cola de salida por el método del hub que le corresponde.</summary>
        async Task<ChatAck> IChatSalidaTransporte.EnviarAsync(ChatSalidaEntrada e)
        {
            // One hub method per entry type. Direct, support and notice entries return from inside
            // the switch. Room operation notes and plain room messages fall through to the shared
            // cursor and seen step at the end.
            ChatAck ack;
            switch (e.Tipo)
            {
                case ChatSalidaTipo.Directa:
                    {
                        // A sealed envelope takes precedence over the text.
                        string cuerpoDirecta = e.Sobre ?? e.Texto ?? string.Empty;
                        // If encryption became required after the entry was prepared without an
                        // envelope, this throws e2ee_no_listo instead of sending plaintext.
                        if (e.Sobre == null && DebeCifrarDirecta(cuerpoDirecta))
                            throw new ChatE2eeException("e2ee_no_listo", "El cifrado se activó durante el envío; se reintentará cifrado.", null);
                        if (e.UsarV2)
                        {
                            ack = await _connection.InvokeAsync<ChatAck>("SendPrivateV2", new ChatMessageV2
                            {
                                Destinatario = e.Destinatario,
                                Mensaje = cuerpoDirecta,
                                ClientMsgId = e.ClientMsgId,
                                AttachmentIds = e.AttachmentIds ?? new List<string>(),
                                DeviceId = _deviceId,
                                Prioridad = e.Prioridad
                            }).ConfigureAwait(false);
                        }
                        else
                        {
                            ack = await _connection.InvokeAsync<ChatAck>("SendPrivateId", e.Destinatario, cuerpoDirecta, e.ClientMsgId).ConfigureAwait(false);
                        }
                    }
                    // The returned ConvId, when present, is cached for the destination.
                    if (ack != null) { MarcarVisto(ack.MensajeId); if (!string.IsNullOrWhiteSpace(ack.ConvId)) RecordarDirecta(e.Destinatario, ack.ConvId); }
                    return ack;
                case ChatSalidaTipo.Soporte:
                    // With a destination and v2, the message goes as a direct with the category
                    // label in front; otherwise it goes to the support channel. Example: category
                    // "error" and text "falla" give "[ERROR] falla".
                    if (e.UsarV2 && !string.IsNullOrWhiteSpace(e.Destinatario))
                    {
                        // Con destino concreto la categoría se antepone al texto.
                        ack = await _connection.InvokeAsync<ChatAck>("SendPrivateV2", new ChatMessageV2
                        {
                            Destinatario = e.Destinatario,
                            Mensaje = ("[" + EtiquetaCategoriaSoporte(e.Categoria) + "] " + (e.Texto ?? string.Empty)).Trim(),
                            ClientMsgId = e.ClientMsgId,
                            AttachmentIds = e.AttachmentIds ?? new List<string>(),
                            DeviceId = _deviceId,
                            Prioridad = e.Prioridad
                        }).ConfigureAwait(false);
                    }
                    else ack = await _connection.InvokeAsync<ChatAck>("SendSupportMessage", e.Categoria ?? "consulta", e.Texto ?? string.Empty, e.ClientMsgId).ConfigureAwait(false);
                    // The direct conversation is cached only when there was a destination.
                    if (ack != null) { MarcarVisto(ack.MensajeId); if (!string.IsNullOrWhiteSpace(e.Destinatario) && !string.IsNullOrWhiteSpace(ack.ConvId)) RecordarDirecta(e.Destinatario, ack.ConvId); }
                    return ack;
                case ChatSalidaTipo.Operacion:
                    // A missing operation becomes an empty one rather than a null reference.
                    ChatOperationInfo op = e.Operacion ?? new ChatOperationInfo();
                    if (e.EsDirectaLogica)
                    {
                        // Nota directa: va por la conversación directa del destinatario, ya conocida o abierta ahora.
                        string cuerpoDirecta = e.Sobre ?? e.Texto ?? string.Empty;
                        if (e.Sobre == null && DebeCifrarDirecta(cuerpoDirecta))
                            throw new ChatE2eeException("e2ee_no_listo", "El cifrado se activó durante el envío; se reintentará cifrado.", null);
                        // Uses the entry's ConvId when present; otherwise resolves the
                        // destination's conversation, which can throw a rejection.
                        string convDirecta = string.IsNullOrWhiteSpace(e.ConvId) ? await ConvIdParaSalidaAsync(e.Destinatario).ConfigureAwait(false) : e.ConvId;
                        ack = await _connection.InvokeAsync<ChatAck>("SendOperationMessage", new ChatOperationMessage
                        {
                            Sala = convDirecta,
                            Mensaje = cuerpoDirecta,
                            ClientMsgId = e.ClientMsgId,
                            Operacion = new ChatOperationReference { Tipo = op.Tipo, OrigenId = op.OrigenId, CodEmpresa = op.CodEmpresa },
                            AttachmentIds = e.AttachmentIds ?? new List<string>(),
                            DeviceId = _deviceId,
                            Menciones = e.Menciones ?? new List<string>(),
                            Prioridad = e.Prioridad
                        }).ConfigureAwait(false);
                        // Cached under the destination; no room cursor moves.
                        if (ack != null) { MarcarVisto(ack.MensajeId); RecordarDirecta(e.Destinatario, convDirecta); }
                        return ack;
                    }
                    ack = await _connection.InvokeAsync<ChatAck>("SendOperationMessage", new ChatOperationMessage
                    {
                        Sala = e.Sala,
                        Mensaje = e.Texto ?? string.Empty,
                        ClientMsgId = e.ClientMsgId,
                        Operacion = new ChatOperationReference { Tipo = op.Tipo, OrigenId = op.OrigenId, CodEmpresa = op.CodEmpresa },
                        AttachmentIds = e.AttachmentIds ?? new List<string>(),
                        DeviceId = _deviceId,
                        Menciones = e.Menciones ?? new List<string>(),
                        Prioridad = e.Prioridad
                    }).ConfigureAwait(false);
                    break;
                case ChatSalidaTipo.Aviso:
                    // Type defaults to "AVISO". The cursor key is the ack's ConvId or the room,
                    // and the early return keeps the shared step from running twice.
                    ack = await _connection.InvokeAsync<ChatAck>("SendTenantNotice", new ChatTenantNotice { Sala = e.Sala, Tipo = string.IsNullOrWhiteSpace(e.AvisoTipo) ? "AVISO" : e.AvisoTipo, Titulo = e.AvisoTitulo ?? string.Empty, Mensaje = e.Texto ?? string.Empty, ClientMsgId = e.ClientMsgId }).ConfigureAwait(false);
                    if (ack != null) { RegistrarSeq(ack.ConvId ?? e.Sala, ack.Seq); MarcarVisto(ack.MensajeId); }
                    return ack;
                default:
                    // Plain room messages: v2 when the entry asks for it, else the older
                    // positional method.
                    if (e.UsarV2)
                    {
                        ack = await _connection.InvokeAsync<ChatAck>("SendMessageV2", new ChatMessageV2
                        {
                            Sala = e.Sala,
                            Mensaje = e.Texto ?? string.Empty,
                            ClientMsgId = e.ClientMsgId,
                            AttachmentIds = e.AttachmentIds ?? new List<string>(),
                            Menciones = e.Menciones ?? new List<string>(),
                            DeviceId = _deviceId,
                            Prioridad = e.Prioridad
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        ack = await _connection.InvokeAsync<ChatAck>("SendMessageId", e.Sala, e.Texto ?? string.Empty, e.ClientMsgId).ConfigureAwait(false);
                    }
                    break;
            }
            // Reached only by room operation notes and plain room messages.
            if (ack != null) { RegistrarSeq(e.Sala, ack.Seq); MarcarVisto(ack.MensajeId); }
            return ack;
        }

        /// <summary>Abre el sobre propio ya sellado de la entrada, si lo tiene.</summary>
        Task<string> IChatSalidaTransporte.AbrirSobrePropioAsync(ChatSalidaEntrada e)
        {
            // Null when the entry has no envelope; otherwise the coordinator opens the entry's own
            // sealed text.
            return e != null && e.Sobre != null ? _e2ee.AbrirSobrePropioAsync(e.ConvId, e.ClientMsgId, e.Sobre) : Task.FromResult<string>(null);
        }

        /// <summary>Confronta la entrada con el estado del servidor. En directos se localiza por la clave de
        /// cliente en los últimos 50 mensajes de la conversación; en salas se resincroniza la sala.</summary>
        async Task<ChatMessagePayload> IChatSalidaTransporte.SincronizarAsync(ChatSalidaEntrada e)
        {
            if (e.EsDirectaLogica)
            {
                // For direct entries, searches the latest 50 messages for the entry's clientMsgId;
                // the last match wins, and null means not found.
                var hist = await LoadPrivateHistoryPageAsync(e.Destinatario, 0, 50).ConfigureAwait(false);
                return hist.LastOrDefault(m => m != null && string.Equals(m.ClientMsgId, e.ClientMsgId, StringComparison.Ordinal));
            }
            // A support entry without a destination cannot be located and returns null.
            if (e.Tipo == ChatSalidaTipo.Soporte)
            {
                // Con destino concreto el resultado es un directo y se localiza igual que una directa.
                if (string.IsNullOrWhiteSpace(e.Destinatario)) return null;
                var hist = await LoadPrivateHistoryPageAsync(e.Destinatario, 0, 50).ConfigureAwait(false);
                return hist.LastOrDefault(m => m != null && string.Equals(m.ClientMsgId, e.ClientMsgId, StringComparison.Ordinal));
            }
            // Rooms are resynced, which dispatches any recovered copy through the normal path, and
            // null is returned; sync errors propagate.
            await SincronizarSalaAsync(e.Sala).ConfigureAwait(false);
            return null;
        }

        #endregion

        #region IChatIndiceFuente

        /// <summary>Conversaciones directas activas del usuario, según las salas que informa el hub.</summary>
        async Task<List<ChatIndiceDirecta>> IChatIndiceFuente.ListarDirectasAsync()
        {
            var salas = await ListMyRoomsAsync().ConfigureAwait(false);
            var directas = new List<ChatIndiceDirecta>();
            foreach (var s in salas)
            {
                // Skips null, archived, id-less and non-direct rooms; each direct room's display
                // name is cached as its user name.
                if (s == null || s.Archivada || string.IsNullOrWhiteSpace(s.RoomId)) continue;
                if (!string.Equals(s.Tipo, "Direct", StringComparison.OrdinalIgnoreCase)) continue;
                RecordarDirecta(s.DisplayName, s.RoomId);
                directas.Add(new ChatIndiceDirecta { ConvId = s.RoomId, Titulo = s.DisplayName });
            }
            return directas;
        }

        /// <summary>Último seq de una conversación. Un fallo responde -1 («sin dato»), nunca 0.</summary>
        async Task<long> IChatIndiceFuente.UltimoSeqAsync(string convId)
        {
            // -1 on a null reply or an error, so an index can tell unknown from a real 0.
            try { var u = await _connection.InvokeAsync<ChatUnread>("GetUnread", convId).ConfigureAwait(false); return u == null ? -1 : u.SeqUltimo; }
            catch (Exception) { return -1; }
        }

        /// <summary>Página ascendente del servidor desde <paramref name="afterSeq"/>. Los mensajes sin
        /// <c>ConvId</c> reciben el de la conversación consultada.</summary>
        async Task<List<ChatMessagePayload>> IChatIndiceFuente.PaginaAsync(string convId, long afterSeq, int limit)
        {
            var mensajes = await _connection.InvokeAsync<List<ChatMessagePayload>>("SyncSince", convId, afterSeq, limit).ConfigureAwait(false) ?? new List<ChatMessagePayload>();
            // ConvId is filled in where missing, so a page's messages all carry the consulted
            // conversation. The conversation is registered with the coordinator before decryption.
            foreach (var m in mensajes) if (m != null && string.IsNullOrWhiteSpace(m.ConvId)) m.ConvId = convId;
            _e2ee.RegistrarDirecta(convId);
            return await DescifrarHistorialAsync(mensajes).ConfigureAwait(false);
        }

        /// <summary>Descifra una lista mediante el coordinador de cifrado.</summary>
        Task IChatIndiceFuente.DescifrarAsync(List<ChatMessagePayload> lista)
        {
            return _e2ee.DescifrarListaAsync(lista);
        }

        /// <summary>Días de retención de la conversación según su política; null si no hay política activa
        /// o la consulta falla.</summary>
        async Task<int?> IChatIndiceFuente.DiasRetencionAsync(string convId)
        {
            // Null when the policy is missing, inactive or has non-positive days, or when the call
            // fails. Example: active with 30 days gives 30; active with 0 gives null.
            try { var p = await GetRetentionPolicyAsync(convId).ConfigureAwait(false); return p == null || !p.Activa || p.DiasRetencion <= 0 ? null : p.DiasRetencion; }
            catch (Exception) { return null; }
        }

        #endregion

        #region IChatBusquedaServidor

        /// <summary>Salas en las que se puede buscar: las del usuario.</summary>
        Task<List<ChatRoomInfo>> IChatBusquedaServidor.SalasBuscablesAsync()
        {
            return ListMyRoomsAsync();
        }

        /// <summary>Busca en el servidor con <c>SearchMessagesV2</c> y, si el servidor no lo conoce, con
        /// <c>SearchMessages</c>; los resultados se descifran antes de devolverse.</summary>
        async Task<ChatSearchResultado> IChatBusquedaServidor.BuscarEnServidorAsync(string sala, ChatBusquedaFiltro f)
        {
            // Text and user are trimmed, with blank becoming null; dates are converted to UTC,
            // where ToUniversalTime treats an Unspecified kind as local. limite is clamped to
            // 1..100, so 0 gives 1 and 250 gives 100.
            object request = new
            {
                sala = sala,
                texto = string.IsNullOrWhiteSpace(f.Texto) ? null : f.Texto.Trim(),
                usuario = string.IsNullOrWhiteSpace(f.Usuario) ? null : f.Usuario.Trim(),
                desdeUtc = f.DesdeUtc.HasValue ? (DateTime?)f.DesdeUtc.Value.ToUniversalTime() : null,
                hastaUtc = f.HastaUtc.HasValue ? (DateTime?)f.HastaUtc.Value.ToUniversalTime() : null,
                limite = Math.Max(1, Math.Min(100, f.Limite))
            };
            ChatSearchResultado r;
            // Falls back when the hub error message contains "does not exist", sending the same
            // request object to the older method.
            try { r = await _connection.InvokeAsync<ChatSearchResultado>("SearchMessagesV2", request).ConfigureAwait(false); }
            catch (HubException ex) when ((ex.Message ?? string.Empty).IndexOf("does not exist", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Servidor anterior sin SearchMessagesV2.
                List<ChatMessagePayload> hist = await _connection.InvokeAsync<List<ChatMessagePayload>>("SearchMessages", request).ConfigureAwait(false);
                r = new ChatSearchResultado { Resultados = hist ?? new List<ChatMessagePayload>() };
            }
            r = r ?? new ChatSearchResultado();
            // Results are decrypted in place, and a null list becomes empty.
            r.Resultados = await DescifrarHistorialAsync(r.Resultados ?? new List<ChatMessagePayload>()).ConfigureAwait(false);
            return r;
        }

        #endregion

        /// <summary>Índice local cifrado de las directas. <c>null</c> sin E2EE.</summary>
        public ChatIndiceDirectas IndiceDirectas
        {
            // A handle for the current scope on every read; null whenever E2EE is off.
            get { return E2eeHabilitado ? ChatIndiceDirectas.DeAmbito(Ambito) : null; }
        }

        /// <summary>Actualiza el índice local de las directas. Sin E2EE no hay corpus que indexar.</summary>
        public Task<ChatIndiceProgreso> IndexarDirectasAsync(IProgress<ChatIndiceProgreso> progreso = null, CancellationToken ct = default(CancellationToken))
        {
            ChatIndiceDirectas indice = IndiceDirectas;
            // Without an index the update reports itself finished at once.
            return indice == null ? Task.FromResult(new ChatIndiceProgreso { Terminado = true }) : indice.ActualizarAsync(this, progreso, ct);
        }

        /// <summary>Busca en el historial con el índice local de directas vigente.</summary>
        public Task<ChatBusquedaRespuesta> BuscarAsync(ChatBusquedaFiltro filtro, CancellationToken ct = default(CancellationToken))
        {
            // The index may be null when E2EE is off; the searcher receives it as is.
            return new ChatBuscador(this, IndiceDirectas).BuscarAsync(filtro, ct);
        }

        /// <summary>Refleja una edición ya legible en el índice local existente.</summary>
        private void IndexarEdicion(ChatEditedUpdate update)
        {
            // Only an existing index is touched and none is created; failures are logged.
            if (update == null) return;
            ChatIndiceDirectas indice = ChatIndiceDirectas.Existente(Ambito);
            if (indice == null) return;
            try { indice.AplicarEdicion(update.ConvId, update.MessageId, update.Mensaje, update.EstadoE2ee); }
            catch (Exception ex) { Log("Chat: no se pudo reflejar una edicion en el indice local.", ex); }
        }

        private void IndexarBorrado(ChatDeletedUpdate update)
        {
            if (update == null) return;
            ChatIndiceDirectas indice = ChatIndiceDirectas.Existente(Ambito);
            if (indice == null) return;
            try { indice.AplicarBorrado(update.ConvId, update.MessageId); }
            catch (Exception ex) { Log("Chat: no se pudo reflejar un borrado en el indice local.", ex); }
        }

        #endregion

        #region ---------------- gestión avanzada de tareas (cierre v1) ----------------

        /// <summary>Tarea dirigida a este usuario, recibida por su carril personal del hub.</summary>
        public event Action<ChatTaskForMePayload> TareaParaMi;

        private void RegistrarEventosTareas()
        {
            // Aditivo: sin suscriptor no cambia nada.
            _connection.On<ChatTaskForMePayload>("ChatTaskForMe", value =>
            {
                var handler = TareaParaMi;
                // Null payloads are dropped.
                if (handler != null && value != null) handler(value);
            });
        }

        /// <summary>Transición de tarea servidor-autoritativa (aceptar/completar/cancelar/reasignar):
        /// el resultado llega por el evento <c>ChatTaskChanged</c> ya registrado.</summary>
        public Task<ChatTaskInfo> TransitionTaskAsync(string sala, string tareaId, string accion, string comentario = null)
        {
            return _connection.InvokeAsync<ChatTaskInfo>("TransitionChatTask", new
            {
                clientMsgId = Guid.NewGuid().ToString("D"),
                tareaId = tareaId,
                sala = sala,
                accion = accion,
                comentario = comentario
            });
        }

        /// <summary>Bandeja dirigida del usuario autenticado: Mis tareas (asignadas) + Disponibles
        /// (sin asignar). En un servidor anterior sin esta acción se degrada a lista vacía.</summary>
        public async Task<List<ChatTaskInfo>> ListMyTasksAsync(bool incluirSinAsignar = true, bool incluirTerminadasHoy = false)
        {
            // Only the markers in EsMetodoInexistente turn into an empty list; other hub errors
            // propagate.
            try
            {
                return await _connection.InvokeAsync<List<ChatTaskInfo>>("ListMyChatTasks", new
                {
                    incluirSinAsignar = incluirSinAsignar,
                    incluirTerminadasHoy = incluirTerminadasHoy
                }).ConfigureAwait(false) ?? new List<ChatTaskInfo>();
            }
            catch (HubException ex) when (EsMetodoInexistente(ex))
            {
                return new List<ChatTaskInfo>(); // servidor anterior: sin acción dirigida
            }
        }

        /// <summary>Detalle de una tarea con su timeline persistido server-side.</summary>
        public Task<ChatTaskDetail> GetTaskAsync(string tareaId, string sala = null)
        {
            return _connection.InvokeAsync<ChatTaskDetail>("GetChatTask", tareaId, sala);
        }

        /// <summary>Edita título/descripción/prioridad/vence de una tarea abierta.</summary>
        public Task<ChatTaskInfo> EditTaskAsync(string sala, string tareaId, string titulo, string descripcion, int prioridad, DateTime? fechaVencimientoUtc)
        {
            return _connection.InvokeAsync<ChatTaskInfo>("EditChatTask", new
            {
                clientMsgId = Guid.NewGuid().ToString("D"),
                tareaId = tareaId,
                sala = sala,
                titulo = titulo,
                descripcion = descripcion,
                prioridad = prioridad,
                fechaVencimientoUtc = fechaVencimientoUtc
            });
        }

        /// <summary>Asigna, reasigna o DESASIGNA una tarea (<c>asignadoA</c> null) sin cerrarla.</summary>
        public Task<ChatTaskInfo> AssignTaskAsync(string sala, string tareaId, string asignadoA)
        {
            return _connection.InvokeAsync<ChatTaskInfo>("AssignChatTask", new
            {
                clientMsgId = Guid.NewGuid().ToString("D"),
                tareaId = tareaId,
                sala = sala,
                asignadoA = asignadoA
            });
        }

        /// <summary>Crea una tarea completa: título, descripción, prioridad, asignado (null = sin
        /// asignar) y vencimiento opcional. <paramref name="tareaOrigenId"/> referencia una tarea de
        /// origen y se envía tal cual.</summary>
        public Task<ChatTaskInfo> CreateTaskFullAsync(string sala, string titulo, string descripcion, int prioridad, string asignadoA, DateTime? fechaVencimientoUtc, string messageId = null, string tareaOrigenId = null)
        {
            return _connection.InvokeAsync<ChatTaskInfo>("CreateChatTask", new
            {
                clientMsgId = Guid.NewGuid().ToString("D"),
                sala = sala,
                messageId = messageId,
                titulo = titulo,
                descripcion = descripcion,
                prioridad = prioridad,
                asignadoA = asignadoA,
                fechaVencimientoUtc = fechaVencimientoUtc,
                tareaOrigenId = tareaOrigenId
            });
        }

        /// <summary>
        /// Case-insensitive substring match on three markers: an unknown method, task lifecycle
        /// unavailable, and governance disabled.
        /// </summary>
        private static bool EsMetodoInexistente(HubException ex)
        {
            return ex != null && ex.Message != null && (
                ex.Message.IndexOf("Method does not exist", StringComparison.OrdinalIgnoreCase) >= 0 ||
                ex.Message.IndexOf("tareas_ciclo_no_disponible", StringComparison.OrdinalIgnoreCase) >= 0 ||
                // Carril de gobierno deshabilitado en el servidor: se degrada igual que ante «Method does not exist».
                ex.Message.IndexOf("gobierno_deshabilitado", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>Mensaje legible de CUALQUIER rechazo del servidor.</summary>
        public static string MensajeTarea(Exception ex)
        {
            // Prefers an inner HubException's message. Example: "... HubException:
            // [chat:tarea_regla] Ya cerrada" returns "Ya cerrada". Without the rule marker, the
            // text after "HubException:" is used, and empty text falls back to the generic
            // message.
            string msg = (ex == null ? string.Empty : ((ex.InnerException as HubException) ?? ex).Message) ?? string.Empty;
            int idx = msg.IndexOf("[chat:tarea_regla]", StringComparison.Ordinal);
            if (idx >= 0) return msg.Substring(idx + "[chat:tarea_regla]".Length).Trim();
            idx = msg.IndexOf("HubException:", StringComparison.Ordinal);
            if (idx >= 0) msg = msg.Substring(idx + "HubException:".Length).Trim();
            return string.IsNullOrWhiteSpace(msg) ? "No se pudo completar la acción." : msg;
        }

        /// <summary>
        /// Acceso a sala revocado o restaurado por el servidor. Una sala revocada sale del conjunto de
        /// salas a las que se vuelve a unir tras reconectar.
        /// </summary>
        public event Action<ChatRoomAccessChange> AccesoSalaRevocado;
        public event Action<ChatRoomAccessChange> AccesoSalaRestaurado;

        internal void RegistrarEventosAcceso()
        {
            // Each call to On adds another handler, so a second registration would raise each
            // event twice; the flag makes repeated calls no-ops.
            if (_eventosAccesoRegistrados) return;
            _eventosAccesoRegistrados = true;
            _connection.On<ChatRoomAccessChange>("RoomAccessRevoked", value =>
            {
                // The revoked room leaves the rejoin set before subscribers run.
                string salaEfectiva = value == null ? null : value.SalaEfectiva;
                if (!string.IsNullOrWhiteSpace(salaEfectiva))
                {
                    lock (_salasLock) _salas.Remove(salaEfectiva);
                }
                var handler = AccesoSalaRevocado;
                if (handler != null) handler(value);
            });
            _connection.On<ChatRoomAccessChange>("RoomAccessRestored", value =>
            {
                // Restored rooms are not added back to the rejoin set; a join is still needed.
                var handler = AccesoSalaRestaurado;
                if (handler != null) handler(value);
            });
        }

        /// <summary>
        /// Capacidades del chat informadas por el servidor. Si el hub no conoce el método, el estado de
        /// gobierno se lee del carril de gobierno y, si también falla, el motivo queda «desconocido».
        /// </summary>
        public async Task<ChatCapabilities> GetChatCapabilitiesAsync()
        {
            try
            {
                // A null reply becomes default capabilities.
                return await _connection.InvokeAsync<ChatCapabilities>("GetChatCapabilities").ConfigureAwait(false)
                       ?? new ChatCapabilities();
            }
            catch (Exception ex) when (ChatErroresLegibles.EsMetodoInexistente(ex))
            {
                // Fallback for hubs without the method. The reason stays "desconocido" if the
                // governance query also fails; otherwise it becomes "ok" or "apagado" from
                // Enabled, and the edit window is copied (0 when the reply is null).
                ChatCapabilities caps = new ChatCapabilities { GobiernoMotivo = "desconocido" };
                try
                {
                    ChatGovernanceCapabilities gobierno = await _connection
                        .InvokeAsync<ChatGovernanceCapabilities>("GetGovernanceCapabilities")
                        .ConfigureAwait(false);
                    caps.Gobierno = gobierno != null && gobierno.Enabled;
                    caps.AuthorEditMinutes = gobierno == null ? 0 : gobierno.AuthorEditMinutes;
                    caps.GobiernoMotivo = caps.Gobierno ? "ok" : "apagado";
                }
                catch (Exception) { }
                return caps;
            }
        }

        #endregion
    }
}
