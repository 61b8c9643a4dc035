using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>
    /// Coordinador del cifrado de extremo a extremo (E2EE) de las conversaciones directas en el cliente.
    ///
    /// Orquesta la llave de dispositivo, la generación/envoltura/desenvoltura de claves de conversación, el
    /// cifrado del envío, el descifrado de la recepción y la cola de mensajes pendientes de clave. El formulario
    /// se limita a reenviar los eventos del hub y a pintar/publicar el texto que produce este coordinador.
    /// </summary>
    public sealed class ChatE2eeCoordinador
    {
        private readonly IChatE2eeHub _hub;
        private readonly IChatDeviceKeyStore _almacen;
        private readonly Action<string, Exception> _log;
        private readonly ChatE2eeLlavero _llavero;

        /// <summary>Configuración del cifrado entregada por el servidor al abrir la conexión.</summary>
        private volatile ChatE2eeConfig _config;

        /// <summary>Identidad publicada de este equipo (o null si no hay sesión o falló la obtención).</summary>
        private volatile ChatE2eeDispositivo _dispositivo;

        /// <summary>True cuando <see cref="PublicarAsync"/> confirmó la clave pública de este equipo.</summary>
        private volatile bool _publicado;

        /// <summary>
        /// Último error de preparación del cifrado (almacén ausente, remitente ausente, clave no cargada o
        /// publicación rechazada). El formulario lo pinta junto al estado E2EE.
        /// </summary>
        private volatile string _error;

        /// <summary>Tope duro del mapa de metadatos de mensajes entrantes (procesos muy largos).</summary>
        private const int MaxMeta = 8000;

        /// <summary>Tope duro de sobres en vuelo: al alcanzarlo se vacía el mapa antes de guardar el nuevo.</summary>
        private const int MaxSobresEnVuelo = 500;

        private readonly object _sync = new object();

        /// <summary>Mensajes cifrados por conversación que todavía esperan su clave.</summary>
        private readonly Dictionary<string, List<ChatMessagePayload>> _pendientes
            = new Dictionary<string, List<ChatMessagePayload>>(StringComparer.Ordinal);

        /// <summary>
        /// Sobres en vuelo, indexados por <c>ClientMsgId</c>: permiten que un reintento del envío reenvíe el
        /// MISMO sobre —mismo texto y misma conversación— en vez de uno nuevo.
        /// </summary>
        private readonly Dictionary<string, SobreEnVuelo> _sobres
            = new Dictionary<string, SobreEnVuelo>(StringComparer.Ordinal);

        /// <summary>
        /// Metadatos mínimos de los mensajes recibidos, indexados por <c>MensajeId</c>, para poder cifrar una
        /// edición sin recalcular el <c>ClientMsgId</c> (que ya es parte de su AAD).
        /// </summary>
        private readonly Dictionary<string, MetaMensaje> _meta
            = new Dictionary<string, MetaMensaje>(StringComparer.Ordinal);

        /// <summary>Orden FIFO para acotar <see cref="_meta"/>.</summary>
        private readonly Queue<string> _metaOrden = new Queue<string>();

        /// <summary>Conversaciones confirmadas como directas en esta sesión.</summary>
        private readonly HashSet<string> _directas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Momento de la última solicitud de clave por conversación, para espaciar las peticiones.</summary>
        private readonly Dictionary<string, DateTime> _ultimaSolicitud
            = new Dictionary<string, DateTime>(StringComparer.Ordinal);

        /// <summary>Pausa mínima entre solicitudes de clave de la misma conversación.</summary>
        private static readonly TimeSpan PausaSolicitud = TimeSpan.FromSeconds(20);

        /// <summary>Sobre enviado mientras su ack siga pendiente.</summary>
        private sealed class SobreEnVuelo
        {
            public string ConvId;
            public string Texto;
            public string Sobre;
        }

        /// <summary>Datos mínimos de un mensaje recibido para cifrar su edición.</summary>
        private sealed class MetaMensaje
        {
            public string ConvId;
            public string RemitenteId;
            public string ClientMsgId;
        }

        /// <summary>
        /// Dispositivo destino al que se le envolverá la llave de conversación. La custodia viaja como un destino
        /// más del conjunto, marcada con <see cref="EsCustodia"/>.
        /// </summary>
        private sealed class Destino
        {
            public string UserId;
            public string DeviceId;
            public byte[] Spki;
            public bool EsCustodia;

            public string Clave { get { return UserId + "|" + DeviceId; } }
        }

        /// <summary>
        /// Crea el coordinador. Sólo necesita el hub y el almacén de la llave del dispositivo; todo el resto
        /// (config del servidor, identidad, ids de conversación) sale de la propia conexión.
        /// </summary>
        /// <param name="hub">Hub E2EE del cliente.</param>
        /// <param name="almacen">Almacén de la llave privada del dispositivo en este equipo.</param>
        /// <param name="log">Diagnóstico opcional; nunca recibe datos sensibles. Puede ser null.</param>
        /// <param name="llavero">Llavero compartido. Null usa el de proceso.</param>
        public ChatE2eeCoordinador(IChatE2eeHub hub, IChatDeviceKeyStore almacen, Action<string, Exception> log = null,
            ChatE2eeLlavero llavero = null)
        {
            _llavero = llavero ?? ChatE2eeLlavero.Proceso;
            _hub = hub ?? throw new ArgumentNullException("hub");
            _almacen = almacen;
            _log = log ?? new Action<string, Exception>(delegate { });
        }

        /// <summary>
        /// Se dispara cuando CAMBIA el estado del cifrado (listo, error o identidad olvidada) para que el
        /// formulario repinte el texto de estado.
        /// </summary>
        public event Action EstadoCambiado;

        /// <summary>Configuración entregada por el servidor al abrir la conexión (o null si no se obtuvo).</summary>
        public ChatE2eeConfig Config { get { return _config; } }

        /// <summary>True si el servidor tiene el cifrado activo. False si no se obtuvo o salió desactivado.</summary>
        public bool Habilitado { get { var c = _config; return c != null && c.Habilitado; } }

        /// <summary>
        /// True cuando el cifrado está listo para cifrar/descifrar: hay configuración con E2EE activo, identidad
        /// del dispositivo cargada y su clave pública confirmada por el servidor.
        /// </summary>
        public bool Listo { get { return Habilitado && _dispositivo != null && _publicado; } }

        /// <summary>Último error de preparación del cifrado para mostrarlo en la franja de estado; null si todo va bien.</summary>
        public string Error { get { return _error; } }

        /// <summary>Identidad del dispositivo actual (o null si no hay sesión o no se obtuvo la config).</summary>
        public ChatE2eeDispositivo Dispositivo { get { return _dispositivo; } }

        /// <summary>El <c>DeviceId</c> exacto de este equipo, o null si no hay identidad cargada.</summary>
        public string DeviceId { get { return _dispositivo?.DeviceId; } }

        /// <summary>Remitente del cifrado informado por el servidor, o null si no hay configuración.</summary>
        private string RemitenteId { get { return _config?.RemitenteId; } }

        /// <summary>Dispara <see cref="EstadoCambiado"/> de forma segura.</summary>
        private void Notificar()
        {
            Action cambio = EstadoCambiado;
            if (cambio != null)
                try { cambio(); }
                catch (Exception ex) { _log("E2EE: error en EstadoCambiado.", ex); }
        }

        /// <summary>
        /// Carga la configuración del cifrado y, si el servidor lo activa, la identidad del dispositivo
        /// (creándola si es preciso). Devuelve el <c>DeviceId</c> exacto que debe usarse al abrir la conexión
        /// del hub, o el propio <paramref name="deviceIdBase"/> cuando el cifrado no aplica o no pudo
        /// prepararse: E2EE deshabilitado o inalcanzable NO debe impedir el chat.
        /// </summary>
        /// <param name="deviceIdBase">deviceId de este equipo tal cual entrega el login del servidor.</param>
        public async Task<string> PrepararAsync(string deviceIdBase)
        {
            _publicado = false;
            _error = null;

            // Configuración del servidor. Si no se obtiene, E2EE queda deshabilitado y el chat sigue abriéndose
            // con el deviceId base.
            try { _config = await _hub.GetE2eeConfigAsync().ConfigureAwait(false); }
            catch (Exception ex) { _config = null;
                _log("E2EE: GetE2eeConfig no disponible; directas sin cifrado de extremo a extremo.", ex); }

            if (!Habilitado) { Notificar(); return deviceIdBase; }

            if (_almacen == null)
            {
                _error = "Este equipo no tiene almacén de claves configurado.";
                Notificar(); return deviceIdBase;
            }
            // Sin el remitente de la sesión no se puede cifrar ni descifrar: se trata como error de preparación
            // y el chat abre con el deviceId base; el envío directo se bloqueará en ExigirListo().
            if (string.IsNullOrWhiteSpace(RemitenteId))
            {
                _error = "El servidor no informó el remitente del cifrado.";
                Notificar(); return deviceIdBase;
            }

            try
            {
                var previo = _dispositivo;
                var dispositivo = await _llavero.CargarOCrearAsync(RemitenteId, _almacen).ConfigureAwait(false);
                _dispositivo = dispositivo;
                // Cambió el remitente: el estado guardado era de OTRA cuenta. Se descarta entero para que ninguna
                // conversación reutilice el estado de la sesión anterior.
                if (previo != null
                    && !string.Equals(previo.RemitenteId, _dispositivo.RemitenteId, StringComparison.Ordinal))
                {
                    ReiniciarEstadoConversaciones();
                }
            }
            catch (Exception ex)
            {
                _dispositivo = null;
                _error = "No se pudo cargar la clave de este equipo: " + ex.Message;
                _log("E2EE: no se pudo cargar/crear el par del dispositivo.", ex);
                Notificar(); return deviceIdBase;
            }

            return _dispositivo.DeviceId;
        }

        /// <summary>
        /// Publica la clave pública de este equipo en el servidor para que los pares puedan envolverle su
        /// llave. Devuelve el DeviceId activo, o el actual si el cifrado no está listo o la publicación falló.
        /// </summary>
        public async Task<string> PublicarAsync()
        {
            if (!Habilitado || _dispositivo == null) return DeviceId;

            int intento = 0;
            while (intento < 2)
            {
                var dispositivo = _dispositivo;
                try
                {
                    var pub = await _hub.PublishDeviceKeyAsync(new ChatDeviceKeyPublishRequest
                    {
                        IdempotencyKey = Guid.NewGuid().ToString("D"),
                        DeviceId = dispositivo.DeviceId,
                        PublicKeySpki = dispositivo.SpkiBase64,
                        Alg = ChatE2eeEngine.Alg
                    }).ConfigureAwait(false);
                    if (pub != null && !string.IsNullOrEmpty(pub.Huella)
                        && !string.Equals(pub.Huella, dispositivo.Huella, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ChatE2eeException("huella_distinta",
                            "El servidor devolvió otra huella para este equipo.", null);
                    }
                    _publicado = true;
                    _error = null;
                    Notificar();
                    return dispositivo.DeviceId;
                }
                catch (Exception ex)
                {
                    var codigo = ChatE2eeException.CodigoDe(ex);
                    if (intento == 0 && (codigo == "clave_distinta" || codigo == "dispositivo_ajeno"))
                    {
                        _log("E2EE: " + codigo + " para el deviceId local; se genera uno nuevo.", null);
                        var viejo = dispositivo.DeviceId;
                        // El nuevo se registra antes de dar de baja al viejo.
                        var nuevo = await _llavero.RegenerarAsync(RemitenteId, _almacen, viejo).ConfigureAwait(false);
                        _dispositivo = nuevo;
                        try { await _hub.RegisterDeviceAsync(_dispositivo.DeviceId).ConfigureAwait(false); }
                        catch (Exception reg) { _log("E2EE: RegisterDevice del deviceId nuevo fallo.", reg); }
                        try { await _hub.UnregisterDeviceAsync(viejo).ConfigureAwait(false); }
                        catch (Exception un) { _log("E2EE: UnregisterDevice del deviceId viejo fallo.", un); }
                        intento++;
                        continue; // reintento único con el deviceId nuevo.
                    }
                    _publicado = false;
                    _error = "No se pudo publicar la clave de este equipo" +
                             (codigo == null ? "" : " (" + codigo + ")") + ".";
                    _log("E2EE: PublishDeviceKey fallo.", ex);
                    Notificar();
                    return DeviceId;
                }
            }
            return DeviceId;
        }

        /// <summary>
        /// Vacía el estado de las conversaciones (pendientes, sobres, metadatos, directas y solicitudes) sin tocar
        /// las llaves ni disparar eventos.
        /// </summary>
        private void ReiniciarEstadoConversaciones()
        {
            lock (_sync)
            {
                _pendientes.Clear();
                _sobres.Clear();
                _meta.Clear();
                _metaOrden.Clear();
                _directas.Clear();
                _ultimaSolicitud.Clear();
            }
        }

        /// <summary>Olvida la identidad en memoria y el estado de las conversaciones tras cerrar sesión.</summary>
        public void OlvidarIdentidad()
        {
            _config = null;
            _dispositivo = null;
            _publicado = false;
            _error = null;
            ReiniciarEstadoConversaciones();
            Notificar();
        }

        /// <summary>Marca una conversación como directa en esta sesión.</summary>
        public void RegistrarDirecta(string convId)
        {
            if (string.IsNullOrWhiteSpace(convId)) return;
            lock (_sync) { _directas.Add(convId); }
        }

        /// <summary>True si la conversación se ha confirmado directa en esta sesión.</summary>
        public bool EsDirectaConocida(string convId)
        {
            if (string.IsNullOrWhiteSpace(convId)) return false;
            lock (_sync) { return _directas.Contains(convId); }
        }

        /// <summary>True si el mensaje pertenece a la sala <c>privado</c>.</summary>
        public static bool EsPrivado(ChatMessagePayload p)
        {
            return p != null && string.Equals(p.Sala, "privado", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Guarda los metadatos de un mensaje directo (para editarlo después cifrando con el mismo id) y marca la
        /// conversación como directa.
        /// </summary>
        private void RegistrarMeta(ChatMessagePayload p)
        {
            if (p == null) return;
            bool directo = EsPrivado(p) || p.Cifrado;
            if (directo) RegistrarDirecta(p.ConvId);
            if (!directo || string.IsNullOrEmpty(p.MensajeId)
                || string.IsNullOrEmpty(p.ClientMsgId) || string.IsNullOrEmpty(p.RemitenteId)) return;
            lock (_sync)
            {
                if (!_meta.ContainsKey(p.MensajeId)) _metaOrden.Enqueue(p.MensajeId);
                _meta[p.MensajeId] = new MetaMensaje
                    { ConvId = p.ConvId, RemitenteId = p.RemitenteId, ClientMsgId = p.ClientMsgId };
                while (_metaOrden.Count > MaxMeta) _meta.Remove(_metaOrden.Dequeue());
            }
        }

        /// <summary>
        /// True si el mensaje trae un sobre y debe descifrarse antes de pintarse: el flag <c>cifrado</c> del
        /// payload o su sala <c>privado</c>, con un texto que parece sobre y sin estar borrado.
        /// </summary>
        public static bool RequiereDescifrado(ChatMessagePayload p)
        {
            if (p == null || p.Borrado) return false;
            string sobre = p.SobreOriginal ?? p.Mensaje;
            return (p.Cifrado || EsPrivado(p)) && ChatE2eeEngine.PareceSobre(sobre);
        }

        /// <summary>
        /// True si el mensaje debe pasar por la cola E2EE: trae sobre, o el cifrado está activo y el mensaje es
        /// de una conversación directa (sala privada o directa ya conocida).
        /// </summary>
        public bool DebePasarPorCola(ChatMessagePayload p)
        {
            return p != null && (RequiereDescifrado(p) || Habilitado && (EsPrivado(p) || EsDirectaConocida(p.ConvId)));
        }

        /// <summary>
        /// Descifra un mensaje recibido antes de pintarlo. Si la clave de la conversación no está todavía, se
        /// carga del servidor y, si sigue faltando, el mensaje queda en la cola como “Esperando clave…” y se
        /// solicita la clave a los demás participantes.
        /// </summary>
        public async Task DescifrarAsync(ChatMessagePayload p)
        {
            if (p == null) return;
            RegistrarMeta(p);
            if (!RequiereDescifrado(p)) { MarcarSinSobre(p); return; }
            if (p.SobreOriginal == null) p.SobreOriginal = p.Mensaje;
            string sobre = p.SobreOriginal;
            int version;
            byte[] sobreBytes;
            bool sobreValido = ChatE2eeEngine.TryParseSobre(sobre, out version, out sobreBytes);
            if (!sobreValido || (p.ClaveVersion.HasValue && p.ClaveVersion.Value != version)
                || string.IsNullOrWhiteSpace(p.ConvId))
            {
                Fallo(p);
                return;
            }

            // Con el cifrado activo pero aún sin preparar se espera; sin cifrado activo no hay forma de abrirlo.
            if (!Listo)
            {
                if (Habilitado) Esperar(p);
                else Fallo(p);
                return;
            }

            byte[] rk = _llavero.Rk(RemitenteId, p.ConvId, version);
            if (rk == null)
            {
                await CargarClavesAsync(p.ConvId).ConfigureAwait(false);
                rk = _llavero.Rk(RemitenteId, p.ConvId, version);
            }
            if (rk == null)
            {
                Esperar(p);
                await SolicitarClaveAsync(p.ConvId).ConfigureAwait(false);
                rk = _llavero.Rk(RemitenteId, p.ConvId, version);
                if (rk == null) return;
            }
            try
            {
                p.Mensaje = ChatE2eeEngine.DescifrarCuerpo(rk, p.ConvId, version, p.RemitenteId, p.ClientMsgId, sobre);
                p.EstadoE2ee = ChatEstadoE2ee.Descifrado;
                QuitarPendiente(p);
            }
            catch (ChatE2eeException)
            {
                // Clave errónea o paquete adulterado.
                Fallo(p);
            }
        }

        /// <summary>Descifra en bloque mensajes que llegaron como historial.</summary>
        public async Task DescifrarListaAsync(IEnumerable<ChatMessagePayload> lista)
        {
            if (lista == null) return;
            foreach (var p in lista)
            {
                try { await DescifrarAsync(p).ConfigureAwait(false); }
                catch (Exception ex)
                {
                    _log("E2EE: error al descifrar un mensaje del historial.", ex);
                    if (RequiereDescifrado(p)) Fallo(p);
                }
            }
        }

        /// <summary>
        /// Marca el estado de un mensaje directo que llegó sin sobre: mensaje de sistema del servidor o mensaje
        /// anterior al cifrado.
        /// </summary>
        private void MarcarSinSobre(ChatMessagePayload p)
        {
            if (!Habilitado || p.Borrado) return;
            if (!(EsPrivado(p) || EsDirectaConocida(p.ConvId))) return;
            if (p.AutorServidor)
            {
                p.EstadoE2ee = ChatEstadoE2ee.SistemaNoCifrado;
                return;
            }
            if (!string.IsNullOrEmpty(p.Mensaje)) p.EstadoE2ee = ChatEstadoE2ee.AnteriorAlCifrado;
        }

        /// <summary>Marca el mensaje como no descifrable y lo saca de la cola.</summary>
        private void Fallo(ChatMessagePayload p)
        {
            if (p.SobreOriginal == null) p.SobreOriginal = p.Mensaje;
            p.Mensaje = "🔒 No se pudo descifrar";
            p.EstadoE2ee = ChatEstadoE2ee.NoDescifrable;
            QuitarPendiente(p);
            ChatE2eeLlavero.ContarFallo();
        }

        /// <summary>Marca el mensaje como “Esperando clave…” y lo deja en la cola de su conversación.</summary>
        private void Esperar(ChatMessagePayload p)
        {
            p.Mensaje = "Esperando clave…";
            p.EstadoE2ee = ChatEstadoE2ee.EsperandoClave;
            if (string.IsNullOrWhiteSpace(p.ConvId)) return;
            lock (_sync)
            {
                List<ChatMessagePayload> lista;
                if (!_pendientes.TryGetValue(p.ConvId, out lista))
                {
                    lista = new List<ChatMessagePayload>();
                    _pendientes[p.ConvId] = lista;
                }
                if (!lista.Contains(p)) lista.Add(p);
            }
        }

        /// <summary>Saca el mensaje de la cola de pendientes de su conversación.</summary>
        private void QuitarPendiente(ChatMessagePayload p)
        {
            if (string.IsNullOrWhiteSpace(p.ConvId)) return;
            lock (_sync)
            {
                List<ChatMessagePayload> lista;
                if (_pendientes.TryGetValue(p.ConvId, out lista))
                {
                    lista.Remove(p);
                    if (lista.Count == 0) _pendientes.Remove(p.ConvId);
                }
            }
        }

        /// <summary>Conversaciones que tienen mensajes esperando clave.</summary>
        public List<string> ConversacionesPendientes()
        {
            lock (_sync) { return _pendientes.Keys.ToList(); }
        }

        /// <summary>
        /// Atiende el aviso de que se publicó una clave para este dispositivo: la carga y reintenta los
        /// pendientes de la conversación. Devuelve los mensajes que cambiaron.
        /// </summary>
        public async Task<List<ChatMessagePayload>> AlPublicarseClaveAsync(ChatRoomKeyPublishedEvent evt)
        {
            var cambiados = new List<ChatMessagePayload>();
            if (evt == null || !Listo || string.IsNullOrWhiteSpace(evt.ConvId)) return cambiados;
            if (!string.Equals(evt.DeviceIdDestino, DeviceId, StringComparison.Ordinal)) return cambiados;
            await CargarClavesAsync(evt.ConvId).ConfigureAwait(false);
            return await ReintentarPendientesAsync(evt.ConvId).ConfigureAwait(false);
        }

        /// <summary>
        /// Reintenta los mensajes pendientes de una conversación cuya clave ya está en el llavero. Devuelve los
        /// mensajes que cambiaron (descifrados o fallidos).
        /// </summary>
        public async Task<List<ChatMessagePayload>> ReintentarPendientesAsync(string convId)
        {
            var cambiados = new List<ChatMessagePayload>();
            List<ChatMessagePayload> copia;
            lock (_sync)
            {
                if (!_pendientes.TryGetValue(convId, out copia)) return cambiados;
                copia = copia.ToList();
            }
            foreach (var p in copia)
            {
                int version;
                byte[] sobreBytes;
                if (!ChatE2eeEngine.TryParseSobre(p.SobreOriginal, out version, out sobreBytes))
                {
                    Fallo(p);
                    cambiados.Add(p);
                }
                else if (_llavero.Rk(RemitenteId, convId, version) != null)
                {
                    await DescifrarAsync(p).ConfigureAwait(false);
                    cambiados.Add(p);
                }
            }
            return cambiados;
        }

        /// <summary>
        /// Recorre las conversaciones con pendientes: recarga sus claves, reintenta el descifrado y, si aún
        /// queda algo pendiente, vuelve a solicitar la clave.
        /// </summary>
        /// <param name="alDescifrar">Se invoca con los mensajes que cambiaron en cada conversación.</param>
        public async Task ReintentarSolicitudesAsync(Action<string, List<ChatMessagePayload>> alDescifrar = null)
        {
            if (!Listo) return;
            foreach (var convId in ConversacionesPendientes())
            {
                lock (_sync) { _ultimaSolicitud.Remove(convId); }
                await CargarClavesAsync(convId).ConfigureAwait(false);
                var cambiados = await ReintentarPendientesAsync(convId).ConfigureAwait(false);
                if (cambiados.Count > 0 && alDescifrar != null) alDescifrar(convId, cambiados);
                bool siguePendiente;
                lock (_sync) { siguePendiente = _pendientes.ContainsKey(convId); }
                if (siguePendiente) await SolicitarClaveAsync(convId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Pide al servidor las claves envueltas para este dispositivo y guarda en el llavero las que se
        /// desenvuelven bien. Devuelve la respuesta del servidor o null.
        /// </summary>
        public async Task<ChatMyRoomKeys> CargarClavesAsync(string convId)
        {
            var dispositivo = _dispositivo;
            if (!Listo || dispositivo == null || string.IsNullOrWhiteSpace(convId)) return null;
            ChatMyRoomKeys claves;
            try
            {
                claves = await _hub.GetMyRoomKeysAsync(new ChatMyRoomKeysRequest
                    { ConvId = convId, DeviceId = dispositivo.DeviceId }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log("E2EE: GetMyRoomKeys fallo.", ex);
                return null;
            }
            if (claves == null) return null;
            RegistrarDirecta(convId);
            foreach (var clave in claves.Claves ?? new List<ChatMyRoomKey>())
            {
                if (clave == null || _llavero.Rk(RemitenteId, convId, clave.Version) != null) continue;
                if (!ChatE2eeEngine.HuellaCoincide(clave.PublicKeySpkiEmisor, clave.HuellaEmisor))
                {
                    _log("E2EE: wrap con SPKI de emisor incoherente; se ignora (v" + clave.Version + ").", null);
                    continue;
                }
                try
                {
                    byte[] rk = ChatE2eeEngine.Desenvolver(dispositivo.Pkcs8,
                        Convert.FromBase64String(clave.PublicKeySpkiEmisor), claves.CodEmpresa, convId, clave.Version,
                        dispositivo.DeviceId, Convert.FromBase64String(clave.ClaveEnvuelta ?? ""));
                    _llavero.GuardarRk(RemitenteId, convId, clave.Version, rk);
                }
                catch (Exception ex)
                {
                    _log("E2EE: un wrap no abrio (v" + clave.Version + ").", ex is ChatE2eeException ? null : ex);
                }
            }
            return claves;
        }

        /// <summary>
        /// Solicita la clave de la conversación a los demás participantes, respetando <see cref="PausaSolicitud"/>.
        /// Si el servidor responde que la solicitud quedó completa, recarga las claves.
        /// </summary>
        public async Task<ChatRoomKeyRequestResult> SolicitarClaveAsync(string convId)
        {
            var dispositivo = _dispositivo;
            if (!Listo || dispositivo == null || string.IsNullOrWhiteSpace(convId)) return null;
            lock (_sync)
            {
                DateTime ultima;
                if (_ultimaSolicitud.TryGetValue(convId, out ultima) && DateTime.UtcNow - ultima < PausaSolicitud)
                    return null;
                _ultimaSolicitud[convId] = DateTime.UtcNow;
            }
            try
            {
                var resultado = await _hub.RequestRoomKeyAsync(new ChatRoomKeyRequest
                {
                    IdempotencyKey = Guid.NewGuid().ToString("D"),
                    ConvId = convId,
                    DeviceId = dispositivo.DeviceId
                }).ConfigureAwait(false);
                if (resultado != null && string.Equals(resultado.Estado, "completo", StringComparison.OrdinalIgnoreCase))
                    await CargarClavesAsync(convId).ConfigureAwait(false);
                return resultado;
            }
            catch (Exception ex)
            {
                _log("E2EE: RequestRoomKey fallo.", ex);
                return null;
            }
        }

        /// <summary>Convierte un objetivo del servidor en destino, o null si falta el dispositivo o la huella no cuadra.</summary>
        private static Destino ADestino(ChatRoomKeyTarget t, bool esCustodia)
        {
            if (t == null || string.IsNullOrWhiteSpace(t.DeviceId)) return null;
            if (!ChatE2eeEngine.HuellaCoincide(t.PublicKeySpki, t.Huella)) return null;
            return new Destino
            {
                UserId = UsuarioDestino(t.UserId, esCustodia),
                DeviceId = t.DeviceId,
                Spki = Convert.FromBase64String(t.PublicKeySpki),
                EsCustodia = esCustodia
            };
        }

        /// <summary>Usuario del destino: la custodia sin usuario propio se identifica como "custodia".</summary>
        private static string UsuarioDestino(string userId, bool esCustodia)
        {
            return esCustodia && string.IsNullOrWhiteSpace(userId) ? "custodia" : userId;
        }

        /// <summary>True si el deviceId pertenece a la custodia.</summary>
        private static bool EsCustodiaId(string deviceId)
        {
            return deviceId != null && deviceId.StartsWith("custodia", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Asegura la clave con la que se cifrará un envío: crea la versión inicial, rota si algún destino dejó
        /// de ser elegible (o si se fuerza) y envuelve la clave activa a los destinos que aún no la tienen.
        /// Devuelve la versión y la clave.
        /// </summary>
        public async Task<KeyValuePair<int, byte[]>> AsegurarClaveEnvioAsync(string convId, bool forzarRotacion = false)
        {
            ExigirListo();
            var dispositivo = _dispositivo;
            var objetivos = await _hub.ListRoomKeyTargetsAsync(convId).ConfigureAwait(false);
            if (objetivos == null)
                throw new ChatE2eeException("destino_invalido", "El servidor no devolvió los destinos de la conversación.", null);
            RegistrarDirecta(convId);

            var custodia = ADestino(objetivos.Custodia, true);
            if (custodia == null || !EsCustodiaId(custodia.DeviceId))
                throw new ChatE2eeException("falta_custodia", "La llave de custodia de la empresa no es válida.", null);

            var elegibles = new List<Destino>();
            foreach (var objetivo in objetivos.Objetivos ?? new List<ChatRoomKeyTarget>())
            {
                var destino = ADestino(objetivo, false);
                if (destino == null || EsCustodiaId(destino.DeviceId))
                    _log("E2EE: objetivo con clave invalida omitido.", null);
                else if (!elegibles.Any(e => e.Clave == destino.Clave))
                    elegibles.Add(destino);
            }
            if (!elegibles.Any(e => string.Equals(e.DeviceId, dispositivo.DeviceId, StringComparison.Ordinal)))
                throw new ChatE2eeException("falta_emisor",
                    "Este equipo no figura como dispositivo activo de la conversación. Vuelva a conectar el chat.", null);
            elegibles.Add(custodia);

            if (!objetivos.VersionActiva.HasValue)
                return await CrearVersionAsync(convId, objetivos.CodEmpresa, 1, "inicial", elegibles).ConfigureAwait(false);

            int activa = objetivos.VersionActiva.Value;
            byte[] rkActiva = _llavero.Rk(RemitenteId, convId, activa);
            if (rkActiva == null)
            {
                await CargarClavesAsync(convId).ConfigureAwait(false);
                rkActiva = _llavero.Rk(RemitenteId, convId, activa);
            }
            if (rkActiva == null)
            {
                await SolicitarClaveAsync(convId).ConfigureAwait(false);
                throw new ChatE2eeException("esperando_clave",
                    "Esperando clave… Este equipo aún no recibió la clave de la conversación; se pidió al otro participante.", null);
            }

            var destinosActivos = (objetivos.DestinosVersionActiva ?? new List<ChatRoomKeyTarget>())
                .Where(x => x != null && !string.IsNullOrWhiteSpace(x.DeviceId))
                .Select(x => new Destino
                {
                    UserId = UsuarioDestino(x.UserId, EsCustodiaId(x.DeviceId)),
                    DeviceId = x.DeviceId,
                    EsCustodia = EsCustodiaId(x.DeviceId)
                })
                .ToList();
            var clavesElegibles = new HashSet<string>(elegibles.Select(e => e.Clave), StringComparer.Ordinal);
            var clavesDestinos = new HashSet<string>(destinosActivos.Select(e => e.Clave), StringComparer.Ordinal);

            var retirados = destinosActivos.Where(x => !clavesElegibles.Contains(x.Clave)).ToList();
            if (retirados.Count > 0 || forzarRotacion)
            {
                string motivo = retirados.Any(x => x.EsCustodia) ? "custodia"
                    : retirados.Any(x => !elegibles.Any(e => !e.EsCustodia
                        && string.Equals(e.UserId, x.UserId, StringComparison.Ordinal))) ? "baja_miembro"
                    : retirados.Count > 0 ? "baja_dispositivo" : "manual";
                return await CrearVersionAsync(convId, objetivos.CodEmpresa, activa + 1, motivo, elegibles)
                    .ConfigureAwait(false);
            }

            var nuevos = elegibles.Where(e => !clavesDestinos.Contains(e.Clave)).ToList();
            if (nuevos.Count > 0)
                await AgregarDestinosAsync(convId, objetivos.CodEmpresa, nuevos, null, null).ConfigureAwait(false);
            return new KeyValuePair<int, byte[]>(activa, rkActiva);
        }

        /// <summary>
        /// Crea una versión nueva de la clave de conversación, la envuelve para todos los destinos y la publica.
        /// Ante un conflicto de versión adopta la clave activa que publicó otra sesión, o la solicita.
        /// </summary>
        private async Task<KeyValuePair<int, byte[]>> CrearVersionAsync(string convId, int codEmpresa, int version,
            string motivo, List<Destino> destinos)
        {
            var dispositivo = _dispositivo;
            byte[] rk = ChatE2eeEngine.NuevaClaveConversacion();
            var wraps = destinos.Select(x => new ChatRoomKeyWrap
            {
                Version = version,
                DeviceIdDestino = x.DeviceId,
                UserIdDestino = x.UserId,
                ClaveEnvuelta = Convert.ToBase64String(
                    ChatE2eeEngine.Envolver(dispositivo.Pkcs8, x.Spki, codEmpresa, convId, version, x.DeviceId, rk, null))
            }).ToList();
            try
            {
                await _hub.PublishRoomKeysAsync(new ChatRoomKeysPublishRequest
                {
                    IdempotencyKey = Guid.NewGuid().ToString("D"),
                    ConvId = convId,
                    DeviceId = dispositivo.DeviceId,
                    NuevaVersion = version,
                    Motivo = motivo,
                    Wraps = wraps
                }).ConfigureAwait(false);
            }
            catch (Exception ex) when (ChatE2eeException.CodigoDe(ex) == "version_conflict")
            {
                int? versionActiva = (await CargarClavesAsync(convId).ConfigureAwait(false))?.VersionActiva;
                byte[] rkActiva = versionActiva.HasValue ? _llavero.Rk(RemitenteId, convId, versionActiva.Value) : null;
                if (rkActiva != null) return new KeyValuePair<int, byte[]>(versionActiva.Value, rkActiva);
                await SolicitarClaveAsync(convId).ConfigureAwait(false);
                throw new ChatE2eeException("esperando_clave",
                    "Esperando clave… Otra sesión creó la clave al mismo tiempo; se pidió una copia.", ex);
            }
            _llavero.GuardarRk(RemitenteId, convId, version, rk);
            return new KeyValuePair<int, byte[]>(version, rk);
        }

        /// <summary>
        /// Envuelve las versiones guardadas de la clave (o sólo las indicadas) para los destinos no custodia y las
        /// publica. Devuelve el resultado del servidor, o null si no hubo nada que publicar o falló.
        /// </summary>
        private async Task<ChatRoomKeysPublishResult> AgregarDestinosAsync(string convId, int codEmpresa,
            List<Destino> destinos, string solicitudId, IEnumerable<int> soloVersiones = null)
        {
            var dispositivo = _dispositivo;
            var versiones = _llavero.Versiones(RemitenteId, convId);
            if (soloVersiones != null)
            {
                var filtro = new HashSet<int>(soloVersiones);
                versiones = versiones.Where(v => filtro.Contains(v.Key)).ToList();
            }
            var wraps = new List<ChatRoomKeyWrap>();
            foreach (var version in versiones)
            {
                foreach (var destino in destinos.Where(x => !x.EsCustodia))
                {
                    wraps.Add(new ChatRoomKeyWrap
                    {
                        Version = version.Key,
                        DeviceIdDestino = destino.DeviceId,
                        UserIdDestino = destino.UserId,
                        ClaveEnvuelta = Convert.ToBase64String(ChatE2eeEngine.Envolver(dispositivo.Pkcs8, destino.Spki,
                            codEmpresa, convId, version.Key, destino.DeviceId, version.Value, null))
                    });
                }
            }
            if (wraps.Count == 0) return null;
            try
            {
                return await _hub.PublishRoomKeysAsync(new ChatRoomKeysPublishRequest
                {
                    IdempotencyKey = Guid.NewGuid().ToString("D"),
                    ConvId = convId,
                    DeviceId = dispositivo.DeviceId,
                    NuevaVersion = null,
                    Motivo = "agregar",
                    SolicitudId = solicitudId,
                    Wraps = wraps
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log("E2EE: PublishRoomKeys (agregar) fallo.", ex);
                return null;
            }
        }

        /// <summary>
        /// Responde a la solicitud de clave de otro dispositivo: comprueba que sea un dispositivo elegible de la
        /// conversación con la misma clave pública y le envuelve las versiones que pide.
        /// </summary>
        public async Task<bool> ResponderSolicitudAsync(ChatRoomKeyRequestedEvent evt)
        {
            if (evt == null || !Listo || string.IsNullOrWhiteSpace(evt.ConvId)) return false;
            if (!ChatE2eeEngine.DeviceIdEsValido(evt.DeviceId) || EsCustodiaId(evt.DeviceId)
                || !ChatE2eeEngine.HuellaCoincide(evt.PublicKeySpki, evt.Huella))
            {
                _log("E2EE: solicitud de clave con dispositivo o huella invalidos; se ignora.", null);
                return false;
            }
            ChatRoomKeyTargets objetivos;
            try
            {
                objetivos = await _hub.ListRoomKeyTargetsAsync(evt.ConvId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log("E2EE: ListRoomKeyTargets para responder fallo.", ex);
                return false;
            }
            if (objetivos == null || evt.CodEmpresa > 0 && objetivos.CodEmpresa != evt.CodEmpresa) return false;
            var objetivo = (objetivos.Objetivos ?? new List<ChatRoomKeyTarget>()).FirstOrDefault(o => o != null
                && string.Equals(o.DeviceId, evt.DeviceId, StringComparison.Ordinal)
                && string.Equals(o.UserId, evt.UserId, StringComparison.Ordinal)
                && string.Equals(o.PublicKeySpki, evt.PublicKeySpki, StringComparison.Ordinal));
            if (objetivo == null)
            {
                _log("E2EE: el solicitante no es un dispositivo elegible de la conversación; no se envuelve.", null);
                return false;
            }
            await CargarClavesAsync(evt.ConvId).ConfigureAwait(false);
            var destino = ADestino(objetivo, false);
            if (destino == null) return false;
            return await AgregarDestinosAsync(evt.ConvId, objetivos.CodEmpresa, new List<Destino> { destino },
                evt.SolicitudId,
                evt.VersionesFaltantes != null && evt.VersionesFaltantes.Count > 0 ? evt.VersionesFaltantes : null)
                .ConfigureAwait(false) != null;
        }

        /// <summary>Lanza si el cifrado no está listo, con el último error de preparación si lo hay.</summary>
        private void ExigirListo()
        {
            if (Listo) return;
            string error = _error;
            throw new ChatE2eeException("e2ee_no_listo",
                "El cifrado de los mensajes directos no está listo en este equipo"
                + (string.IsNullOrWhiteSpace(error) ? "." : ": " + error), null);
        }

        /// <summary>
        /// Devuelve el sobre cifrado para enviar un texto. Un reintento con el mismo <paramref name="clientMsgId"/>,
        /// conversación y texto reutiliza el sobre ya generado.
        /// </summary>
        public async Task<string> SobreParaEnvioAsync(string convId, string texto, string clientMsgId,
            bool forzarRotacion = false)
        {
            lock (_sync)
            {
                SobreEnVuelo previo;
                if (_sobres.TryGetValue(clientMsgId, out previo)
                    && string.Equals(previo.ConvId, convId, StringComparison.Ordinal)
                    && string.Equals(previo.Texto, texto, StringComparison.Ordinal))
                    return previo.Sobre;
            }
            var clave = await AsegurarClaveEnvioAsync(convId, forzarRotacion).ConfigureAwait(false);
            string sobre = ChatE2eeEngine.CifrarCuerpo(clave.Value, convId, clave.Key, RemitenteId, clientMsgId, texto, null);
            lock (_sync)
            {
                if (_sobres.Count >= MaxSobresEnVuelo) _sobres.Clear();
                _sobres[clientMsgId] = new SobreEnVuelo { ConvId = convId, Texto = texto, Sobre = sobre };
            }
            return sobre;
        }

        /// <summary>Olvida el sobre en vuelo de un envío ya confirmado.</summary>
        public void ConfirmarEnvio(string clientMsgId)
        {
            if (string.IsNullOrEmpty(clientMsgId)) return;
            lock (_sync) { _sobres.Remove(clientMsgId); }
        }

        /// <summary>True si hay un sobre en vuelo para el envío.</summary>
        public bool TieneSobrePendiente(string clientMsgId)
        {
            lock (_sync) { return clientMsgId != null && _sobres.ContainsKey(clientMsgId); }
        }

        /// <summary>Descifra un sobre enviado por este mismo remitente; null si no se puede.</summary>
        public async Task<string> AbrirSobrePropioAsync(string convId, string clientMsgId, string sobre)
        {
            int version;
            byte[] sobreBytes;
            if (!Listo || string.IsNullOrWhiteSpace(convId)
                || !ChatE2eeEngine.TryParseSobre(sobre, out version, out sobreBytes)) return null;
            byte[] rk = _llavero.Rk(RemitenteId, convId, version);
            if (rk == null)
            {
                await CargarClavesAsync(convId).ConfigureAwait(false);
                rk = _llavero.Rk(RemitenteId, convId, version);
            }
            if (rk == null) return null;
            try
            {
                return ChatE2eeEngine.DescifrarCuerpo(rk, convId, version, RemitenteId, clientMsgId, sobre);
            }
            catch (ChatE2eeException)
            {
                return null;
            }
        }

        /// <summary>
        /// Devuelve el sobre cifrado para editar un mensaje, conservando su remitente y <c>ClientMsgId</c>
        /// originales (del propio mensaje o de los metadatos guardados al recibirlo).
        /// </summary>
        public async Task<string> SobreParaEdicionAsync(string convId, string messageId, string texto,
            ChatMessagePayload original)
        {
            string remitenteId = original?.RemitenteId;
            string clientMsgId = original?.ClientMsgId;
            if (string.IsNullOrEmpty(remitenteId) || string.IsNullOrEmpty(clientMsgId))
            {
                lock (_sync)
                {
                    MetaMensaje meta;
                    if (!string.IsNullOrEmpty(messageId) && _meta.TryGetValue(messageId, out meta))
                    {
                        remitenteId = string.IsNullOrEmpty(remitenteId) ? meta.RemitenteId : remitenteId;
                        clientMsgId = string.IsNullOrEmpty(clientMsgId) ? meta.ClientMsgId : clientMsgId;
                    }
                }
            }
            if (string.IsNullOrEmpty(remitenteId) || !ChatE2eeEngine.ClientMsgIdEsValido(clientMsgId))
                throw new ChatE2eeException("client_msg_id_invalido",
                    "No se puede editar este mensaje cifrado: falta su identificador original. Recargue la conversación.",
                    null);
            var clave = await AsegurarClaveEnvioAsync(convId, false).ConfigureAwait(false);
            return ChatE2eeEngine.CifrarCuerpo(clave.Value, convId, clave.Key, remitenteId, clientMsgId, texto, null);
        }

        /// <summary>True si todavía no se mostró en este equipo el aviso de custodia.</summary>
        public bool DebeMostrarAvisoCustodia()
        {
            var dispositivo = _dispositivo;
            if (!Habilitado || dispositivo == null || _almacen == null) return false;
            try
            {
                return !_almacen.AvisoCustodiaMostrado(dispositivo.RemitenteId, dispositivo.DeviceId);
            }
            catch (Exception ex)
            {
                _log("E2EE: no se pudo leer el aviso de custodia.", ex);
                return false;
            }
        }

        /// <summary>Recuerda en el almacén que el aviso de custodia ya se mostró.</summary>
        public void MarcarAvisoCustodiaMostrado()
        {
            var dispositivo = _dispositivo;
            if (dispositivo == null || _almacen == null) return;
            try
            {
                _almacen.MarcarAvisoCustodiaMostrado(dispositivo.RemitenteId, dispositivo.DeviceId);
            }
            catch (Exception ex)
            {
                _log("E2EE: no se pudo guardar el aviso de custodia.", ex);
            }
        }
    }
}
